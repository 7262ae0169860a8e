/*
 * Adds visibility and draw ordering to Updateable2DBase, reports each change through an event, and
 * announces each draw made while visible through DrawComplete.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Firefly.Collections;
using Firefly.Content;
using Firefly.Framework;

namespace Firefly.Components
{
	public abstract class Drawable2DBase : Updateable2DBase
	{
		public virtual void LoadContent ()
		{
			;
		}

		public virtual void UnloadContent ()	
		{
			;	
		}
		
		private bool _visible = true;
		public bool Visible
		{
			get { return _visible; }
			// Raises VisibleChanged on every assignment, even when the value is the same as
			// before.
			set
			{
				_visible = value;
				if (VisibleChanged != null)
					VisibleChanged(this, new VisibleChangedEventArgs(_visible));	
			}
		}
		public event GenericEvent<ICanDraw, VisibleChangedEventArgs> VisibleChanged;
		
		
		
		int _drawOrder = 0;
		public int DrawOrder
		{
			get { return _drawOrder; }
			set	
			{
				// Kept so that listeners get both the new and the previous order: changing from 0
				// to 5 sends (5, 0).
				int currentValue = _drawOrder;
				_drawOrder = value;
				
				if (DrawOrderChanged != null)
					DrawOrderChanged(this, new DrawOrderChangedEventArgs(_drawOrder, currentValue));					
			}
		}
		public event GenericEvent<ICanDraw, DrawOrderChangedEventArgs> DrawOrderChanged;

		/// <summary>
		/// Overrides should call this after drawing, because DrawComplete is raised only here and
		/// only while Visible is true.
		/// </summary>
		public virtual void Draw (GameTime gameTime)
		{
			if (Visible && DrawComplete != null)
				DrawComplete(this, gameTime);

		}
		public event TimeEvent<ICanDraw> DrawComplete;
	}
}
