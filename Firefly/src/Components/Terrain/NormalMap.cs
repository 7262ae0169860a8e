/*
 * Builds per-vertex normals for a height map from central differences of neighbouring heights. The
 * normals are kept as vectors in NormalStore and also packed into a mipmapped colour texture.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Firefly.Entities.Terrain {
    public class NormalMap {

        public Vector3[,] NormalStore;
        public Texture2D NormalTexture;

        /// <summary>
        /// The texture is created before the normals are generated because generation ends by
        /// writing into it.
        /// </summary>
        public NormalMap(HeightMap heightMap, int verticalScale, int horizontalScale) {
            NormalStore = new Vector3[heightMap.Width, heightMap.Height];
            NormalTexture = new Texture2D( Engine.Instance.GraphicsDevice, heightMap.Width, heightMap.Height, 0, TextureUsage.AutoGenerateMipMap, SurfaceFormat.Color );
            GenerateVertexNormals( heightMap.Width, heightMap.Height, ref heightMap.HeightStore, verticalScale, horizontalScale );
        }

        /// <summary>
        /// Index row runs across width and col across height. Texel row + col * width therefore
        /// lands at x = row, y = col.
        /// </summary>
        private void GenerateVertexNormals( int width, int height, ref float[,] heightStore, int verticalScale, int horizontalScale ) {
            Color[] normalData = new Color[width * height];
            for (int col = 0; col < height; col++)
                for (int row = 0; row < width; row++) {
                    Vector3 rowNormal = Vector3.Zero;
                    Vector3 colNormal = Vector3.Zero;
                    Vector3 normal = new Vector3();
                    // Border vertices lack a neighbour on one side and fall back to straight up,
                    // (0,0,1), encoded as colour (0.5, 0.5, 1).
                    if (row > 0 && col > 0 && row < width - 1 && col < height - 1) {
                        // A height drop of 2 across the row gives (1·verticalScale, 0,
                        // horizontalScale). With both scales at 1, the summed normal (1,0,2)
                        // normalises to about (0.447, 0, 0.894).
                        rowNormal = new Vector3( ( heightStore[row - 1, col] - heightStore[row + 1, col] ) / 2 * verticalScale, 0, (float)horizontalScale );
                        colNormal = new Vector3( 0, ( heightStore[row, col - 1] - heightStore[row, col + 1] ) / 2 * verticalScale, (float)horizontalScale );
                        normal = rowNormal + colNormal;
                        normal.Normalize();

                        // Components in -1..1 are mapped to 0..1 for colour storage. The example
                        // normal encodes to about (0.72, 0.5, 0.95).
                        Vector3 normalColor = new Vector3( (normal.X + 1) / 2, ( normal.Y + 1 ) / 2, ( normal.Z + 1 ) / 2 );
                        normalData[( row + ( col * width ) )] = new Color( normalColor );
                    } else {
                        rowNormal = new Vector3( 0, 0, (float)horizontalScale );// Up
                        colNormal = new Vector3( 0, 0, (float)horizontalScale );// Up
                        normal = rowNormal + colNormal;
                        normal.Normalize();
                        Vector3 normalColor = new Vector3( ( normal.X + 1 ) / 2, ( normal.Y + 1 ) / 2, ( normal.Z + 1 ) / 2 );
                        normalData[( row + ( col * width ) )] = new Color( normalColor );
                    }

                    NormalStore[row, col] = normal;
                }
            GenerateNormalTexture( ref normalData );
        }

        private void GenerateNormalTexture( ref Color[] normalData ) {
            NormalTexture.SetData<Color>( normalData );
            // SetData fills only the top level, so the smaller mip levels are regenerated from it
            // afterwards.
            NormalTexture.GenerateMipMaps(TextureFilter.Anisotropic);
        }
    }
}
