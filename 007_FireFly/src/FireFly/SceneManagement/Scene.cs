#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Firefly.Metrics;
using System.Xml.Linq;
using Firefly.Components;
using Firefly.Components.Skyboxes;
using Firefly.Compositors;
using Firefly.Components.Cameras;

#endregion

namespace Firefly.SceneManagement
{
    /// <summary>
    /// This class defines a scene. 
    /// </summary>
    public class Scene : IScene, IDrawableFireflyComponent, IFireflyComponent, IFireflyUpdateable, IDisposable, IFireflyDrawable
    {
        #region Private Members

        /// <summary>
        /// Sunlight cycle time.
        /// </summary>
        private float _timeChange = 0.0f;
        /// <summary>
        /// The index of the active camera.
        /// </summary>
        int _activeCameraIndex;
        /// <summary>
        /// A reference object to the main Game type.
        /// </summary>
        private Microsoft.Xna.Framework.Game _game;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the entity id.
        /// </summary>
        public string Id { get; protected set; }
        /// <summary>
        /// Gets or sets the scene file.
        /// </summary>
        /// <value>The scene file.</value>
        public string SceneFile { get; protected set; }  //partof infrastructure
        /// <summary>
        /// Gets or sets the terrain.
        /// </summary>
        /// <value>The terrain.</value>
        public Firefly.Components.Terrain.IGeoMipMapTerrain SceneTerrain { get; set; }  //partof infrastructure
        /// <summary>
        /// Gets or sets the compositors.
        /// </summary>
        /// <value>The compositors.</value>
        public List<ICompositor> Compositors { get; set; }  //partof infrastructure
        /// <summary>
        /// Gets or sets the active camera index.
        /// </summary>
        /// <value>The active camera index (-1 when no camera is active).</value>
        protected int ActiveCameraIndex
        {
            get
            {
                return _activeCameraIndex;
            }
            // Any value outside 0 to Cameras.Count - 1, or any value while the list is empty,
            // stores -1, which makes ActiveCamera throw NoCameraDefinedException.
            set
            {
                if (Cameras.Count > 0) // If there are any cameras
                {
                    if ((value >= 0) && (value < Cameras.Count)) // If our index is at least 0 and less than the # of cameras
                    {
                        // Selecting a valid camera also turns on its metrics.
                        _activeCameraIndex = value;
                        (Cameras[_activeCameraIndex] as IExposeMetrics).MetricsEnabled = true;
                    }
                    else
                    {
                        _activeCameraIndex = -1; // disable everything 
                    }
                }
                else
                {
                    _activeCameraIndex = -1; // disable everything 
                }
            }
        }
        #endregion

        #region Constructors

        public Scene(Microsoft.Xna.Framework.Game game, SceneManager sceneManager, string sceneFile)
        {
            // Game is assigned first because its setter throws ArgumentNullException for null, so
            // a null game fails before the scene file is read.
            Game = game;
            this.SceneManager = sceneManager;
            this.SceneFile = sceneFile;
            // Cameras must exist before ActiveCameraIndex is set below, since the setter reads
            // Cameras.Count; with the empty list it stores -1.
            this.Cameras = new List<ICamera>();
            this.Zones = new List<IZone>();
            this.ActiveCameraIndex = -1;
            // Enabled is true from construction, so Update on a scene that has not been loaded
            // reaches ActiveCamera and throws NoCameraDefinedException.
            this.Enabled = true;

            // Parse the scene file for initial assembly.
            XDocument doc = XDocument.Load(SceneFile);
            // Only the Name attribute is read here; cameras and zones wait for Load. A root
            // without a Name attribute throws NullReferenceException from the constructor.
            this.Name = doc.Root.Attribute("Name").Value;
        }

        /// <summary>
        /// Saves this instance.
        /// </summary>
        public void Save()
        {
        }

        /// <summary>
        /// Parses an ICamera type from an XML file.
        /// </summary>
        protected void ParseICamera(XElement cameraElement)
        {
            // Any exception, including a missing Type, Position or Pitch element, is swallowed and
            // the camera is left out.
            try
            {
                ICamera camera = null;

                // Parse the camera type.
                string cameraType = cameraElement.Attribute("Type").Value;
                // Only "Free" builds a camera; any other Type leaves camera null and the element
                // is skipped without an error.
                switch (cameraType)
                {
                    case "Free":
                        camera = new FreeCamera(this.Game);
                        break;
                }

                // Parse the camera position.
                if (camera != null)
                {
                    camera.Position = new Vector3().Parse(cameraElement.Element("Position").Value);

                    //Parse the camera pitch.
                    string pitch = cameraElement.Element("Pitch").Value;
                    if (!string.IsNullOrEmpty(pitch))
                    {
                        switch (pitch)
                        {
                            // The literal text "Math.PI/2" is mapped to a negative pitch of
                            // -PiOver2.
                            case "Math.PI/2":
                                camera.Pitch = -MathHelper.PiOver2;
                                break;
                            // Text that fails IsNumeric leaves the camera's pitch untouched, as
                            // does an empty Pitch element.
                            default:
                                if (pitch.IsNumeric()) { camera.Pitch = float.Parse(pitch); }
                                break;
                        }
                    }

                    // Add the camera to the list of Cameras.
                    this.Cameras.Add(camera);
                }
            }
            catch
            {
                // Ignore, do not add camera if it cannot be parsed.
            }
        }

        /// <summary>
        /// Parses the IZone.
        /// </summary>
        protected void ParseIZone(XElement zoneElement)
        {
            // The zone is added only after its Load returns, so a zone whose load throws never
            // enters Zones; the exception is swallowed.
            try
            {
                IZone zone = new Zone(this.Game, this);

                zone.Load(zoneElement);

                // Parsed zones start enabled and visible whatever the scene's own flags are.
                zone.Enabled = true;
                zone.Visible = true;

                this.Zones.Add(zone);
            }
            catch
            {
                // Ignore, do not add zone if it cannot be parsed.
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }  //can be user defined
        /// <summary>
        /// Gets or sets the sunlight direction.
        /// </summary>
        /// <value>The sunlight direction.</value>
        public Vector3 SunlightDirection { get; set; }  //can be user defined
        #endregion
        /// <summary>
        /// Gets or sets the scene manager.
        /// </summary>
        /// <value>The scene manager.</value>
        public SceneManager SceneManager { get; set; }  //partof operation
        /// <summary>
        /// Gets the cameras.
        /// </summary>
        /// <value>The cameras.</value>
        public List<ICamera> Cameras { get; protected set; }  //partof infrastructure
        /// <summary>
        /// Gets the active camera.
        /// </summary>
        /// <value>The active camera.</value>
        public ICamera ActiveCamera
        {
            get
            {
                if (this.ActiveCameraIndex >= 0)
                {
                    return this.Cameras[this.ActiveCameraIndex];
                }
                else
                {
                    throw new NoCameraDefinedException("");
                }
            }
        }
        /// <summary>
        /// Gets the active zone.
        /// </summary>
        public IZone ActiveZone
        {
            get
            {
                // With no zones this throws ArgumentOutOfRangeException.
                return this.Zones[0];
            }
        }
        /// <summary>
        /// Gets the zones.
        /// </summary>
        /// <value>The zones.</value>
        public List<IZone> Zones { get; protected set; }  //partof infrastructure

        #region Public Methods

        public void Load()
        {
            //Parse the scene file for initial assembly.
            XDocument doc = XDocument.Load(SceneFile);

            //Parse cameras.
            foreach (XElement item in doc.Root.Elements("Camera"))
            {
                ParseICamera(item);
            }
            // The first parsed camera becomes active. With none, NoCameraDefinedException is
            // thrown before any zone is parsed and before Enabled and Visible are set.
            if (Cameras.Count > 0) { ActiveCameraIndex = 0;  }
            else { throw new NoCameraDefinedException("");  }

            XElement zones = doc.Root.Element("Zones");
            // A scene without a Zones element loads with no zones, and ActiveZone then throws.
            if (zones != null) //If we have zones in this scene.
            {
                foreach (XElement item in zones.Elements("Zone"))
                {
                    ParseIZone(item);
                }
            }

            //Enable the scene.
            Enabled = true;
            Visible = true;
        }

        /// <summary>
        /// Only the flags are cleared; cameras and zones stay in their lists.
        /// </summary>
        public void Unload()
        {
            this.Enabled = false;
            this.Visible = false;
        }

        #region Content & Graphics Device

        /// <summary>
        /// Gets the graphics device.
        /// </summary>
        public GraphicsDevice GraphicsDevice
        {
            get { return Game.GraphicsDevice; }
        }

        /// <summary>
        /// Loads the content.
        /// </summary>
        public virtual void LoadContent() { }
        /// <summary>
        /// Gets or sets the game.
        /// </summary>
        /// <value>The game.</value>
        public Microsoft.Xna.Framework.Game Game { get { return _game; } set { if (value == null) { throw new ArgumentNullException("value", "The reference to the main Game object cannot be null."); } _game = value; } }
        /// <summary>
        /// Unloads the content.
        /// </summary>
        public virtual void UnloadContent() { }

        #endregion

        /// <summary>
        /// This is where it all begins.
        /// </summary>
        public virtual void Initialize()
        {
        }

        #endregion
        #region IFireflyUpdateable Members

        /// <summary>
        /// Occurs when [update order changed].
        /// </summary>
        public event FireflyEvent<IFireflyUpdateable, UpdateOrderChangedEventArgs> UpdateOrderChanged;
        /// <summary>
        /// Occurs when [update complete].
        /// </summary>
        public event FireflyEventWithTime<IFireflyUpdateable> UpdateComplete;
        /// <summary>
        /// Occurs when [enabled changed].
        /// </summary>
        public event FireflyEvent<IFireflyUpdateable, EnabledChangedEventArgs> EnabledChanged;
        /// <summary>
        /// Private enabled flag.
        /// </summary>
        private bool _enabled;
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Scene"/> is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public virtual bool Enabled
        {
            get { return _enabled; }
            // EnabledChanged is raised on every assignment, even when the value does not change.
            set
            {
                _enabled = value;
                if (EnabledChanged != null)
                {
                    EnabledChanged(this, new EnabledChangedEventArgs(_enabled));
                }
            }
        }
        /// <summary>
        /// Private update order value.
        /// </summary>
        private int _updateOrder = 0;
        /// <summary>
        /// Gets or sets the update order.
        /// </summary>
        /// <value>The update order.</value>
        public virtual int UpdateOrder
        {
            get { return _updateOrder; }
            set
            {
                // UpdateOrderChanged is raised on every assignment, even for the same value.
                _updateOrder = value;
                if (UpdateOrderChanged != null)
                {
                    UpdateOrderChanged(this, new UpdateOrderChangedEventArgs(_updateOrder));
                }
            }
        }
        /// <summary>
        /// Updates the specified time.
        /// </summary>
        /// <param name="gameTime">The time.</param>
        public virtual void Update(GameTime gameTime)
        {
            if (Enabled)
            {
                // Create our sunlight direction, based on sin and cos.
                float elapsed = (float)gameTime.ElapsedGameTime.TotalMilliseconds / 10;
                // elapsed is in hundredths of a second, so the angle advances 0.0002 radians per
                // millisecond: a 16.67 ms frame adds about 0.0033, and a full circle takes about
                // 31.4 seconds.
                _timeChange += .002f * elapsed;
                float x = (float)Math.Sin(_timeChange);
                float z = (float)Math.Cos(_timeChange);
                // The fixed 0.6 keeps the sun's height constant: (sin t, 0.6, cos t) has length
                // about 1.166, so after normalizing Y is about 0.514, roughly 31 degrees up, while
                // X and Z trace a circle.
                Vector3 sunlightDirection = new Vector3(x, 0.6f, z);
                sunlightDirection = Vector3.Normalize(sunlightDirection);
                this.SunlightDirection = sunlightDirection;

                // Throws NoCameraDefinedException when no camera is active.
                ActiveCamera.Update(gameTime); // Always make sure camera is updated.

                // The camera is updated before any zone in each frame.
                foreach (IZone zone in this.Zones)
                {
                    zone.Update(gameTime);
                }

                // UpdateComplete fires only for an enabled scene, after the camera and every zone
                // have updated.
                if (UpdateComplete != null) { UpdateComplete(this, gameTime); }
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Gets a value indicating whether this instance is disposed.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is disposed; otherwise, <c>false</c>.
        /// </value>
        public bool IsDisposed { get; protected set; }
        /// <summary>
        /// Dispose this instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        private void Dispose(bool disposing)
        {
            // No resources are released; only the flag is set.
            IsDisposed = true;
        }
        ~Scene()
        {
            this.Dispose(false);
        }
        #endregion

        #region IFireflyDrawable Members

        /// <summary>
        /// Occurs when [visible changed].
        /// </summary>
        public event FireflyEvent<IFireflyDrawable, VisibleChangedEventArgs> VisibleChanged;
        /// <summary>
        /// Occurs when [draw order changed].
        /// </summary>
        public event FireflyEvent<IFireflyDrawable, DrawOrderChangedEventArgs> DrawOrderChanged;
        /// <summary>
        /// Occurs when [draw complete].
        /// </summary>
        public event FireflyEventWithTime<IFireflyDrawable> DrawComplete;
        /// <summary>
        /// Private visible variable.
        /// </summary>
        private bool _visible = true;
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Scene"/> is visible.
        /// </summary>
        /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
        public virtual bool Visible
        {
            get { return _visible; }
            set
            {
                // Like Enabled, VisibleChanged fires on every assignment.
                _visible = value;
                if (VisibleChanged != null)
                {
                    VisibleChanged(this, new VisibleChangedEventArgs(_visible));
                }
            }
        }
        /// <summary>
        /// Private draw order variable.
        /// </summary>
        private int _drawOrder = 0;
        /// <summary>
        /// Gets or sets the draw order.
        /// </summary>
        /// <value>The draw order.</value>
        public virtual int DrawOrder
        {
            get { return _drawOrder; }
            set
            {
                // DrawOrderChanged fires on every assignment, even for the same value.
                _drawOrder = value;
                if (DrawOrderChanged != null)
                {
                    DrawOrderChanged(this, new DrawOrderChangedEventArgs(_drawOrder));
                }
            }
        }
        /// <summary>
        /// Draws the specified time.
        /// </summary>
        /// <param name="gameTime">The time.</param>
        public void Draw(GameTime gameTime)
        {
            foreach(IZone zone in Zones)
            {
                zone.Draw(gameTime);
            }

            // DrawComplete fires after every zone has drawn.
            if (DrawComplete != null) { DrawComplete(this, gameTime); }
        }

        #endregion
    }
}
