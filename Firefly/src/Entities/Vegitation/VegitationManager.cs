/*
 * Places tree billboards on a terrain and draws them. GenerateTreePositions reads a tree map's red
 * channel as a density value and, for each terrain cell of suitable height and slope, adds 3 to 5
 * randomly jittered tree positions. CreateBillboardVerticesFromList turns each position into six
 * vertices and uploads them to a vertex buffer with a matching declaration. DrawBillboards renders
 * that buffer with the effect's cylindrical billboard technique in two passes, first opaque pixels
 * and then translucent ones. It needs that buffer to exist and the Camera property to be set,
 * because it takes the projection and camera position from it.
 */
using System;
using System.Collections.Generic;
using Firefly.Components.Cameras;
using Firefly.Entities.Terrain;
using Firefly.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Firefly.Entities.Vegitation
{
    public class VegitationManager : IHasCamera
    {
        #region Private Fields

        /// <summary>
        /// Holds six vertices per tree. DrawBillboards works out how many triangles to draw from
        /// this buffer's byte size.
        /// </summary>
        private VertexBuffer treeVertexBuffer;
        private VertexDeclaration treeVertexDeclaration;
        /// <summary>
        /// Must provide the "CylBillboard" technique and every parameter that DrawBillboards sets
        /// by name; a missing name makes the Parameters lookup return null before SetValue.
        /// </summary>
        private Effect bbEffect;
        private Texture2D treeTexture;

        #endregion

        #region Private Method

        /// <summary>
        /// Terrain cells are read as HeightStore[x, y] and as terrainVertices[x + y *
        /// terrainWidth], so the vertex array must hold at least terrainWidth * terrainLength
        /// entries. The tree map can have any size, because it is sampled in proportion to the
        /// terrain.
        /// </summary>
        private List<Vector3> GenerateTreePositions(HeightMap heightMap, Texture2D treeMap, VertexMultitextured[] terrainVertices, int terrainWidth,
                                                    int terrainLength)
        {
            // Read the tree map data
            Color[] treeMapData = new Color[treeMap.Width*treeMap.Height];
            treeMap.GetData(treeMapData);

            // Holds whole numbers from 0 to 255, even though the name says float.
            int[,] treeMapFloatData = new int[treeMap.Width, treeMap.Height];

            for (int x = 0; x < treeMap.Width; ++x)
            {
                for (int y = 0; y < treeMap.Height; ++y)
                {
                    // GetData returns the pixels row by row, so (x, y) sits at x + y*Width. Only
                    // the red channel is kept, in the range 0 to 255.
                    treeMapFloatData[x, y] = treeMapData[x + y*treeMap.Width].R;
                }
            }

            // Calculate the position of the trees on the terrain
            List<Vector3> treeList = new List<Vector3>();
            // Unseeded, so the offsets within each cell, and so the layout, differ between runs.
            Random r = new Random();

            for (int x = 0; x < terrainWidth; ++x)
            {
                for (int y = 0; y < terrainLength; ++y)
                {
                    // Only trees on green grass
                    float height = heightMap.HeightStore[x, y];
                    // Only heights strictly between 8 and 14 pass; a cell at exactly 8 or 14 is
                    // skipped.
                    if (height <= 8 || height >= 14) continue;

                    // Only grow trees on flat areas, compare the normal of this position with the up vector
                    float upNess = Vector3.Dot(terrainVertices[x + y * terrainWidth].Normal, new Vector3(0, 1, 0));
                    // Cos 15° is about 0.966. For a unit-length normal, the dot product with up is
                    // the cosine of the tilt, so cells tilted 15° or more are rejected.
                    float minFlatness = (float)Math.Cos(MathHelper.ToRadians(15));

                    if (upNess <= minFlatness) continue;

                    // Use tree map values as distribution function
                    float pX = (float)x / (float)terrainWidth;
                    float pY = (float)y / (float)terrainLength;

                    // Scales the terrain cell into tree-map pixels. For example, with terrainWidth
                    // 256 and a 64-pixel-wide map, x = 100 gives pX = 0.390625 and column 25. pX
                    // stays below 1, so the index stays inside the map.
                    float treeDensity = treeMapFloatData[(int)(pX * treeMap.Width), (int)(pY * treeMap.Height)];

                    float treeCount;

                    // Red above 200 gives 5 trees, 151–200 gives 4, 101–150 gives 3, and 100 or
                    // less gives none.
                    if (treeDensity > 200)
                        treeCount = 5;
                    else if (treeDensity > 150)
                        treeCount = 4;
                    else if (treeDensity > 100)
                        treeCount = 3;
                    else
                        treeCount = 0;

                    for (int i = 0; i < treeCount; i++)
                    {
                        // Each offset falls between 0 and 0.999, so every tree stays within one
                        // unit of its cell corner.
                        float offsetX = r.Next(0, 1000) / 1000f;
                        float offsetY = r.Next(0, 1000) / 1000f;
                        // Terrain rows run along negative Z, so y is negated. The offsets move the
                        // tree toward smaller x and more negative z. The height is that of cell
                        // (x, y), not interpolated at the offset point.
                        Vector3 pos = new Vector3(x - offsetX, 0, -y - offsetY);
                        pos.Y = heightMap.HeightStore[x, y];
                        treeList.Add(pos);
                    }
                }
            }

            return treeList;
        }

        private void CreateBillboardVerticesFromList(List<Vector3> treeList)
        {
            // All six vertices share the tree's base position and differ only in texture
            // coordinates. The two triangles therefore get their quad shape from the billboard
            // effect.
            VertexPositionTexture[] verticesBb = new VertexPositionTexture[treeList.Count * 6];

            int i = 0;
            foreach (Vector3 currentV in treeList)
            {
                verticesBb[i++] = new VertexPositionTexture(currentV, new Vector2(0, 0));
                verticesBb[i++] = new VertexPositionTexture(currentV, new Vector2(1, 0));
                verticesBb[i++] = new VertexPositionTexture(currentV, new Vector2(1, 1));

                verticesBb[i++] = new VertexPositionTexture(currentV, new Vector2(0, 0));
                verticesBb[i++] = new VertexPositionTexture(currentV, new Vector2(1, 1));
                verticesBb[i++] = new VertexPositionTexture(currentV, new Vector2(0, 1));
            }

            // The byte size is the vertex count times the vertex stride. WriteOnly means the data
            // can only be written, not read back.
            treeVertexBuffer = new VertexBuffer(Engine.Instance.GraphicsDevice, verticesBb.Length * VertexPositionTexture.SizeInBytes, BufferUsage.WriteOnly);
            treeVertexBuffer.SetData(verticesBb);

            treeVertexDeclaration = new VertexDeclaration(Engine.Instance.GraphicsDevice, VertexPositionTexture.VertexElements);
        }

        private void DrawBillboards(Matrix currentViewMatrix)
        {
            bbEffect.CurrentTechnique = bbEffect.Techniques["CylBillboard"];

            bbEffect.Parameters["xWorld"].SetValue(Matrix.Identity);
            bbEffect.Parameters["xView"].SetValue(currentViewMatrix);
            bbEffect.Parameters["xProjection"].SetValue(Camera.Projection);
            bbEffect.Parameters["xCamPos"].SetValue(Camera.Position);
            // Passing the up axis as the allowed rotation direction keeps trees upright while they
            // turn toward the camera.
            bbEffect.Parameters["xAllowedRotDir"].SetValue(new Vector3(0, 1, 0));
            bbEffect.Parameters["xBillboardTexture"].SetValue(treeTexture);

            Engine.Instance.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            Engine.Instance.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            Engine.Instance.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;

            bbEffect.Begin();
            Engine.Instance.GraphicsDevice.Vertices[0].SetSource(treeVertexBuffer, 0, VertexPositionTexture.SizeInBytes);
            Engine.Instance.GraphicsDevice.VertexDeclaration = treeVertexDeclaration;

            // Despite its name, billboards counts triangles, two per tree. For example, 10 trees
            // give 60 vertices and 20 triangles.
            int numVertices = treeVertexBuffer.SizeInBytes/VertexPositionTexture.SizeInBytes;
            int billboards = numVertices/3;

            // First we draw opaque pixels of trees with z-buffer enabled, we don't want half transparent pixels here
            Engine.Instance.GraphicsDevice.RenderState.AlphaTestEnable = true;
            Engine.Instance.GraphicsDevice.RenderState.AlphaFunction = CompareFunction.GreaterEqual;
            // Both passes split on the same reference value of 200. The first pass draws alpha 200
            // and above while writing depth. The second draws alpha below 200 with depth writes
            // off, so translucent edges blend without hiding trees behind them. Each pixel passes
            // exactly one of the two tests.
            Engine.Instance.GraphicsDevice.RenderState.ReferenceAlpha = 200;

            bbEffect.CurrentTechnique.Passes[0].Begin();
            Engine.Instance.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, billboards);
            bbEffect.CurrentTechnique.Passes[0].End();

            // Then we draw half transparent pixels with z-buffer disabled
            Engine.Instance.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;

            Engine.Instance.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            Engine.Instance.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            Engine.Instance.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;

            Engine.Instance.GraphicsDevice.RenderState.AlphaTestEnable = true;
            Engine.Instance.GraphicsDevice.RenderState.AlphaFunction = CompareFunction.Less;
            Engine.Instance.GraphicsDevice.RenderState.ReferenceAlpha = 200;

            bbEffect.CurrentTechnique.Passes[0].Begin();
            Engine.Instance.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, billboards);
            bbEffect.CurrentTechnique.Passes[0].End();

            // Disable blend mode
            Engine.Instance.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            // Restores depth writes and turns alpha testing off, so later draws are not clipped by
            // the alpha test or left without depth.
            Engine.Instance.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            Engine.Instance.GraphicsDevice.RenderState.AlphaTestEnable = false;

            bbEffect.End();

            Engine.Instance.GraphicsDevice.RenderState.AlphaBlendEnable = false;
        }

        #endregion

        #region Interface Implementations

        public ICamera Camera { get; set; }
        #endregion
    }
}
