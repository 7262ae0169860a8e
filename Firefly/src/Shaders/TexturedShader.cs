/*
 * Wraps the "Effects/Textured" effect, which the constructor loads through the engine's content
 * manager and sets to its "Render" technique. Texture and Alpha read and write the effect's
 * parameters directly, so they keep no copy of their own. Render draws indexed triangle lists from
 * arrays, once for each pass of the current technique.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Firefly.Shaders
{
    public class TexturedShader : ShaderProxyBase, IShaderProxy
    {
        #region Public Properties

        public Texture2D Texture
        {
            // The effect must define a "Texture" parameter; the getter returns whatever was last
            // bound to it.
            get { return Effect.Parameters["Texture"].GetValueTexture2D(); }
            set { Effect.Parameters["Texture"].SetValue(value); }
        }

        public float Alpha
        {
            get { return Effect.Parameters["Alpha"].GetValueSingle(); }
            set { Effect.Parameters["Alpha"].SetValue(value); }
        }

        #endregion

        #region Constructors

        public TexturedShader()
        {
            EffectName = "Effects/Textured";
            Effect = Engine.Instance.ContentManager.Load<Effect>(EffectName);
            Effect.CurrentTechnique = Effect.Techniques["Render"];
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// primitiveCount counts triangles. For example, 6 indices starting at indexOffset describe
        /// 2 triangles.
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

        #endregion 
        #region Private Methods

        /// <summary>
        /// Disposes whatever texture is bound to the effect, including one another object still
        /// uses, and then clears the parameter to null.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && Texture != null)
            {
                Texture.Dispose();
                Texture = null;
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
