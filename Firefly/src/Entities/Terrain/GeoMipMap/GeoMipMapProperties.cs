/*
 * Holds terrain settings as plain auto-properties with no defaults or checks, so unset members
 * stay null, zero or false. The texture members are asset name strings, while GeoMipMapShader has
 * same-named members that take loaded Texture2D values. The lighting, texture map and fog members
 * match the shader's properties by name and type.
 */
using Firefly.Framework;
using Microsoft.Xna.Framework;


namespace Firefly.Entities.Terrain.GeoMipMap
{
    public class GeoMipMapProperties
    {
        #region Texture Properties
        /// <summary>
        /// Each string names a texture asset; this class holds only the names and loads nothing.
        /// </summary>
        public string RedTexture
        {
            get;
            set;
        }
        public string BlueTexture
        {
            get;
            set;
        }
        public string GreenTexture
        {
            get;
            set;
        }
        public string BlackTexture
        {
            get;
            set;
        }
        public string BlendTexture
        {
            get;
            set;
        }
        public string NormalTexture
        {
            get;
            set;
        }
        public string DetailTexture
        {
            get;
            set;
        }
        #endregion
        #region Lighting Properties
        /// <summary>
        /// Kept in the caller's axis order; the shader's setter swaps Y and Z before storing it in
        /// the effect.
        /// </summary>
        public Vector3 SunlightDirection
        {
            get;
            set;
        }
        public Vector3 SunlightColor
        {
            get;
            set;
        }
        public Vector3 AmbientLightColor
        {
            get;
            set;
        }
        #endregion
        #region Texture Map Properties
        public bool HighQualityDetailMapping
        {
            get;
            set;
        }
        public float DetailScale
        {
            get;
            set;
        }
        public float DiffuseScale
        {
            get;
            set;
        }
        public float DetailMapStrength
        {
            get;
            set;
        }
        public float GlobalScale
        {
            get;
            set;
        }
        #endregion
        #region Fog Properties
        public float FogDensity
        {
            get;
            set;
        }
        /// <summary>
        /// Four components, unlike the three-component light colours above.
        /// </summary>
        public Vector4 FogColor
        {
            get;
            set;
        }
        #endregion
        #region Terrain Properties
        /// <summary>
        /// A name like the texture members, not the height data itself.
        /// </summary>
        public string HeightMap
        {
            get;
            set;
        }
        /// <summary>
        /// No range is enforced on these integers, so a negative or zero value is stored as given.
        /// </summary>
        public int SmoothingPasses
        {
            get;
            set;
        }
        public int PatchSize
        {
            get;
            set;
        }
        public int VertexBufferSize
        {
            get;
            set;
        }
        public int HorizontalScale
        {
            get;
            set;
        }
        public int VerticalScale
        {
            get;
            set;
        }
        public float LevelOfDetail
        {
            get;
            set;
        }
        #endregion
    }
}
