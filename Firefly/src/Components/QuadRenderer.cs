using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Firefly.Components
{
    /// <summary>
    /// Draws one textured quad spanning -1 to 1 on X and Y, built from four vertices and six
    /// indices; LoadContent must run before Draw, because Draw writes into the arrays it creates.
    /// </summary>
    public sealed class QuadRenderer : ComponentBase
    {
        private VertexDeclaration _vertexDeclaration;

        private VertexPositionTexture[] _vertexBuffer;

        private short[] _indexBuffer;

        public QuadRenderer()
        {
            Visible = true;
        }

        public void LoadContent()
        {
            _vertexDeclaration = new VertexDeclaration(Engine.Instance.GraphicsDevice, VertexPositionTexture.VertexElements);

            // Only the texture coordinates are fixed here; every position starts at the origin and
            // Draw overwrites X and Y each frame.
            _vertexBuffer = new[]
            {
                new VertexPositionTexture(new Vector3(0f, 0f, 0f), new Vector2(1f, 1f)),
                new VertexPositionTexture(new Vector3(0f, 0f, 0f), new Vector2(0f, 1f)),
                new VertexPositionTexture(new Vector3(0f, 0f, 0f), new Vector2(0f, 0f)),
                new VertexPositionTexture(new Vector3(0f, 0f, 0f), new Vector2(1f, 0f))
            };

            // Two triangles share the 0-2 diagonal: (0,1,2) and (2,3,0) cover the quad.
            _indexBuffer = new short[]
            {
                0, 1, 2,
                2, 3, 0
            };
        }

        public void UnloadContent()
        {
            // The Disposed check makes a second Dispose skip the release, since Dispose(bool) sets
            // the flag only after calling this.
            if (!Disposed)
            {
                if (_vertexDeclaration != null)
                {
                    _vertexDeclaration.Dispose();
                }

                _vertexDeclaration = null;
            }
        }

        public bool Visible { get; set; }

        public int DrawOrder { get; set; }

        public void Draw(GameTime gameTime)
        {
            if (Visible)
            {
                // With quadScale at (-1,-1), the vertices become v0 (1,-1), v1 (-1,-1), v2 (-1,1)
                // and v3 (1,1). The texture's V runs opposite to Y, so v = 0 lands on y = 1.
                var quadScale = -Vector2.One;

                Engine.Instance.GraphicsDevice.VertexDeclaration = _vertexDeclaration;

                _vertexBuffer[0].Position.X = Vector2.One.X;
                _vertexBuffer[0].Position.Y = quadScale.Y;
                _vertexBuffer[1].Position.X = quadScale.X;
                _vertexBuffer[1].Position.Y = quadScale.Y;
                _vertexBuffer[2].Position.X = quadScale.X;
                _vertexBuffer[2].Position.Y = Vector2.One.Y;
                _vertexBuffer[3].Position.X = Vector2.One.X;
                _vertexBuffer[3].Position.Y = Vector2.One.Y;

                // Draws 4 vertices and 2 triangles from the index array, starting at offset 0 in
                // both.
                Engine.Instance.GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, _vertexBuffer, 0, 4, _indexBuffer, 0, 2);
            }
        }

        public override void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // The finalizer passes false, so it skips UnloadContent and only sets Disposed.
            if (disposing)
            {
                UnloadContent();
            }

            Disposed = true;
        }

        ~QuadRenderer()
        {
            Dispose(false);
        }
    }
}
