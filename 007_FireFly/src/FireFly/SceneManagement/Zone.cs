using System;
using System.Xml.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Firefly.Components;
using Firefly.Components.Terrain;

namespace Firefly.SceneManagement
{
	/// <summary>
	/// Represents a collection of entities
	/// </summary>
	public class Zone : IZone
	{
		/// <summary>
		/// Set only through the Game property, which rejects null, so this is non-null once either
		/// constructor returns.
		/// </summary>
		Game _game = null;

		#region Properties
		public IScene Scene { get; set; }
		public IGeoMipMapTerrain Terrain { get; protected set; }
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="game"></param>
		public Zone(Game game)
		{
			// Assigned through the property so a null game throws ArgumentNullException here. This
			// constructor leaves Scene null, and both Update and Load read Scene, so set it before
			// calling either.
			Game = game;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="game"></param>
		/// <param name="scene"></param>
		public Zone(Game game, IScene scene)
		{
			Game = game;
			Scene = scene;
		}
		#endregion

        #region Events
        /// <summary>
        /// Indicates the update order has changed
        /// </summary>
        public event FireflyEvent<IFireflyUpdateable, UpdateOrderChangedEventArgs> UpdateOrderChanged;
        /// <summary>
        /// Indicates an update cycle has completed
        /// </summary>
        public event FireflyEventWithTime<IFireflyUpdateable> UpdateComplete;
        /// <summary>
        /// Indicates the enabled state has changed
        /// </summary>
        public event FireflyEvent<IFireflyUpdateable, EnabledChangedEventArgs> EnabledChanged;

        /// <summary>
        /// Zones start disabled: Update does nothing, not even UpdateComplete, until Enabled is set
        /// to true.
        /// </summary>
        private bool _enabled = false;
        /// <summary>
        /// Gets or sets if the object should receive updates
        /// </summary>
        public virtual bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;

                // Raised on every assignment, even when the value does not change.
                if (EnabledChanged != null)
                    EnabledChanged(this, new EnabledChangedEventArgs(_enabled));
            }
        }

        private int _updateOrder = 0;
        /// <summary>
        /// Gets or sets the update order(e.g. higher numbers are updated first)
        /// </summary>
        public virtual int UpdateOrder
        {
            get { return _updateOrder; }
            set
            {
                _updateOrder = value;

                if (UpdateOrderChanged != null)
                    UpdateOrderChanged(this, new UpdateOrderChangedEventArgs(_updateOrder));
            }
        }


        /// <summary>
        /// Called for updating the IGameComponent
        /// </summary>
        /// <param name="gameTime">Timing Information</param>
        public virtual void Update(GameTime gameTime)
        {
            // When disabled, the terrain is not updated and UpdateComplete is not raised.
            if (Enabled == true)
            {
                if (this.Terrain != null)
                {
                    // The sun direction is copied from the scene every frame before the terrain
                    // updates, so scene lighting changes reach the shader. This needs a non-null
                    // Scene whenever a terrain is loaded.
                    this.Terrain.Shader.SunlightDirection = this.Scene.SunlightDirection;
                    this.Terrain.Update(gameTime);
                }

                if (UpdateComplete != null)
                    UpdateComplete(this, gameTime);
            }
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Gets if the object has been disposed
        /// </summary>
        public bool IsDisposed { get; protected set; }

        /// <summary>
        /// Called to immediately clean up resources and remove references
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called to dispose unmanaged objects
        /// </summary>
        /// <param name="disposing">If true, dispose unmanaged objects as well</param>
        private void Dispose(Boolean disposing)
        {
            IsDisposed = true;
        }

        /// <summary>
        /// Finalizer for the Component type
        /// </summary>
        /// <remarks>
        /// Called automatically by the garbage collector prior to releasing
        /// the object reference.
        /// </remarks>
        ~Zone()
        {
            Dispose(false);
        }
        #endregion
        
        #region DrawableFireflyComponent Required Code
        /// <summary>
        /// Indicates the visibility has changed
        /// </summary>
        public event FireflyEvent<IFireflyDrawable, VisibleChangedEventArgs> VisibleChanged;
        /// <summary>
        /// Indicates the draw order has changed
        /// </summary>
        public event FireflyEvent<IFireflyDrawable, DrawOrderChangedEventArgs> DrawOrderChanged;
        /// <summary>
        /// Indicates a draw cycle has completed
        /// </summary>
        public event FireflyEventWithTime<IFireflyDrawable> DrawComplete;

        /// <summary>
        /// Visible defaults to true while Enabled defaults to false, so a loaded terrain is drawn
        /// even before updates are turned on.
        /// </summary>
        private bool _visible = true;
        /// <summary>
        /// Gets or sets if the object should be drawn on the screen
        /// </summary>
        public virtual bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;

                if (VisibleChanged != null)
                    VisibleChanged(this, new VisibleChangedEventArgs(_visible));
            }
        }

        private int _drawOrder = 0;
        /// <summary>
        /// Gets or sets the draw order(e.g. higher numbers are updated first)
        /// </summary>
        public virtual int DrawOrder
        {
            get { return _drawOrder; }
            set
            {
                _drawOrder = value;

                if (DrawOrderChanged != null)
                    DrawOrderChanged(this, new DrawOrderChangedEventArgs(_drawOrder));
            }
        }

		/// <summary>
		/// Gets the reference to the main Game object
		/// </summary>
		/// <exception cref="ArgumentNullException">Game reference is null</exception>
		public Game Game
		{
			get { return _game; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value", "The reference to the main Game object cannot be null.");

				_game = value;
			}
		}

		/// <summary>
		/// Read from Game on every access and never cached.
		/// </summary>
		public GraphicsDevice GraphicsDevice { get { return this.Game.GraphicsDevice; } }

		/// <summary>
		/// Called to Initialize the object
		/// </summary>
		public virtual void Initialize()
		{

		}

		/// <summary>
		/// Called to load any content that needs to be unloaded when the game exits (main content loaded individually in the Load method)
		/// </summary>
		public virtual void LoadContent()
		{
		}

		/// <summary>
		/// Called to unload any content that needs to be unloaded when the game exits
		/// </summary>
		public virtual void UnloadContent()
		{
		}

        /// <summary>
        /// Called for updating and drawing IDrawableGameceComponent
        /// </summary>
        /// <param name="gameTime"></param>
        public void Draw(GameTime gameTime)
        {
            // DrawComplete below is raised even when the zone is hidden or has no terrain, unlike
            // UpdateComplete, which depends on Enabled.
            if (Visible == true && this.Terrain != null)
            {
				this.Terrain.Draw(gameTime);
			}

            if (DrawComplete != null)
                DrawComplete(this, gameTime);
        }
        #endregion

		#region Methods

		/// <summary>
		/// Without a Terrain element, Terrain keeps its current value. Terrain needs a Type
		/// attribute, or a NullReferenceException is thrown. Types other than "GeoMipMap" are
		/// ignored and load nothing.
		/// </summary>
		public void Load(XElement zoneElement)
		{
			XElement terrain = zoneElement.Element("Terrain");

			if (terrain != null)
			{
                // Determine type of terrain to load
				switch (terrain.Attribute("Type").Value)
				{
                    // We're loading a GeoMipMap terrain
					case "GeoMipMap":
                        this.InitializeGeoMipMapTerrain(terrain);
						break;
				}
			}
		}

		/// <summary>
		/// Every element read below must be present; a missing one throws NullReferenceException.
		/// Integer settings that do not parse throw FormatException. BaseTexture is read from the
		/// "BlackTexture" element.
		/// </summary>
		private void InitializeGeoMipMapTerrain(XElement terrain)
		{
			int patchSize = 0;
			int vertexBufferSize = 0;
			int xzScale = 0;
			int yScale = 0;

			// Read Xml Settings
			patchSize = int.Parse(terrain.Element("PatchSize").Value);
			vertexBufferSize = int.Parse(terrain.Element("VertexBufferSize").Value);
			xzScale = int.Parse(terrain.Element("XZScale").Value);
			yScale = int.Parse(terrain.Element("YScale").Value);

			XElement shader = terrain.Element("Shader");
			TerrainShader terrainShader = new TerrainShader(Game.Content.Load<Effect>(shader.Element("Effect").Value));
			terrainShader.BlendTexture = Game.Content.Load<Texture2D>(shader.Element("BlendTexture").Value);
			terrainShader.DetailTexture = Game.Content.Load<Texture2D>(shader.Element("DetailTexture").Value);
			terrainShader.RedTexture = Game.Content.Load<Texture2D>(shader.Element("RedTexture").Value);
			terrainShader.BlueTexture = Game.Content.Load<Texture2D>(shader.Element("BlueTexture").Value);
			terrainShader.GreenTexture = Game.Content.Load<Texture2D>(shader.Element("GreenTexture").Value);
			terrainShader.BaseTexture = Game.Content.Load<Texture2D>(shader.Element("BlackTexture").Value);

			// Sunlight values are "x,y,z" strings. Anything without exactly three parts becomes
			// Vector3.Zero instead of failing.
			terrainShader.SunlightDirection = new Vector3().Parse(shader.Element("SunlightDirection").Value);
			terrainShader.SunlightColor = new Vector3().Parse(shader.Element("SunlightColor").Value);
			// float.Parse uses the current culture's number format.
			terrainShader.DiffuseScale = float.Parse(shader.Element("DiffuseScale").Value);
			terrainShader.DetailScale = float.Parse(shader.Element("DetailScale").Value);
			terrainShader.DetailMapStrength = float.Parse(shader.Element("DetailMapStrength").Value);

			// ActiveCamera is read once, here, so the scene and its camera must be set before
			// Load. The terrain keeps this camera.
			this.Terrain = new GeoMipMapTerrain(this.Game, this.Scene.ActiveCamera, terrainShader,
				terrain.Element("HeightMap").Value, patchSize,
				vertexBufferSize, xzScale, yScale);
			(this.Terrain as GeoMipMapTerrain).LoadContent();
			// Both flags are switched on so the terrain responds as soon as Zone.Update and
			// Zone.Draw reach it.
			this.Terrain.Enabled = true;
			this.Terrain.Visible = true;
		}
		#endregion
	}
}
