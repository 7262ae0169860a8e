using System;
using System.Globalization;
using System.Xml.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Firefly.Entities.Water;

using Firefly.Entities.Terrain.GeoMipMap;

using Firefly.Framework;


using IDrawable = Firefly.Framework.IDrawable;
using IUpdateable = Firefly.Framework.IUpdateable;

namespace Firefly.SceneManagement
{
    /// <summary>
    /// One area of the world. Load builds its terrain and water from the level description, and
    /// Update and Draw pass each frame on to both.
    /// </summary>
    public class Zone : IZone, IDrawable, IUpdateable
    {
        #region Fields

        private bool _enabled = true;

        private int _updateOrder;

        private bool _visible = true;
        private int _drawOrder = 0;

        /// <summary>
        /// The VertexPositionTexture layout both water callbacks set, made with the water.
        /// </summary>
        private VertexDeclaration _vertexDeclaration;
        #endregion

        #region Constructors

        public Zone() { }
        public Zone(IScene scene) { Scene = scene; }

        #endregion

        /// <summary>
        /// Each element read here must be present, or .Value throws a NullReferenceException. The
        /// numbers are written with a dot for decimals, whatever the culture, so a bad value
        /// throws a FormatException.
        /// </summary>
        private void InitializeGeoMipMapTerrain(XElement terrain)
        {
            //shader

            XElement shader = terrain.Element("Shader");
            GeoMipMapProperties props = new GeoMipMapProperties();
            props.BlendTexture = shader.Element("BlendTexture").Value;
            props.DetailTexture = shader.Element("DetailTexture").Value;
            props.RedTexture = shader.Element("RedTexture").Value;
            props.BlueTexture = shader.Element("BlueTexture").Value;
            props.GreenTexture = shader.Element("GreenTexture").Value;
            props.BlackTexture = shader.Element("BlackTexture").Value;
            props.SunlightDirection = Vector3.Zero.Parse(shader.Element("SunlightDirection").Value);
            props.SunlightColor = Vector3.Zero.Parse(shader.Element("SunlightColor").Value);
            props.DiffuseScale = float.Parse(shader.Element("DiffuseScale").Value, CultureInfo.InvariantCulture);
            props.DetailScale = float.Parse(shader.Element("DetailScale").Value, CultureInfo.InvariantCulture);
            props.DetailMapStrength = float.Parse(shader.Element("DetailMapStrength").Value, CultureInfo.InvariantCulture);
            // Fog density is fixed in code and is not read from the level description.
            props.FogDensity = 0.0003f;
            props.HeightMap = terrain.Element("HeightMap").Value;
            props.SmoothingPasses = int.Parse(terrain.Element("SmoothingPasses").Value);
            props.PatchSize = int.Parse(terrain.Element("PatchSize").Value);
            props.VertexBufferSize = int.Parse(terrain.Element("VertexBufferSize").Value);
            // XZScale and YScale are parsed as int, so a fractional value such as 2.5 throws
            // instead of being rounded.
            props.HorizontalScale = int.Parse(terrain.Element("XZScale").Value);
            props.VerticalScale = int.Parse(terrain.Element("YScale").Value);
            // Level of detail is also fixed in code rather than read from the level description.
            props.LevelOfDetail = 3.5f;



            // The terrain is built and loaded before the water, because the water's refraction and
            // reflection callbacks below draw Terrain.
            Terrain = new GeoMipMap(props);

            // Scene is passed through here and read below for Sky. It must be set before Load, and
            // the parameterless constructor leaves it null.
            Terrain.Initialize(null, Scene);
            Terrain.LoadContent();

            //water

            BasicWaterProperties waterProps = new BasicWaterProperties();
            waterProps.Width = 1024;
            waterProps.Height = 1024;
            waterProps.CellSpacing = 1 * 10;
            waterProps.WaveMap0 = "WaveMap0";
            waterProps.WaveMap1 = "WaveMap1";
            waterProps.WaveMapVelocity0 = new Vector2(0.001f, 0.003f);
            waterProps.WaveMapVelocity1 = new Vector2(-0.001f, 0.003f);
            waterProps.WaveMapScale = 2.5f;
            waterProps.WaterColor = new Vector4(0.475f, 0.675f, 0.70625f, 1.0f);
            // The water takes its sunlight from the scene's sky, not from the terrain shader
            // values read above.
            waterProps.SunlightColor = Scene.Sky.SunlightColor;
            waterProps.SunlightDirection = Scene.Sky.SunlightDirection;
            waterProps.SunlightFactor = 3.5f;
            waterProps.SunlightPower = 50.0f;
            waterProps.VerticalOffset = 50.5f;

            Water = new BasicWater(waterProps);
            _vertexDeclaration = new VertexDeclaration(Engine.Instance.GraphicsDevice, VertexPositionTexture.VertexElements);
            // Both callbacks are set before Initialize and LoadContent, so they are already in
            // place once the water is set up.
            Water.RefractionDelegate = RefractionDelegate;
            Water.ReflectionDelegate = ReflectionDelegate;

            Water.Initialize(null, Scene);
            Water.LoadContent();
        }

        private void RefractionDelegate(GameTime gameTime)
        {
            // Sets the device to the VertexPositionTexture layout before the sky and terrain draw
            // into the water's refraction. One declaration serves every call.
            Engine.Instance.GraphicsDevice.VertexDeclaration = _vertexDeclaration;
            Scene.Sky.DrawRefraction(gameTime);
            Terrain.DrawRefraction(gameTime);
        }
        private void ReflectionDelegate(GameTime gameTime, Matrix reflMatrix)
        {
            // The same layout is set before the mirrored draw, which uses the matrix the water
            // supplies.
            Engine.Instance.GraphicsDevice.VertexDeclaration = _vertexDeclaration;
            Scene.Sky.DrawReflection(gameTime, reflMatrix);
            Terrain.DrawReflection(gameTime, reflMatrix);
        }

        #region Properties
        public IScene Scene { get; set; }
        public IWater Water { get; protected set; }
        public IGeoMipMap Terrain { get; protected set; }
        /// <summary>
        /// Without a Terrain element nothing is built. An unknown Type returns early, which leaves
        /// Terrain and Water both null, and Update and Draw then pass over them. A missing Type
        /// attribute throws on .Value.
        /// </summary>
        public void Load(XElement zoneElement)
        {

            XElement terrain = zoneElement.Element("Terrain");
            if (terrain != null)
            {
                switch (terrain.Attribute("Type").Value)
                {
                    case "GeoMipMap":
                        InitializeGeoMipMapTerrain(terrain);
                        break;

                    default:
                        return;
                }
            }
        }
        ///
        /// Allows the component to allocate resources, such as graphical content.
        /// 
        public virtual void LoadContent() { }

        ///
        /// Allows the component to deallocate resources it has allocated.
        /// 
        public virtual void UnloadContent() { }
        #endregion
        #region Implementation of IUpdateable

        /// <summary>
        /// Invoked when the update order property has been changed.
        /// </summary>
        public event GenericEvent<IUpdateable, UpdateOrderChangedEventArgs> UpdateOrderChanged;

        /// <summary>
        /// Triggered when the component has finished updating.
        /// </summary>
        public event TimeEvent<IUpdateable> UpdateComplete;

        /// <summary>
        /// Invoked when the enabled property has been changed.
        /// </summary>
        public event GenericEvent<IUpdateable, EnabledChangedEventArgs> EnabledChanged;

        /// <summary>
        /// Indicates whether <see cref="Update" /> should be called.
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

        /// Indicates the order for which to update within the <see cref="IGameComponentManager" />.
        public virtual int UpdateOrder
        {
            get { return _updateOrder; }

            set
            {
                // The old value is kept so the event can report both the new and the previous
                // order. It is raised even when the two are equal.
                int saveValue = _updateOrder;
                _updateOrder = value;

                if (UpdateOrderChanged != null)
                    UpdateOrderChanged(this, new UpdateOrderChangedEventArgs(_updateOrder, saveValue));
            }
        }

        public virtual void Update(GameTime gameTime)
        {
            if (Enabled)
            {
                // Both are null without a GeoMipMap terrain in the zone's description.
                if (Terrain != null) Terrain.Update(gameTime);
                if (Water != null) Water.Update(gameTime);

                if (UpdateComplete != null)
                    UpdateComplete(this, gameTime);
            }
        }
        #endregion
        #region Implementation of IDisposable

        public bool Disposed { get; protected set; }

        /// Releases unmanaged and - optionally - managed resources
        /// <remarks>Do not make this method virtual.
        /// A derived class should not be able to override this method.</remarks>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// Releases unmanaged and - optionally - managed resources
        /// <param name="disposing">
        /// True: release both managed and unmanaged resources; False: release only unmanaged resources
        /// </param>
        /// <remarks>
        /// Dispose(bool disposing) executes in two distinct scenarios.
        /// If disposing equals true, the method has been called directly
        /// or indirectly by a user's code. Managed and unmanaged resources
        /// can be disposed.
        /// If disposing equals false, the method has been called by the 
        /// runtime from inside the finalizer and you should not reference 
        /// other objects. Only unmanaged resources can be disposed.
        /// </remarks>
        private void Dispose(bool disposing)
        {
            // Only the flag is set. Both the Dispose and finalizer paths do the same, and Terrain
            // and Water are not released here.
            Disposed = true;
        }

        /// Destructor
        /// <summary>
        /// Allows a <see cref="Zone"/> instance to attempt to free 
        /// resources and perform other cleanup operations before it is reclaimed
        /// by garbage collection.
        /// </summary>
        ~Zone()
        {
            Dispose(false);
        }
        #endregion
        #region Implementation of IDrawable

        /// <summary>
        /// Invoked when the visibility property has been changed.
        /// </summary>
        public event GenericEvent<IDrawable, VisibleChangedEventArgs> VisibleChanged;

        /// <summary>
        /// Invoked when the draw order property has been changed.
        /// </summary>
        public event GenericEvent<IDrawable, DrawOrderChangedEventArgs> DrawOrderChanged;

        /// <summary>
        /// Triggered when the component has finished drawing.
        /// </summary>
        public event TimeEvent<IDrawable> DrawComplete;

        /// <summary>
        /// Indicates whether <see cref="Draw"/> should be called.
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

        /// Indicates the order in which to draw within the <see cref="IGameComponentManager"/>.
        public virtual int DrawOrder
        {
            get { return _drawOrder; }

            set
            {
                // The previous order is kept for the event, which is raised even when the value is
                // unchanged.
                int saveValue = _drawOrder;
                _drawOrder = value;

                if (DrawOrderChanged != null)
                    DrawOrderChanged(this, new DrawOrderChangedEventArgs(_drawOrder, saveValue));
            }
        }





        /// Draws the zone's terrain and water.
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public void Draw(GameTime gameTime)
        {
            if (Visible)
            {
                // As in Update, either may be missing.
                if(Terrain!=null) Terrain.Draw(gameTime);
                if(Water!=null) Water.Draw(gameTime);
            }

            // This is raised even when the zone is not visible. UpdateComplete differs: it is
            // raised only while the zone is enabled.
            if (DrawComplete != null)
                DrawComplete(this, gameTime);
        }
        #endregion
    }
}
