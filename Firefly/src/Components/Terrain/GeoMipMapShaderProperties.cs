/*
 * Holds the settings that the GeoMipMapShader constructor copies into the terrain effect. The
 * texture strings are content asset names loaded through Engine.ContentManager, and the other
 * values go straight to effect parameters.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Firefly.Shaders;
using Firefly.Metrics;

namespace Firefly.Components.Terrain
{
	public sealed class GeoMipMapShaderProperties
	{
		public string RedTexture { get; set; }
		
		public string BlueTexture { get; set; }
		
		public string GreenTexture { get; set; }
		
		public string BlackTexture { get; set; }
		
		public string BlendTexture { get; set; }
		
		public string NormalTexture { get; set; }
		
		public string DetailTexture { get; set; }
		
		/// <summary>
		/// The shader's setter swaps Y and Z before sending the value, so (0,1,0) reaches the
		/// effect as (0,0,1).
		/// </summary>
		public Vector3 SunlightDirection { get; set; }
		
		public Vector3 SunlightColor { get; set; }
		
		public Vector3 AmbientLightColor { get; set; }
		
		public bool HighQualityDetailMapping { get; set; }
		
		public float DetailScale { get; set; }
		
		public float DiffuseScale { get; set; }
		
		public float DetailMapStrength { get; set; }
		
		public float GlobalScale { get; set; }
	}
}
