/*
 * Wraps the water effect so that each shader parameter is a typed property that reads from and
 * writes to the effect directly, keeping no copy in fields. The constructor loads the effect from
 * content and selects its "Render" technique. Render binds the given buffers, pushes the combined
 * world-view-projection matrix, and draws the mesh once per pass. Parameter values should be set
 * before Render so that every pass uses them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Firefly.Shaders;

namespace Firefly.Entities.Water
{
	/// <summary>
	/// A class used as a proxy for the shader effect
	/// </summary>
	public class BasicWaterShader : ShaderProxyBase
	{

		public Texture2D WaveMap0
		{
			get { return Effect.Parameters["WaveMap0"].GetValueTexture2D(); }
			set { Effect.Parameters["WaveMap0"].SetValue(value); }
		}
		public Texture2D WaveMap1
		{
			get { return Effect.Parameters["WaveMap1"].GetValueTexture2D(); }
			set { Effect.Parameters["WaveMap1"].SetValue(value); }
		}

		public float WaveMapScale
		{
			get { return Effect.Parameters["WaveMapScale"].GetValueSingle(); }
			set { Effect.Parameters["WaveMapScale"].SetValue(value); }
		}

		public Vector4 WaterColor
		{
			get { return Effect.Parameters["WaterColor"].GetValueVector4(); }
			set { Effect.Parameters["WaterColor"].SetValue(value); }
		}

		public Vector4 SunlightColor
		{
			get { return Effect.Parameters["SunlightColor"].GetValueVector4(); }
			set { Effect.Parameters["SunlightColor"].SetValue(value); }
		}

		public Vector3 SunlightDirection
		{
			get { return Effect.Parameters["SunlightDirection"].GetValueVector3(); }
			set { Effect.Parameters["SunlightDirection"].SetValue(value); }
		}

		public float SunlightFactor
		{
			get { return Effect.Parameters["SunlightFactor"].GetValueSingle(); }
			set { Effect.Parameters["SunlightFactor"].SetValue(value); }
		}

		public float SunlightPower
		{
			get { return Effect.Parameters["SunlightPower"].GetValueSingle(); }
			set { Effect.Parameters["SunlightPower"].SetValue(value); }
		}

		public Texture2D RefractionMap
		{
			get { return Effect.Parameters["RefractionMap"].GetValueTexture2D(); }
			set { Effect.Parameters["RefractionMap"].SetValue(value); }
		}

		public Texture2D ReflectionMap
		{
			get { return Effect.Parameters["ReflectionMap"].GetValueTexture2D(); }
			set { Effect.Parameters["ReflectionMap"].SetValue(value); }
		}

		public Vector2 WaveMapOffset0
		{
			get { return Effect.Parameters["WaveMapOffset0"].GetValueVector2(); }
			set { Effect.Parameters["WaveMapOffset0"].SetValue(value); }
		}

		public Vector2 WaveMapOffset1
		{
			get { return Effect.Parameters["WaveMapOffset1"].GetValueVector2(); }
			set { Effect.Parameters["WaveMapOffset1"].SetValue(value); }
		}

		public Vector3 CameraPosition
		{
			get { return Effect.Parameters["CameraPosition"].GetValueVector3(); }
			set { Effect.Parameters["CameraPosition"].SetValue(value); }
		}

		public float BlendFactor
		{
			get { return Effect.Parameters["BlendFactor"].GetValueSingle(); }
			set { Effect.Parameters["BlendFactor"].SetValue(value); }
		}

        public BasicWaterShader()
        {
			EffectName = "Effects/Water/BasicWater";
			Effect = Engine.Instance.ContentManager.Load<Effect>(EffectName);
			// The technique name must match one in the effect file.
			Effect.CurrentTechnique = Effect.Techniques["Render"];
        }

		public void Render(VertexDeclaration vertexDeclaration, VertexBuffer vertexBuffer, IndexBuffer indexBuffer, int numberOfVerticies, int numberOfTriangles)
		{
			// Culling is off while the water draws, so triangles facing either way are rendered.
			// Afterwards it is set to counter-clockwise culling, not to whatever it was before.
			Engine.Instance.GraphicsDevice.RenderState.CullMode = CullMode.None;
			// The stride is VertexPositionTexture.SizeInBytes, so the vertex buffer and the
			// declaration must use that vertex layout.
			Engine.Instance.GraphicsDevice.Vertices[0].SetSource(vertexBuffer, 0, VertexPositionTexture.SizeInBytes);
			Engine.Instance.GraphicsDevice.Indices = indexBuffer;
			Engine.Instance.GraphicsDevice.VertexDeclaration = vertexDeclaration;
			// Matrix products are associative, so grouping View * Projection gives the same world,
			// then view, then projection transform.
			Effect.Parameters["WorldViewProjection"].SetValue(World * (View * Projection));
			foreach (EffectPass pass in Effect.CurrentTechnique.Passes)
			{
				pass.Begin();
				// Vertices are counted from index 0, and a triangle list reads three indices per
				// triangle.
				Engine.Instance.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, numberOfVerticies, 0, numberOfTriangles);
				pass.End();
			}
			Engine.Instance.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
		}

		/// <summary>
		/// View and Projection are plain stored values, unlike the parameter properties, and reach
		/// the effect only through the combined matrix set in Render.
		/// </summary>
		public override Matrix View { get; set; }
		public override Matrix Projection { get; set; }
	}
}
