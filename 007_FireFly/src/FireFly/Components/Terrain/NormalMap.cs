/*
 * Builds per-sample surface normals for a height grid, keeping them both as vectors in NormalStore
 * and packed into a mipmapped color texture. The constructor sizes both stores to the height map,
 * then GenerateVertexNormals fills them and hands the packed colors to GenerateNormalTexture for
 * upload and mip generation, so the texture is complete when construction returns. Dispose
 * releases the texture on the explicit path only.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Firefly.Components.Terrain
{

    /// <summary>
    /// Stores the normals of a heightmapped quad terrain.
    /// </summary>
    public class NormalMap : IDisposable
    {
        public Vector3[,] NormalStore;
        public Texture2D NormalTexture;

        public NormalMap(GraphicsDevice device, HeightMap heightMap, int verticalScale, int horizontalScale)
        {
            NormalStore = new Vector3[heightMap.Width, heightMap.Height];
            // A level count of 0 with AutoGenerateMipMap asks for a full mip chain, which
            // GenerateNormalTexture fills after uploading the top level.
            NormalTexture = new Texture2D(device, heightMap.Width, heightMap.Height, 0, TextureUsage.AutoGenerateMipMap, SurfaceFormat.Color);
            GenerateVertexNormals(heightMap.Width, heightMap.Height, ref heightMap.HeightStore, verticalScale, horizontalScale);
        }

        private void GenerateVertexNormals(int width, int height, ref float[,] heightStore, int verticalScale, int horizontalScale)
        {
            Vector3 vectorY;
            Vector3 vectorX;
            Vector3 normal;
            Vector3 normalColor;
            Color[] normalData = new Color[width * height];

            for (int z = 0; z < height; z++)
            {
                for (int x = 0; x < width; x++)
                {
                    vectorX = new Vector3(0, 0, 0);
                    vectorY = new Vector3(0, 0, 0);
                    normal = new Vector3();

                    // Interior samples use central differences of the neighbours on each axis;
                    // edge samples, lacking a neighbour, take the flat branch. The sum holds the
                    // height slopes in X and Y and 2 * horizontalScale in Z, so Z is the dominant
                    // axis on gentle terrain.
                    if (x > 0 && z > 0 && x < width - 1 && z < height - 1)
                    {
                        vectorX = new Vector3(((heightStore[x - 1, z] - heightStore[x + 1, z]) / 2) * verticalScale, 0, horizontalScale);
                        vectorY = new Vector3(0, ((heightStore[x, z - 1] - heightStore[x, z + 1]) / 2) * verticalScale, horizontalScale);
                        normal = vectorX + vectorY;
                        normal.Normalize();

                        // Maps each component from [-1, 1] into [0, 1] so it fits a Color channel;
                        // a component of 0 becomes 0.5.
                        normalColor.X = (normal.X + 1) / 2;
                        normalColor.Y = (normal.Y + 1) / 2;
                        normalColor.Z = (normal.Z + 1) / 2;

                        // Rows are strided by width, as GetData and SetData lay out the pixels.
                        normalData[x + z * width] = new Color(normalColor);
                    }
                    else
                    {
                        // Both vectors point along Z, so for a positive horizontalScale the normal
                        // normalizes to (0, 0, 1) and packs to the color (0.5, 0.5, 1).
                        vectorY = new Vector3(0, 0, horizontalScale);
                        vectorX = new Vector3(0, 0, horizontalScale);
                        normal = vectorX + vectorY;
                        normal.Normalize();

                        normalColor.X = (normal.X + 1) / 2;
                        normalColor.Y = (normal.Y + 1) / 2;
                        normalColor.Z = (normal.Z + 1) / 2;

                        normalData[x + z * width] = new Color(normalColor);
                    }
                    NormalStore[x, z] = normal;
                }
            }

            GenerateNormalTexture(ref normalData);
        }

        private void GenerateNormalTexture(ref Color[] normalData)
        {
            NormalTexture.SetData(normalData);
            NormalTexture.GenerateMipMaps(TextureFilter.Anisotropic);
        }

        public bool IsDisposed { get; protected set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                NormalStore = null;
                NormalTexture.Dispose();
                NormalTexture = null;
            }

            IsDisposed = true;
        }

        ~NormalMap()
        {
            Dispose(false);
        }
    }
}
