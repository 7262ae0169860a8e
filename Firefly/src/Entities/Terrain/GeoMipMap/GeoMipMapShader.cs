/*
 * Loads the GeoMipMap terrain effect with its Render technique and exposes its parameters as
 * properties that read and write the effect directly, so the object caches no values of its own.
 * Render walks every pass of that technique and, within each pass, binds and draws each patch's
 * vertex and index buffers. Dispose releases every texture currently set on the effect and clears
 * each slot before handing off to the base class.
 */
using System;
using Firefly.Shaders;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Firefly.Framework;


namespace Firefly.Entities.Terrain.GeoMipMap
{
    public class GeoMipMapShader : ShaderProxyBase
    {
        public GeoMipMapShader()
        {
            // EffectName is assigned before loading so the same asset name is used for both; the
            // content manager is reached through the engine singleton, which must exist before
            // construction.
            EffectName = "Effects/Terrain/GeoMipMap";
            Effect = Engine.Instance.ContentManager.Load<Effect>(EffectName);
            // Every draw in Render uses this technique's passes.
            Effect.CurrentTechnique = Effect.Techniques["Render"];
        }
        public Vector3 SunlightDirection
        {
            get { return Effect.Parameters["SunlightDirection"].GetValueVector3(); }
            set
            {
                // Y and Z are exchanged on the way in only: setting (1, 2, 3) stores (1, 3, 2),
                // and the getter then returns the stored (1, 3, 2), not the value that was set.
                Vector3 direction = value;
                // Swap Y and Z values.
                float f = direction.Z;
                direction.Z = direction.Y;
                direction.Y = f;

                Effect.Parameters["SunlightDirection"].SetValue(direction);
            }
        }
        public Vector3 SunlightColor
        {
            get { return Effect.Parameters["SunlightColor"].GetValueVector3(); }
            set { Effect.Parameters["SunlightColor"].SetValue(value); }
        }
        public Vector3 AmbientLightColor
        {
            get { return Effect.Parameters["AmbientLightColor"].GetValueVector3(); }
            set { Effect.Parameters["AmbientLightColor"].SetValue(value); }
        }
        public bool HighQualityDetailMapping
        {
            get { return Effect.Parameters["HighQualityDetailMapping"].GetValueBoolean(); }
            set { Effect.Parameters["HighQualityDetailMapping"].SetValue(value); }
        }
        public float DetailScale
        {
            get { return Effect.Parameters["DetailScale"].GetValueSingle(); }
            set { Effect.Parameters["DetailScale"].SetValue(value); }
        }
        public float DiffuseScale
        {
            get { return Effect.Parameters["DiffuseScale"].GetValueSingle(); }
            set { Effect.Parameters["DiffuseScale"].SetValue(value); }
        }
        public Texture2D BlendTexture
        {
            get { return Effect.Parameters["BlendTexture"].GetValueTexture2D(); }
            set
            {
                Effect.Parameters["BlendTexture"].SetValue(value);
            }
        }
        public Texture2D NormalTexture
        {
            get { return Effect.Parameters["NormalTexture"].GetValueTexture2D(); }
            set
            {
                Effect.Parameters["NormalTexture"].SetValue(value);
            }
        }
        public Texture2D BlackTexture
        {
            // The black layer lives in the effect parameter BaseTexture, and the red, green and
            // blue layers below in RTexture, GTexture and BTexture.
            get { return Effect.Parameters["BaseTexture"].GetValueTexture2D(); }
            set
            {
                Effect.Parameters["BaseTexture"].SetValue(value);
            }
        }
        public Texture2D RedTexture
        {
            get { return Effect.Parameters["RTexture"].GetValueTexture2D(); }
            set
            {
                Effect.Parameters["RTexture"].SetValue(value);
            }
        }
        public Texture2D GreenTexture
        {
            get { return Effect.Parameters["GTexture"].GetValueTexture2D(); }
            set
            {
                Effect.Parameters["GTexture"].SetValue(value);
            }
        }
        public Texture2D BlueTexture
        {
            get { return Effect.Parameters["BTexture"].GetValueTexture2D(); }
            set
            {
                Effect.Parameters["BTexture"].SetValue(value);
            }
        }
        public Texture2D DetailTexture
        {
            get { return Effect.Parameters["DetailTexture"].GetValueTexture2D(); }
            set
            {
                Effect.Parameters["DetailTexture"].SetValue(value);
            }
        }
        public float DetailMapStrength
        {
            get { return Effect.Parameters["DetailMapStrength"].GetValueSingle(); }
            set { Effect.Parameters["DetailMapStrength"].SetValue(value); }
        }
        public float GlobalScale
        {
            get { return Effect.Parameters["GlobalScale"].GetValueSingle(); }
            set { Effect.Parameters["GlobalScale"].SetValue(value); }
        }

        public Vector4 FogColor
        {
            get { return Effect.Parameters["FogColor"].GetValueVector4(); }
            set
            {
                Effect.Parameters["FogColor"].SetValue(value);
            }
        }
        public float FogDensity
        {
            get { return Effect.Parameters["FogDensity"].GetValueSingle(); }
            set { Effect.Parameters["FogDensity"].SetValue(value); }
        }
        /// <summary>
        /// InverseView has no same-named member in GeoMipMapProperties, so it is set on the shader
        /// directly.
        /// </summary>
        public Matrix InverseView
        {
            get { return Effect.Parameters["InverseView"].GetValueMatrix(); }
            set { Effect.Parameters["InverseView"].SetValue(value); }
        }

        /// <summary>
        /// The arrays are indexed in step: for each i below vertexMap.Verticies.Length,
        /// dynamicIndexBuffers[i], vertexMap.VertexBuffers[i] and renderedIndices[i] describe the
        /// same patch, so each must have at least that many entries. Neither ref parameter is
        /// reassigned here.
        /// </summary>
        public void Render(ref DynamicIndexBuffer[] dynamicIndexBuffers, VertexMap vertexMap, ref int[] renderedIndices)
        {
            foreach (EffectPass pass in Effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                for (int i = 0; i < vertexMap.Verticies.Length; i++)
                {
                    // Dynamic Index Buffer
                    Engine.Instance.GraphicsDevice.Indices = dynamicIndexBuffers[i];

                    // Stream 0 is bound with a VertexPosition stride, so the vertex buffers must
                    // hold VertexPosition elements.
                    Engine.Instance.GraphicsDevice.Vertices[0].SetSource(vertexMap.VertexBuffers[i], 0, VertexPosition.SizeInBytes);
                    // renderedIndices[i] is an index count for a triangle list, so dividing by 3
                    // gives triangles: 96 indices draw 32. A patch with zero indices is skipped,
                    // though its buffers were still bound above; each draw covers the patch's
                    // whole vertex range starting at vertex and index 0.
                    if (renderedIndices[i] > 0)
                        Engine.Instance.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vertexMap.Verticies[i].Length, 0, renderedIndices[i] / 3);
                }
                pass.End();
            }
        }

        /// <summary>
        /// Each texture is read back from its effect parameter, disposed, and the parameter set to
        /// null, so a second call finds nothing to release. Only managed disposal touches textures;
        /// the base class is called in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (BlendTexture != null)
                {
                    BlendTexture.Dispose();
                    BlendTexture = null;
                }
                if (NormalTexture != null)
                {
                    NormalTexture.Dispose();
                    NormalTexture = null;
                }
                if (BlackTexture != null)
                {
                    BlackTexture.Dispose();
                    BlackTexture = null;
                }
                if (RedTexture != null)
                {
                    RedTexture.Dispose();
                    RedTexture = null;
                }
                if (GreenTexture != null)
                {
                    GreenTexture.Dispose();
                    GreenTexture = null;
                }
                if (BlueTexture != null)
                {
                    BlueTexture.Dispose();
                    BlueTexture = null;
                }
                if (DetailTexture != null)
                {
                    DetailTexture.Dispose();
                    DetailTexture = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
