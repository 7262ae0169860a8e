/*
 * Draws the parent terrain as a wireframe by re-rendering its blocks with a flat-colored
 * BasicEffect. LoadContent must run before Draw, because it takes the scene's active camera, sets
 * a gold wire color and a small negative depth bias, and creates the effect that Draw uses. Draw
 * switches the device to wireframe fill with that bias, draws each block's vertex buffer with its
 * dynamic index buffer, and then restores the previous fill mode and depth bias. Dispose releases
 * the effect.
 */
using System;
using Firefly.Components.Cameras;
using Firefly.Entities.Terrain;
using Firefly.Entities.Terrain.GeoMipMap;
using Firefly.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Firefly.Components
{
    public class WireframeComponent : ComponentBase, IComponent, Firefly.Framework.IDisposable, System.IDisposable,
                                      Firefly.Framework.IDrawable, Firefly.Framework.IUpdateable, IHasContent, IHasCamera
    {
        private BasicEffect _wireframeEffect;

        public float DepthBias { get; set; }

        public Color WireColor { get; set; }

        public WireframeComponent()
        {
        }

        #region IDrawable Members

        public bool Visible { get; set; }

        public int DrawOrder { get; set; }

        public void Draw(GameTime gameTime)
        {
            // Nothing is drawn while hidden or when the parent is not a terrain.
            if (Visible && Parent is ITerrain)
            {
                ITerrain terrain = Parent as ITerrain;
                // The current fill mode and depth bias are saved so they can be restored after
                // drawing, leaving later draws unaffected.
                FillMode oldFillMode = Engine.Instance.GraphicsDevice.RenderState.FillMode;
                float oldDepthBias = Engine.Instance.GraphicsDevice.RenderState.DepthBias;
                {
                    Engine.Instance.GraphicsDevice.RenderState.FillMode = FillMode.WireFrame;
                    Engine.Instance.GraphicsDevice.RenderState.DepthBias = DepthBias;
                    // An identity world matrix means the vertex positions are used as stored, with
                    // no extra transform.
                    _wireframeEffect.World = Matrix.Identity;
                    _wireframeEffect.View = Camera.View;
                    _wireframeEffect.Projection = Camera.Projection;
                    _wireframeEffect.DiffuseColor = WireColor.ToVector3();
                    _wireframeEffect.Begin();
                    _wireframeEffect.CurrentTechnique.Passes[0].Begin();
                    {
                        // Vertex arrays, vertex buffers, index buffers and rendered-index counts
                        // are indexed in parallel, one entry per block.
                        for (int i = 0; i < terrain.VertexMap.Verticies.Length; i++)
                        {
                            Engine.Instance.GraphicsDevice.Indices = (terrain as IGeoMipMap).DynamicIndexBuffers[i];
                            // The stride of VertexPosition.SizeInBytes treats each buffer as
                            // position-only vertices.
                            Engine.Instance.GraphicsDevice.Vertices[0].SetSource(terrain.VertexMap.VertexBuffers[i], 0,
                                                                                 VertexPosition.SizeInBytes);

                            // Blocks with no rendered indices are skipped. The triangle count is
                            // the index count divided by three, so 96 indices draw 32 triangles.
                            if ((terrain as IGeoMipMap).RenderedIndices[i] > 0)
                            {
                                Engine.Instance.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0,
                                                                                     terrain.VertexMap.Verticies[i].Length,
                                                                                     0,
                                                                                     (terrain as IGeoMipMap).
                                                                                         RenderedIndices[i]/3);
                            }
                        }
                    }
                    _wireframeEffect.CurrentTechnique.Passes[0].End();
                    _wireframeEffect.End();
                    Engine.Instance.GraphicsDevice.RenderState.FillMode = oldFillMode;
                    Engine.Instance.GraphicsDevice.RenderState.DepthBias = oldDepthBias;
                }
            }
        }

        #endregion

        #region IComponent Members

        public void LoadContent()
        {
            Camera = Engine.Instance.SceneManager.ActiveCamera;
            WireColor = Color.Gold;
            _wireframeEffect = new BasicEffect(Engine.Instance.GraphicsDevice, null);
            // A negative bias moves the wire lines slightly toward the viewer in depth, so they
            // can win the depth test against surfaces at the same depth.
            DepthBias = -0.000005f;
        }

        public virtual void UnloadContent()
        {
        }

        #endregion

        #region IHasCamera Members

        public ICamera Camera { get; set; }

        #endregion

        #region IDisposable Members

        public override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The effect is disposed only on the explicit path. Disposed is set on both paths.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // The effect made in LoadContent is released on the explicit path.
            if (disposing && _wireframeEffect != null)
                _wireframeEffect.Dispose();
            Disposed = true;
        }

        ~WireframeComponent()
        {
            // Passing false skips disposing the effect.
            Dispose(false);
        }

        #endregion
    }
}
