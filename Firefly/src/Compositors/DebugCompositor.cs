using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Firefly.Compositors {
	/// <summary>
	/// A Compositor of Compositors that contains some basic functionality to help a game developer identify game code issues at run-time.
	/// The <b>DebugCompositor</b> can be toggled from enabled/disabled and visible/invisible.  Additionally, new compositors may be registered
	/// to this collection in much the same way a new component may be registered to the GameComponentCollection currently registered
	/// with the Engine.<br />
	/// <br />
	/// It's a good idea to create this compositor as a client of Engine
	/// like so: <b><i>new DebugCompositor(position, color, spriteFont, spacing);</i></b>.  Also, the DebugCompositor will add the <see cref="FPSCompositor"/> to it's list internally for
	/// frame-rate metric tracking and display.
	/// </summary>
	public class DebugCompositor : TextCompositor, ICompositorCollection {
		// Internal list used for maintaining references and updating.
		private List<ICompositor> _innerList;

		/// <summary>
		/// Determines the spacing used in association with the text height for line spacing within the component's draw cycle.
		/// </summary>
		public float Spacing { get; set; }

		/// <summary>
		/// Constructs a new instance of a <see cref="DebugCompositor"/> utilizing parameters of the basic <see cref="TextCompositor"/>;
		/// however, this constructor also allows the user to customize the composite's line-spacing via an additional parameter.
		/// </summary>
		/// <param name="position">The compositor's position in <see cref="Vector2" /> form.</param>
		/// <param name="fontColor">The compositor's <see cref="Color" />.</param>
		/// <param name="spriteFont">The compositor's <see cref="SpriteFont" />.</param>
		/// <param name="spacing">The desired spacing between the text <see cref="ICompositor" />s registered to this instance.</param>
		public DebugCompositor(Vector2 position, Color fontColor, string spriteFont, int spacing)
			: base(position, fontColor, spriteFont) {
			// Both constructors funnel into Initialize, so the header text, the starting line
			// count and the built-in frame-rate panel are set up the same way whichever font
			// overload is used.
			Initialize(spacing);
		}
		
		/// <summary>
		/// Constructs a new instance of a <see cref="DebugCompositor"/> utilizing parameters of the basic <see cref="TextCompositor"/>;
		/// however, this constructor also allows the user to customize the composite's line-spacing via an additional parameter.  This
		/// overload also accepts a <see cref="SpriteFont"/> instance.
		/// </summary>
		/// <param name="position">The compositor's position in <see cref="Vector2" /> form.</param>
		/// <param name="fontColor">The compositor's <see cref="Color" />.</param>
		/// <param name="spriteFont">The compositor's <see cref="SpriteFont" />.</param>
		/// <param name="spacing">The desired spacing between the text <see cref="ICompositor" />s registered to this instance.</param>
		public DebugCompositor(Vector2 position, Color fontColor, SpriteFont spriteFont, int spacing)
			: base(position, fontColor, spriteFont) {
			Initialize(spacing);
		}
		
		// Initializes the underlying collections and properties of the debug compositor.
		private void Initialize(int spacing) {
			Text = "Debug Information:";
			// Count is the number of auto-positioned panels, which are laid out from the second row
			// down, under the header line drawn at Position.
			this.Count = 0;
			this.Spacing = spacing;

			// Create a new list for registering inner ICompositor components.
			_innerList = new List<ICompositor>();

			// Register any standard compositors here.
            RegisterCompositor(new FPSCompositor());
		}

		/// <summary>
		/// Updates all of the <see cref="ICompositor"/> instances inside writing to the stream.
		/// </summary>
		/// <param name="gameTime">An instance of <see cref="GameTime"/> containing current update time.</param>
		public override void Update(GameTime gameTime) {
			if(Enabled) {
				// Run an update on all of the registered debug compositors.
				foreach(var compositor in this._innerList) {
					compositor.Update(gameTime);
				}

				// Call the base method which allows us to check for the existence
				// of any behaviors to control the compositor.
				base.Update(gameTime);
			}
		}

		/// <summary>
		/// Draws the <see cref="ITextCompositor"/> instances inside writing the stream.
		/// </summary>
		/// <param name="gameTime">An instance of <see cref="GameTime"/> containing current draw time.</param>
		public override void Draw(GameTime gameTime) {
			if(Visible) {
				// One Begin/End pair wraps the header and every child string, so the children draw
				// no strings of their own here; only their Text and Position are read.
				Engine.SpriteBatch.Begin();

				// Draw the top-level compositor.
				Engine.SpriteBatch.DrawString(this.SpriteFont, Text, Position, FontColor);

				// Draw all of the registered text compositors.
				foreach(var compositor in this._innerList) {
					// Children that are not text compositors are still updated but never drawn by
					// this overlay.
					if(compositor is ITextCompositor) {
						Engine.SpriteBatch.DrawString(this.SpriteFont, (compositor as ITextCompositor).Text, compositor.Position, FontColor);
					}
				}

				Engine.SpriteBatch.End();

				// Call the base method which allows us to check for the existence
				// of any behaviors to control the compositor.
				base.Draw(gameTime);
			}
		}

		/// <summary>
		/// Implementation of the <see cref="ICompositorCollection.this[int]"/> property contract.
		/// </summary>
		public ICompositor this[int index] {
			get {
				// Negative indexes are not checked here; the inner list raises its own
				// out-of-range exception for them.
				if(index < _innerList.Count)
					return _innerList[index];

				throw new ArgumentOutOfRangeException("index", "The specified index does not fall within the available indexes of the collection's inner list.");
			}
		}

		/// <summary>
		/// Implementation of the <see cref="ICompositorCollection.Count"/> property contract.
		/// </summary>
		public int Count { get; protected set; }

		/// <summary>
		/// Implementation of the <see cref="ICompositorCollection.RegisterCompositor"/> method contract.
		/// </summary>
		/// <param name="compositor">The <see cref="ICompositor"/> instance to add to the collection to be updated and drawn.</param>
		public void RegisterCompositor(ICompositor compositor) {
			// Match the enabled and visible state of this collection.
			compositor.Enabled = this.Enabled;
			// The child copies the current Enabled and Visible flags once, at registration; later
			// changes to this collection are not pushed to it.
			compositor.Visible = this.Visible;

			// Allow the component to self-determine a position only if it has been not been positioned yet.
			// Additionally, you may force the position testing by setting the position of the compositor.
			// to a (-1,-1) for X and Y coordinates.
			if(compositor.Position.X < 0 && compositor.Position.Y < 0) {
				// Increment Count to represent the next line number automatically.
				Count += 1;

				// Self assign the position of the compositor, Spacing below each line.
				compositor.SetPosition(Position.X, Position.Y + (SpriteFont.MeasureString("M").Y + Spacing) * Count);
			}

			// Wireframe the properties to the DebugCompositor's property values
			var compositorAsText = compositor as ITextCompositor;
			// Text children take the overlay's colour and font, overwriting their own, so every
			// line measures and renders the same way.
			if(compositorAsText != null) {
				compositorAsText.FontColor = this.FontColor;
				compositorAsText.SpriteFont = this.SpriteFont;
			}

			// Finally, add the new ICompositor implementation to our inner list of debug stuff.
			_innerList.Add(compositor);
		}
		
		/// <summary>
		/// Implementation of the <see cref="ICompositorCollection.Clear"/> method contract.
		/// </summary>
		public void Clear() {
			// Count restarts, so compositors registered after a Clear are placed under the header
			// again.
			_innerList.Clear();
			Count = 0;
		}
	}
}
