/*
 * Splits a square height grid into a square arrangement of vertex tiles plus one coarse
 * whole-terrain copy, and uploads each to its own vertex buffer. The constructor runs its steps in
 * a fixed order: InitializeSize derives the tile count from BufferSize, InitializeBuffers sizes
 * the jagged arrays with one extra slot, InitializeArrays allocates each slot, and
 * GenerateVertexPositions scatters every height sample into the tiles it touches and into the
 * coarse copy before calling SetData. Slot 0 holds the coarse copy and tile j is stored at slot j
 * + 1.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Firefly.Components.Terrain
{
    /// <summary>
    /// Stores the vertex positions of a heightmapped quad terrain.
    /// </summary>
    public class VertexMap : IDisposable
    {
        private int _sqrtNumberOfVertexBuffers;
        public VertexPosition[][] Verticies;
        public VertexBuffer[] VertexBuffers;
        public int[][] Indices;

        public int BufferSize { get; protected set; }
        public int Count { get; protected set; }

        public VertexMap(GraphicsDevice device, HeightMap heightMap, int bufferSize, int verticalScale, int horizontalScale)
        {
            BufferSize = bufferSize;

            InitializeSize(heightMap.Height);
            InitializeBuffers();
            InitializeArrays(device);
            GenerateVertexPositions(heightMap.Width, heightMap.Height, verticalScale, horizontalScale, ref heightMap.HeightStore);
        }

        private void InitializeSize(int height)
        {
            //Calculates the number of vertexbuffers needed given the bufferSize, and the dimensions of the heightmap.
            Count = (int)Math.Pow(((height - 1) / (BufferSize - 1)), 2);
            // With height 257 and BufferSize 33, (256 / 32) squared gives Count 64 and 8 tiles per
            // side; the integer division drops any remainder, so height 250 with BufferSize 33
            // gives 7 per side and Count 49.
            _sqrtNumberOfVertexBuffers = (int)Math.Sqrt(Count);
        }

        private void InitializeBuffers()
        {
            Verticies = new VertexPosition[Count + 1][];
            VertexBuffers = new VertexBuffer[Count + 1];
            Indices = new int[Count + 1][];
        }

        private void InitializeArrays(GraphicsDevice device)
        {
            //Verticies[0] and VertexBuffers[0] are vertex buffers that contain the entire terrain, but at a lower resolution.
            for (int i = 0; i < Count + 1; i++)
            {
                // Each slot holds (BufferSize + 1) squared vertices, with rows strided by
                // BufferSize in the writes below, and six indices for each cell of a BufferSize by
                // BufferSize grid.
                Verticies[i] = new VertexPosition[(BufferSize + 1) * (BufferSize + 1)];
                VertexBuffers[i] = new VertexBuffer(device, (BufferSize + 1) * (BufferSize + 1) * VertexPosition.SizeInBytes, BufferUsage.WriteOnly);
                Indices[i] = new int[BufferSize * BufferSize * 6];
            }
        }

        private void GenerateVertexPositions(int width, int height, int verticalScale, int horizontalScale, ref float[,] heightStore)
        {
            int topLeft, bottomRight, bottomLeft, topRight;
            for (int z = 0; z < height; z++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Tile index (column + row * tiles per side) of each cell corner: topRight at
                    // (x, z), bottomRight at (x + 1, z), topLeft at (x, z + 1), bottomLeft at
                    // (x + 1, z + 1). With width 257 and 8 tiles, x = 32 gives topRight column 0
                    // and bottomRight column 1, so that sample sits on a shared edge.
                    bottomLeft = (int)(Math.Floor((float)(x + 1) / (float)width * _sqrtNumberOfVertexBuffers) + Math.Floor((float)(z + 1) / (float)width * _sqrtNumberOfVertexBuffers) * _sqrtNumberOfVertexBuffers);
                    bottomRight = (int)(Math.Floor((float)(x + 1) / (float)width * _sqrtNumberOfVertexBuffers) + Math.Floor((float)z / (float)width * _sqrtNumberOfVertexBuffers) * _sqrtNumberOfVertexBuffers);
                    topLeft = (int)(Math.Floor((float)x / (float)width * _sqrtNumberOfVertexBuffers) + Math.Floor((float)(z + 1) / (float)width * _sqrtNumberOfVertexBuffers) * _sqrtNumberOfVertexBuffers);
                    topRight = (int)(Math.Floor((float)x / (float)width * _sqrtNumberOfVertexBuffers) + Math.Floor((float)z / (float)width * _sqrtNumberOfVertexBuffers) * _sqrtNumberOfVertexBuffers);

                    // Each tile is tested against the four corner indices, and the matching corner
                    // picks the slot: bottomLeft writes at the local column and row (x and z
                    // modulo BufferSize - 1), while the other branches add BufferSize - 1 to the
                    // column, the row, or both. With width 257 and 8 tiles, x = 32 with its z + 1
                    // neighbour still in tile 0 matches topRight and topLeft, and lands in column
                    // 0 + 32 = 32 of tile 0.
                    for (int j = 0; j < Count; j++)
                    {

                        if (bottomLeft == j)
                        {
                            // The checks against height - 1 skip the final column here and the
                            // final row in the topLeft case below, where x + 1 or z + 1 reaches
                            // 257 of 257 and would give a tile one past the grid.
                            if (x < height - 1)
                            {
                                Verticies[j + 1][(x % (BufferSize - 1)) + (z % (BufferSize - 1)) * BufferSize].Position = new Vector3(x * horizontalScale, heightStore[x, z] * verticalScale, z * horizontalScale);
                            }
                        }
                        else if (topRight == j)
                        {
                            if (topLeft == j)
                            {
                                Verticies[j + 1][(x % (BufferSize - 1)) + (BufferSize - 1) + (z % (BufferSize - 1)) * BufferSize].Position = new Vector3(x * horizontalScale, heightStore[x, z] * verticalScale, z * horizontalScale);
                            }
                            else if (bottomRight == j)
                            {
                                Verticies[j + 1][(x % (BufferSize - 1)) + ((z % (BufferSize - 1)) + (BufferSize - 1)) * BufferSize].Position = new Vector3(x * horizontalScale, heightStore[x, z] * verticalScale, z * horizontalScale);
                            }
                            else
                            {
                                Verticies[j + 1][(x % (BufferSize - 1)) + (BufferSize - 1) + ((z % (BufferSize - 1)) + (BufferSize - 1)) * BufferSize].Position = new Vector3(x * horizontalScale, heightStore[x, z] * verticalScale, z * horizontalScale);
                            }
                        }
                        else
                        {
                            if (topLeft == j && z < height - 1)
                            {
                                Verticies[j + 1][(x % (BufferSize - 1)) + (BufferSize - 1) + (z % (BufferSize - 1)) * BufferSize].Position = new Vector3(x * horizontalScale, heightStore[x, z] * verticalScale, z * horizontalScale);
                            }
                            if (bottomRight == j && x < height - 1)
                            {
                                Verticies[j + 1][(x % (BufferSize - 1)) + ((z % (BufferSize - 1)) + (BufferSize - 1)) * BufferSize].Position = new Vector3(x * horizontalScale, heightStore[x, z] * verticalScale, z * horizontalScale);
                            }
                        }

                        // The coarse copy is filled once per sample, on the j == 0 pass; with
                        // width 257 and BufferSize 33, scale is 8, so every eighth sample on each
                        // axis is kept and x = 256 lands in column 32. If Count is 0 the loop
                        // never runs and slot 0 keeps its default positions.
                        if (j == 0)
                        {
                            int scale = (width - 1) / (BufferSize - 1);
                            if (x % scale == 0 && z % scale == 0)
                            {
                                Verticies[0][x / scale + z / scale * BufferSize].Position = new Vector3(x * horizontalScale, heightStore[x, z] * verticalScale, z * horizontalScale);
                            }
                        }
                    }
                }
            }

            for (int i = 0; i < Count + 1; i++)
            {
                // Uploads each slot to its matching buffer, coarse copy included; positions never
                // written stay at the default zero vector.
                VertexBuffers[i].SetData(Verticies[i]);
            }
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
                // Null entries are skipped, so a partly filled buffer array can still be released.
                for (int i = 0; i < VertexBuffers.Length; i++)
                {
                    if(VertexBuffers[i] != null) VertexBuffers[i].Dispose();
                }

                Verticies = null;
                Indices = null;
            }

            IsDisposed = true;
        }

        ~VertexMap()
        {
            Dispose(false);
        }
    }
}
