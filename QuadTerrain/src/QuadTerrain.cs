using Firefly.Components.Terrain;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace QuadTerrain
{
    /// <summary>
    /// The shared terrain under the name this viewer gives it, drawn for its own camera.
    /// </summary>
    public class QuadTerrain : FireFly.Components.TerrainComponent.QuadTerrain
    {
        public QuadTerrain(Game game, Camera camera, TerrainShader shader, Texture2D heightMap, int patchSize, int vertexBufferSize, float xzScale, float yScale)
            : base(game, camera, shader, heightMap, patchSize, vertexBufferSize, xzScale, yScale)
        {
        }
    }
}
