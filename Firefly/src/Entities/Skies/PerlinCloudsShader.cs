/*
 * Holds the cloud effect, loaded through the engine's content manager, and turns each property
 * into a read or write of an effect parameter: SunlightColor maps to SunColor and each other
 * property to the parameter of its own name. Render then draws indexed triangle lists straight
 * from caller-owned arrays once per pass of the Render technique. Values set before Render are the
 * ones that pass sees.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Firefly.Shaders;

namespace Firefly.Entities.Skies
{
    /// <summary>
    /// Wraps the cloud effect, which moves a tiled Perlin noise layer over time and lights it with
    /// the sun's colour.
    /// </summary>
    public class PerlinCloudsShader : ShaderProxyBase
    {
        public float Time
        {
            get { return Effect.Parameters["Time"].GetValueSingle(); }
            set { Effect.Parameters["Time"].SetValue(value); }
        }

        public Vector4 SunlightColor
        {
            get { return Effect.Parameters["SunColor"].GetValueVector4(); }
            set { Effect.Parameters["SunColor"].SetValue(value); }
        }

        public float CloudCover
        {
            get { return Effect.Parameters["CloudCover"].GetValueSingle(); }
            set { Effect.Parameters["CloudCover"].SetValue(value); }
        }

        public float CloudSharpness
        {
            get { return Effect.Parameters["CloudSharpness"].GetValueSingle(); }
            set { Effect.Parameters["CloudSharpness"].SetValue(value); }
        }

        public float InverseCloudVelocity
        {
            get { return Effect.Parameters["InverseCloudVelocity"].GetValueSingle(); }
            set { Effect.Parameters["InverseCloudVelocity"].SetValue(value); }
        }

        public float NumberOfTiles
        {
            get { return Effect.Parameters["NumberOfTiles"].GetValueSingle(); }
            set { Effect.Parameters["NumberOfTiles"].SetValue(value); }
        }

        public PerlinCloudsShader()
        {
            EffectName = "Effects/Skies/PerlinClouds";
            Effect = Engine.Instance.ContentManager.Load<Effect>(EffectName);
            // Render loops over this technique's passes, so the technique is picked once here
            // rather than on every draw.
            Effect.CurrentTechnique = Effect.Techniques["Render"];
        }

        /// <summary>
        /// A triangle list reads three indices per primitive from indexData, starting at
        /// indexOffset: for example, primitiveCount 2 reads six shorts. vertexOffset and
        /// numberOfVertices give the span of vertexData that those indices may reach.
        /// </summary>
        public void Render(VertexPositionTexture[] vertexData, int vertexOffset, int numberOfVertices, short[] indexData, int indexOffset, int primitiveCount)
        {
            foreach (EffectPass pass in Effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                Engine.Instance.GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertexData, vertexOffset, numberOfVertices,
                                                                         indexData, indexOffset, primitiveCount);
                pass.End();
            }
        }
    }
}
