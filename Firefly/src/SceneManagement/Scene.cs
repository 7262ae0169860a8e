/*
 * Represents a scene as a list of zones together with its cameras, sky, lighting values and
 * components, all built from an XML scene file. The constructor reads the file only for the root
 * ID. Load reads the file again and builds cameras, then entities, then the remaining components,
 * then zones, before enabling the scene. Update needs an active camera and a sky; it advances
 * them, copies the sky's sunlight into the lighting properties and then updates each zone, so
 * zones see this frame's lighting. Unload only clears the Enabled and Visible flags and keeps
 * everything that was built.
 */
using Microsoft.Xna.Framework;
using Firefly.Framework;
using Firefly.Entities.Skies;
using Firefly.Entities.Terrain.GeoMipMap;
using Firefly.Components;
using Firefly.Components.Cameras;
using Firefly.Collections;
using System.Xml.Linq;
using System.Collections.Generic;
using System;
using System.Linq;
using IUpdateable = Firefly.Framework.IUpdateable;
using IDrawable = Firefly.Framework.IDrawable;

namespace Firefly.SceneManagement
{
    public class Scene
        : ObservableList<IZone>, IScene
    {
        #region Properties

        public String SceneFile { get; protected set; }

        #endregion

        #region Constructors

        public Scene(SceneManager sceneManager, String sceneFile)
            : base()
        {
            SceneManager = sceneManager;
            SceneFile = sceneFile;
            // Created before ActiveCameraIndex is assigned below, because that setter reads
            // Cameras.Count; with the list still empty it stores -1, so no camera is active until
            // ParseICamera adds one.
            Cameras = new List<ICamera>();
            Components = new List<IComponent>();
            ActiveCameraIndex = -1;

            // If the root has no ID attribute, Attribute returns null and reading Value throws, so
            // the scene cannot be constructed.
            XDocument doc = XDocument.Load(SceneFile);
            ID = doc.Root.Attribute("ID").Value;
        }

        #endregion

        public void Save()
        {
          
        }

        /// <summary>
        /// Only entities whose Type is ISky produce an object. Any other type, or a missing Type
        /// attribute, leaves component null, and then no input bindings are parsed.
        /// </summary>
        private void ParseEntity(XElement entity)
        {
            object component = null;
            if (entity != null && entity.Attribute("Type") != null)
            {
                switch (entity.Attribute("Type").Value)
                {
                    case "ISky":
                        {
                            component = ParseISky(entity);
                            break;
                        }
                }
                if (component != null)
                {
                    // The InputBindings element is handed on whole; ParseBinding reads the
                    // Binding elements inside it and skips a missing one.
                    Engine.Instance.InputManager.ParseBinding(entity.Element("InputBindings"), component);
                }
            }
        }

        /// <summary>
        /// A SkyDome subtype is built in place and stored in Sky after its settings are loaded, it
        /// is initialized and its content is loaded. Any other subtype goes to the EntityParser
        /// callback when one is set, and that result is returned without being assigned to Sky. A
        /// missing SubType returns null.
        /// </summary>
        private object ParseISky(XElement entity)
        {
            if (entity != null && entity.Attribute("SubType") != null)
            {
                switch (entity.Attribute("SubType").Value)
                {
                    case "SkyDome":
                        {
                            Sky = new SkyDome();
                            Sky.Load(entity);
                            Sky.Initialize(null, this);
                            Sky.LoadContent();
                            return Sky;
                        }
                    default:
                        {
                            if (EntityParser != null)
                            { return EntityParser(this, entity); }
                            return null;
                        }
                }
            }
            return null;
        }

        /// <summary>
        /// Only the ICamera type is acted on; elements with any other Type pass through without
        /// effect.
        /// </summary>
        private void ParseComponent(XElement component)
        {
            if (component != null && component.Attribute("Type") != null)
            {
                switch (component.Attribute("Type").Value)
                {
                    case "ICamera":
                        {
                            ParseICamera(component);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Each recognized camera is appended and ActiveCameraIndex is set to 0, so with several
        /// Free cameras the first one parsed stays active. Unknown subtypes add nothing.
        /// </summary>
        private void ParseICamera(XElement component)
        {
            if (component != null && component.Attribute("SubType") != null)
            {
                ICamera camera = null;
                switch (component.Attribute("SubType").Value)
                {
                    case "Free":
                        {
                            camera = new FreeCamera();
                            camera.Load(component);
                            break;
                        }
                }

                if (camera != null)
                {
                    Cameras.Add(camera);
                    ActiveCameraIndex = 0;
                }
            }
        }

        /// <summary>
        /// Add runs only after Load succeeds, and any exception is caught and dropped, so a zone
        /// that fails to load is left out of the scene without notice.
        /// </summary>
        protected void ParseZones(XElement zoneElement)
        {
            try
            {
                IZone zone = new Zone(this);
                zone.Load(zoneElement);
                this.Add(zone);
            }
            catch (Exception)
            {
            }
        }

        #region IPackage Members

        public EntityParser EntityParser { get; set; }
        public String ID { get; set; }
        public List<IComponent> Components { get; set; }

        #endregion

        #region IScene Members

        public Vector3 SunlightDirection { get; set; }
        public SceneManager SceneManager { get; set; }
        public List<ICamera> Cameras { get; protected set; }
        public IGeoMipMap Terrain { get; set; }
        public ISky Sky { get; set; }

        public Vector3 LightDirection { get; set; }
        public Vector3 AmbientLightColor { get; set; }
        public Vector3 LightColor { get; set; }

        /// <summary>
        /// Returns the camera at ActiveCameraIndex and throws NoCameraDefinedException while the
        /// index is -1, which is the case until a camera has been parsed.
        /// </summary>
        public ICamera ActiveCamera
        {
            get
            {
                if (ActiveCameraIndex >= 0)
                {
                    return Cameras[ActiveCameraIndex];
                }

                throw new NoCameraDefinedException("");
            }
        }

        /// <summary>
        /// The first zone in the list, which is the first Zone element that loaded without an
        /// exception.
        /// </summary>
        public IZone ActiveZone
        {
            get { return this[0]; }
        }

        public void Load()
        {
            // The file is read again here rather than kept from the constructor, so edits made to
            // it in between are picked up.
            XDocument doc = XDocument.Load(SceneFile);

            //Load all ICameras
            foreach (XElement component in doc.Root.Elements("Component"))
            {
                // The first pass over Component elements takes only cameras, so Cameras is filled
                // before any entity is created below.
                if(component != null && component.Attribute("Type") != null && component.Attribute("Type").Value == "ICamera")
                { ParseComponent(component); }
            }

            //Load all entities
            foreach (XElement entity in doc.Root.Elements("Entity"))
            {
                // Entities are built after the cameras and before the remaining components.
                ParseEntity(entity);
            }

            //Remaining components
            foreach (XElement component in doc.Root.Elements("Component"))
            {
                // The second pass over the same Component elements takes every type except
                // ICamera, so each camera is parsed once.
                if (component != null && component.Attribute("Type") != null && component.Attribute("Type").Value != "ICamera")
                { ParseComponent(component); }
            }

            // Zones
            XElement zones = doc.Root.Element("Zones");

            // A scene file without a Zones element loads with no zones.
            if (zones != null)
            {
                foreach (XElement zone in zones.Elements("Zone"))
                {
                    ParseZones(zone);
                }
            }

            // Setting the flags raises EnabledChanged and VisibleChanged for any subscribers,
            // after the whole file has been processed.
            this.Enabled = true;
            this.Visible = true;
        }

        public void Unload()
        {
            // Only the flags change and their events fire; cameras, sky, components and zones stay
            // in memory.
            this.Enabled = false;
            this.Visible = false;
        }

        #endregion

        //
        // Events
        //

        #region IUpdateable Members

        public event GenericEvent<IUpdateable, UpdateOrderChangedEventArgs> UpdateOrderChanged;
        public event TimeEvent<IUpdateable> UpdateComplete;
        public event GenericEvent<IUpdateable, EnabledChangedEventArgs> EnabledChanged;

        #endregion

        #region IUpdateable Implementation Members

        /// <summary>
        /// Both flags start true from their initializers, so a scene is enabled and visible even
        /// before Load runs.
        /// </summary>
        private bool _enabled = true;
        private int _updateOrder;

        #endregion

        #region IDrawable Members

        public event GenericEvent<IDrawable, VisibleChangedEventArgs> VisibleChanged;
        public event GenericEvent<IDrawable, DrawOrderChangedEventArgs> DrawOrderChanged;
        public event TimeEvent<IDrawable> DrawComplete;

        #endregion

        #region IDrawable Implementation Members

        private bool _visible = true;
        private int _drawOrder;
        /// <summary>
        /// Holds -1 when no camera is active; only the ActiveCameraIndex setter writes it.
        /// </summary>
        private int _activeCameraIndex;

        #endregion
        //
        // Properties
        //

        #region IUpdateable Members

        public virtual bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;

                if (EnabledChanged != null)
                {
                    EnabledChanged(this, new EnabledChangedEventArgs(_enabled));
                }
            }
        }

        public virtual int UpdateOrder
        {
            get
            {
                return _updateOrder;
            }
            set
            {
                int oldValue = _updateOrder;
                _updateOrder = value;

                // Only raises event if there is at least one subscriber
                if (UpdateOrderChanged != null)
                {
                    UpdateOrderChanged(this, new UpdateOrderChangedEventArgs(_updateOrder, oldValue));
                }
            }
        }

        #endregion

        #region IDrawable Members

        public virtual bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;

                // Only raises event if there is at least one subscriber
                if (VisibleChanged != null)
                {
                    VisibleChanged(this, new VisibleChangedEventArgs(_visible));
                }
            }
        }

        public virtual int DrawOrder
        {
            get
            {
                return _drawOrder;
            }
            set
            {
                int oldValue = _drawOrder;
                _drawOrder = value;

                // Only raises event if there is at least one subscriber
                if (DrawOrderChanged != null)
                {
                    DrawOrderChanged(this, new DrawOrderChangedEventArgs(_drawOrder, oldValue));
                }
            }
        }
        /// <summary>
        /// Accepts only an index inside the camera list and otherwise stores -1. With two cameras,
        /// 1 is kept while 5 or -2 becomes -1; with no cameras every value becomes -1.
        /// </summary>
        public int ActiveCameraIndex
        {
            get { return _activeCameraIndex; }
            set
            {
                if (Cameras.Count > 0)
                {
                    if (value >= 0 && value < Cameras.Count)
                    {
                        _activeCameraIndex = value;
                    }
                    else
                    {
                        _activeCameraIndex = -1;
                    }
                }
                else
                {
                    _activeCameraIndex = -1;
                }
            }
        }

        #endregion

        //
        // Methods
        //

        #region IUpdateable Implementation Members

        public virtual void Update(GameTime gameTime)
        {
            if (Enabled)
            {        
                float time = (float)gameTime.ElapsedGameTime.TotalMilliseconds / 10.0f;
         
                // Needs both an active camera and a Sky: ActiveCamera throws
                // NoCameraDefinedException without one, and a null Sky throws when Update is
                // called on it.
                ActiveCamera.Update(gameTime);
                Sky.Update(gameTime);
          
                //Setting light
                this.LightDirection = Sky.SunlightDirection.Inverse();
                // The lighting is read after Sky.Update so it reflects this frame's sun; the
                // direct and ambient colours both take the same sunlight colour, so they are equal
                // after every update.
                this.LightColor = Sky.SunlightColor.ToVector3();
                this.AmbientLightColor = Sky.SunlightColor.ToVector3();

                //Update all zones
                foreach (IZone zone in this)
                {  
                    // Zones update after the lighting is set, in list order.
                    zone.Update(gameTime);
                }

                // Only raises event if there is at least one subscriber
                if (UpdateComplete != null)
                {
                    UpdateComplete(this, gameTime);
                }
            }
        }

        #endregion

        #region IDrawable Implementation Members

        /// <summary>
        /// Unlike Update, this does not check Visible; it draws the sky when one exists, then each
        /// zone in list order, then raises DrawComplete.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            if (Sky != null)
            { Sky.Draw(gameTime); }

            foreach (IZone zone in this)
            {
                zone.Draw(gameTime);
            }

            // Only raises event if there is at least one subscriber
            if (DrawComplete != null)
            {
                DrawComplete(this, gameTime);
            }
        }

        #endregion
    }
}
