using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Firefly.Framework;
using Firefly.Shaders;
using Firefly.Metrics;

namespace Firefly.Components.Terrain
{
	/// <summary>
	/// Wraps the terrain effect and maps each property onto a named effect parameter, so getters
	/// read back what the effect currently holds.
	/// </summary>
	public class GeoMipMapShader : ShaderProxyBase
	{
		#region Shader parameters
		/// <summary>
		/// The direction of the light from a directional light
		/// </summary>
		public Vector3 SunlightDirection
		{
			get { return Effect.Parameters["SunlightDirection"].GetValueVector3(); }
			set {
				// Swap Y & Z before passing the direction to the effect
				Vector3 newLightDirection = value;
				float temp = newLightDirection.Z;
				newLightDirection.Z = newLightDirection.Y;
				newLightDirection.Y = temp;
				Effect.Parameters["SunlightDirection"].SetValue(newLightDirection);
			}
		}


		/// <summary>
		/// The color of the full-strength directional light
		/// </summary>
		public Vector3 SunlightColor
		{
			get { return Effect.Parameters["SunlightColor"].GetValueVector3(); }
			set { Effect.Parameters["SunlightColor"].SetValue(value); }
		}


		/// <summary>
		/// The color of the full-strength enviroment light
		/// </summary>
		public Vector3 AmbientLightColor
		{
			get { return Effect.Parameters["AmbientLightColor"].GetValueVector3(); }
			set { Effect.Parameters["AmbientLightColor"].SetValue(value); }
		}


		/// <summary>
		/// True if you want to use additional detail texturing for heightmap rendering
		/// </summary>
		public bool HighQualityDetailMapping
		{
			get { return Effect.Parameters["HighQualityDetailMapping"].GetValueBoolean(); }
			set { Effect.Parameters["HighQualityDetailMapping"].SetValue(value); }
		}


		/// <summary>
		/// The amount the detail texture will be stretched
		/// </summary>
		public float DetailScale
		{
			get { return Effect.Parameters["DetailScale"].GetValueSingle();  }
			set { Effect.Parameters["DetailScale"].SetValue(value); }
		}


		/// <summary>
		/// The scale applied to the diffuse textures
		/// </summary>
		public float DiffuseScale
		{
			get { return Effect.Parameters["DiffuseScale"].GetValueSingle();  }
			set { Effect.Parameters["DiffuseScale"].SetValue(value); }
		}


		 /// <summary>
		 /// The blend map texture; stores the percentage that each texture will be
		 /// in the final render.
		 /// </summary>
		public Texture2D BlendTexture
		{
			get { return Effect.Parameters["BlendTexture"].GetValueTexture2D(); }
			set { Effect.Parameters["BlendTexture"].SetValue(value); }
		}


		 /// <summary>
		 /// The normal texture for the heightmap terrain.  Stores the normal
		 /// at every pixel.
		 /// </summary>
		public Texture2D NormalTexture
		{
			get { return Effect.Parameters["NormalTexture"].GetValueTexture2D(); }
			set { Effect.Parameters["NormalTexture"].SetValue(value); }
		}



		 /// <summary>
		 /// The base texture displayed on the terrain
		 /// </summary>
		public Texture2D BlackTexture
		{
			// BlackTexture is bound to the effect's "BaseTexture" parameter, not to a parameter of
			// the same name.
			get { return Effect.Parameters["BaseTexture"].GetValueTexture2D(); }
			set { Effect.Parameters["BaseTexture"].SetValue(value); }
		}


		 /// <summary>
		 /// The red texture displayed on the terrain
		 /// </summary>
		public Texture2D RedTexture
		{
			get { return Effect.Parameters["RTexture"].GetValueTexture2D(); }
			set { Effect.Parameters["RTexture"].SetValue(value); }
		}


		 /// <summary>
		 /// The green texture displayed on the terrain
		 /// </summary>
		public Texture2D GreenTexture
		{
			get { return Effect.Parameters["GTexture"].GetValueTexture2D(); }
			set { Effect.Parameters["GTexture"].SetValue(value); }
		}


		 /// <summary>
		 /// The blue texture displayed on the terrain
		 /// </summary>
		public Texture2D BlueTexture
		{
			get { return Effect.Parameters["BTexture"].GetValueTexture2D(); }
			set { Effect.Parameters["BTexture"].SetValue(value); }
		}


		/// <summary>
		/// The detail texture displayed on the terrian
		/// </summary>
		public Texture2D DetailTexture
		{
			get { return Effect.Parameters["DetailTexture"].GetValueTexture2D(); }
			set { Effect.Parameters["DetailTexture"].SetValue(value); }
		}


		/// <summary>
		/// How strongly will the detail texture influence the lighting
		/// </summary>
		public float DetailMapStrength
		{
			get { return Effect.Parameters["DetailMapStrength"].GetValueSingle();  }
			set { Effect.Parameters["DetailMapStrength"].SetValue(value); }
		}


		/// <summary>
		/// The global scale passed to the effect
		/// </summary>
		public float GlobalScale
		{
			get { return Effect.Parameters["GlobalScale"].GetValueSingle(); }
			set { Effect.Parameters["GlobalScale"].SetValue(value); }
		}
		#endregion
		
		/// <summary>
		/// The technique must be chosen before drawing. Each texture name must be a valid content
		/// asset, since Load throws on a missing one. NormalTexture is not loaded here.
		/// </summary>
		public GeoMipMapShader (GeoMipMapShaderProperties shaderProperties) : base ()
		{
			Effect = Engine.ContentManager.Load<Effect>("Effects/Terrain/GeoMipMapTerrain");
			Effect.CurrentTechnique = Effect.Techniques["GeoMipMapTerrainTechnique"];	
			
			RedTexture = Engine.ContentManager.Load<Texture2D>(shaderProperties.RedTexture);
			BlueTexture = Engine.ContentManager.Load<Texture2D>(shaderProperties.BlueTexture);
			GreenTexture = Engine.ContentManager.Load<Texture2D>(shaderProperties.GreenTexture);
			BlackTexture = Engine.ContentManager.Load<Texture2D>(shaderProperties.BlackTexture);
			BlendTexture = Engine.ContentManager.Load<Texture2D>(shaderProperties.BlendTexture);
			DetailTexture = Engine.ContentManager.Load<Texture2D>(shaderProperties.DetailTexture);
			
			SunlightDirection = shaderProperties.SunlightDirection;
			SunlightColor = shaderProperties.SunlightColor;
			AmbientLightColor = shaderProperties.AmbientLightColor;
			HighQualityDetailMapping = shaderProperties.HighQualityDetailMapping;
			DetailScale = shaderProperties.DetailScale;
			DiffuseScale = shaderProperties.DiffuseScale;
			DetailMapStrength = shaderProperties.DetailMapStrength;
			GlobalScale = shaderProperties.GlobalScale;
		}
		
		/// <summary>
		/// The index buffers, the vertex buffers and renderedIndices are all indexed per patch and
		/// must hold at least as many entries as vertexMap.Verticies.
		/// </summary>
		public void Render (ref DynamicIndexBuffer[] dynamicIndexBuffers, VertexMap vertexMap, ref int[] renderedIndices)
		{
			foreach(EffectPass pass in Effect.CurrentTechnique.Passes)
			{
				pass.Begin();
					
				for (int i = 0; i < vertexMap.Verticies.Length; ++i)
				{	
					// Set the index buffer for each patch to use
					Engine.GraphicsDevice.Indices = dynamicIndexBuffers[i];
					
					// Set the vertex buffer for each patch to use
					Engine.GraphicsDevice.Vertices[0].SetSource(vertexMap.VertexBuffers[i], 0, VertexPosition.SizeInBytes);
								
					// Patches with no indices this frame are skipped. The count divided by 3 gives
					// triangles, for example 96 indices draw 32 triangles.
					if (renderedIndices[i] > 0)
						Engine.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vertexMap.Verticies[i].Length, 0, renderedIndices[i] / 3);

				}
					
				pass.End();	
			}	
		}
	}
}
