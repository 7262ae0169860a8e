namespace Firefly.Components.Terrain
{
    using System;
    using Firefly.Shaders;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Represents a special type of shader designed to render terrain.
    /// </summary>
    public class TerrainShader : IFireflyShader, IDisposable
    {
        /// <summary>
        /// Gets or sets the sunlight direction.
        /// </summary>
        public Vector3 SunlightDirection
        {
            // Every property reads and writes the named parameter of Effect directly, so Effect
            // must be set before any property is used. The parameter collection yields null for a
            // name the effect does not declare, and the call on that null then throws
            // NullReferenceException.
            get
            {
                // The stored Y and Z are swapped back, so the value set is the value read.
                Vector3 stored = Effect.Parameters["SunlightDirection"].GetValueVector3();
                return new Vector3(stored.X, stored.Z, stored.Y);
            }
            set
            {
                // Y and Z are swapped before the value is stored. Setting (1, 2, 3) sends
                // (1, 3, 2) to the effect.
                var newSunLight = value;
                var temp = newSunLight.Z;
                newSunLight.Z = newSunLight.Y;
                newSunLight.Y = temp;
                Effect.Parameters["SunlightDirection"].SetValue(newSunLight); 
            }
        }

        /// <summary>
        /// Gets or sets the sunlight color.
        /// </summary>
        public Vector3 SunlightColor
        {
            get { return Effect.Parameters["SunlightColor"].GetValueVector3(); }
            set { Effect.Parameters["SunlightColor"].SetValue(value); }
        }

        /// <summary>
        /// Gets or sets the ambient light color.
        /// </summary>
        public Vector3 AmbientLightColor
        {
            get { return Effect.Parameters["AmbientLightColor"].GetValueVector3(); }
            set { Effect.Parameters["AmbientLightColor"].SetValue(value); }
        }

        /// <summary>
        /// Gets or sets high quality detail mapping.
        /// </summary>
        public bool HighQualityDetailMapping
        {
            get { return Effect.Parameters["HighQualityDetailMapping"].GetValueBoolean(); }
            set { Effect.Parameters["HighQualityDetailMapping"].SetValue(value); }
        }

        /// <summary>
        /// Gets or sets the detail scale.
        /// </summary>
        public float DetailScale
        {
            get { return Effect.Parameters["DetailScale"].GetValueSingle(); }
            set { Effect.Parameters["DetailScale"].SetValue(value); }
        }

        /// <summary>
        /// Gets or sets the diffuse scale.
        /// </summary>
        public float DiffuseScale
        {
            get { return Effect.Parameters["DiffuseScale"].GetValueSingle(); }
            set { Effect.Parameters["DiffuseScale"].SetValue(value); }
        }

        #region Terrain Textures

        /// <summary>
        /// Gets or set the terrain's properly blend texture.
        /// </summary>
        public Texture2D BlendTexture
        {
            get { return Effect.Parameters["BlendTexture"].GetValueTexture2D(); }
            set { Effect.Parameters["BlendTexture"].SetValue(value); }
        }

        /// <summary>
        /// Gets or set the terrain's properly normal texture.
        /// </summary>
        public Texture2D NormalTexture
        {
            get { return Effect.Parameters["NormalTexture"].GetValueTexture2D(); }
            set { Effect.Parameters["NormalTexture"].SetValue(value); }
        }

        /// <summary>
        /// Gets or set the terrain's properly base texture.
        /// </summary>
        public Texture2D BaseTexture
        {
            get { return Effect.Parameters["BaseTexture"].GetValueTexture2D(); }
            set { Effect.Parameters["BaseTexture"].SetValue(value); }
        }

        /// <summary>
        /// Gets or set the terrain's properly red blend texture.
        /// </summary>
        public Texture2D RedTexture
        {
            get { return Effect.Parameters["RTexture"].GetValueTexture2D(); }
            set { Effect.Parameters["RTexture"].SetValue(value); }
        }

        /// <summary>
        /// Gets or set the terrain's properly green blend texture.
        /// </summary>
        public Texture2D GreenTexture
        {
            get { return Effect.Parameters["GTexture"].GetValueTexture2D(); }
            set { Effect.Parameters["GTexture"].SetValue(value); }
        }

        /// <summary>
        /// Gets or set the terrain's properly blue blend texture.
        /// </summary>
        public Texture2D BlueTexture
        {
            get { return Effect.Parameters["BTexture"].GetValueTexture2D(); }
            set { Effect.Parameters["BTexture"].SetValue(value); }
        }

        /// <summary>
        /// Gets or set the terrain's properly detail texture.
        /// </summary>
        public Texture2D DetailTexture
        {
            get { return Effect.Parameters["DetailTexture"].GetValueTexture2D(); }
            set { Effect.Parameters["DetailTexture"].SetValue(value); }
        }

        /// <summary>
        /// Gets or sets the terrain's detail map strength.
        /// </summary>
        public float DetailMapStrength
        {
            get { return Effect.Parameters["DetailMapStrength"].GetValueSingle(); }
            set { Effect.Parameters["DetailMapStrength"].SetValue(value); }
        }

        /// <summary>
        /// Gets or sets the terrain's global scale property.
        /// </summary>
        public float GlobalScale
        {
            get { return Effect.Parameters["GlobalScale"].GetValueSingle(); }
            set { Effect.Parameters["GlobalScale"].SetValue(value); }
        }

        #endregion

        #region IFireflyShader Members

        /// <summary>
        /// Initializes a new instance of the <see cref="TerrainShader"/> class.
        /// </summary>
        /// <param name="shader">The shader.</param>
        public TerrainShader(Effect shader)
        {
            // No parameter is given a value here. Each one keeps whatever the effect already holds
            // until its property is set.
            Effect = shader;
        }

        /// <summary>
        /// Gets or sets the effect.
        /// </summary>
        public Effect Effect { get; set; }

        #region Transform Matrices

        /// <summary>
        /// Gets or sets the world view matrix.
        /// </summary>
        public Matrix WorldViewMatrix
        {
            get { return Effect.Parameters["WorldViewMatrix"].GetValueMatrix(); } 
            set { Effect.Parameters["WorldViewMatrix"].SetValue(value); }
        }

        /// <summary>
        /// Gets or sets the view matrix.
        /// </summary>
        public Matrix ViewMatrix
        {
            get { return Effect.Parameters["ViewMatrix"].GetValueMatrix(); }
            set { Effect.Parameters["ViewMatrix"].SetValue(value); }
        }

        /// <summary>
        /// Gets or sets the projection matrix.
        /// </summary>
        public Matrix ProjectionMatrix
        {
            get { return Effect.Parameters["ProjectionMatrix"].GetValueMatrix(); }
            set { Effect.Parameters["ProjectionMatrix"].SetValue(value); }
        }

        #endregion

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Determines whether this instance is disposed.
        /// </summary>
        /// <returns>A <see cref="System.Boolean"/> indiciating disposal status.</returns>
        public bool IsDisposed { get; protected set; }

        /// <summary>
        /// Releases all resources used by this <see cref="TerrainShader"/>.
        /// </summary>
        public void Dispose()
        {
            // SuppressFinalize after the explicit path keeps the finalizer from running
            // Dispose(false) a second time.
            Dispose(true); 
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="Firefly.Components.Terrain.TerrainShader"/> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        private void Dispose(bool disposing)
        {
            // Textures are disposed only on the explicit path, because from the finalizer they may
            // already have been finalized. They are read back through the getters, so the textures
            // disposed are the ones the effect holds at this moment; one never set is skipped.
            if (disposing)
            {
                RedTexture?.Dispose();
                BlueTexture?.Dispose();
                GreenTexture?.Dispose();
                BaseTexture?.Dispose();
                DetailTexture?.Dispose();
                NormalTexture?.Dispose();
                BlendTexture?.Dispose();
            }

            // Set on both the explicit and the finalizer path.
            IsDisposed = true;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="TerrainShader"/>.
        /// </summary>
        ~TerrainShader()
        {
            Dispose(false);
        }

        #endregion
    }
}
