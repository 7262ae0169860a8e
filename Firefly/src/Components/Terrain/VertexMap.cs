/*
 * Splits a square height map into a grid of equal tiles and builds one vertex array and one GPU
 * vertex buffer per tile, plus an extra slot 0 that holds a coarse, downsampled copy of the whole
 * map. The constructor must run its steps in order: tile count first, then the three parallel
 * arrays sized Count + 1, then per-slot allocation, then a pass that writes scaled positions and
 * uploads every array. Slots 1 through Count are tiles, indexed by tile column plus tile row times
 * the tiles per side. Each vertex lands at (i * horizontalScale, height * verticalScale, j *
 * horizontalScale).
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Firefly.Framework;

namespace Firefly.Entities.Terrain
{
    public class VertexMap
    {
        // VERTEX SIZE X VERTEX SIZE array stored in these buffers
        public VertexPosition[][] Verticies;
        public VertexBuffer[]           VertexBuffers;
        /// <summary>
        /// Tiles along one side of the map; Count is its square, so a tile index is column + row *
        /// this value.
        /// </summary>
        private int _sqrtNumberOfVertexBuffers;
        public int[][]                  Indices; 

        public int BufferSize { get; protected set; }
        public int Count { get; protected set; }

        public VertexMap(HeightMap heightMap, int bufferSize, int verticalScale, int horizontalScale)
        {
            BufferSize = bufferSize;

            // Only the height sizes the grid, so the map is treated as square.
            InitializeSize(heightMap.Height);
            InitializeBuffers();
            InitializeArrays();
            PopulateBuffers(heightMap.Width, heightMap.Height, verticalScale, horizontalScale, ref heightMap.HeightStore);
        }

        private void InitializeSize(int height)
        {
            // Integer division happens before squaring: with height 257 and BufferSize 33, 256 /
            // 32 = 8, giving Count 64. Any remainder rows are dropped, and a BufferSize of 1
            // divides by zero.
            Count = (int)Math.Pow((height - 1) / (BufferSize - 1), 2);
            _sqrtNumberOfVertexBuffers = (int)Math.Sqrt(Count);
        }
        private void InitializeBuffers()
        {
            // One more slot than there are tiles, because slot 0 is the whole-map overview.
            Verticies          = new VertexPosition[Count + 1][];
            VertexBuffers      = new VertexBuffer[Count + 1];
            Indices            = new int[Count + 1][];
        }
        private void InitializeArrays()
        {
            for (int allocateIndex = 0; allocateIndex < Count + 1; allocateIndex++)
            {
                // Each slot holds (BufferSize + 1) squared vertices, and the buffer below is sized
                // in bytes to match, so SetData at the end fills it exactly.
                Verticies[allocateIndex] = new VertexPosition[(BufferSize + 1) * (BufferSize + 1)];
                // Needs Engine.Instance.GraphicsDevice to exist, so the map can only be built
                // after the graphics device is created.
                VertexBuffers[allocateIndex] = new VertexBuffer(Engine.Instance.GraphicsDevice, (BufferSize + 1) * (BufferSize + 1) * VertexPosition.SizeInBytes, BufferUsage.WriteOnly);
                Indices[allocateIndex] = new int[BufferSize * BufferSize * 6];
            }
        }
        private void PopulateBuffers(int width, int height, int verticalScale, int horizontalScale, ref float[,] heightStore)
        {
            int bottomRight, bottomLeft, topRight, topLeft;
            for (int j = 0; j < height; j++)
            {
                for (int i = 0; i < width; i++)
                {
                    // bottomRight bottomLeft (of the same 2x2 patch)
                    bottomLeft  = (int)(Math.Floor((float)(i + 1) / (float)width * _sqrtNumberOfVertexBuffers) 
                                      + Math.Floor((float)(j + 1) / (float)width * _sqrtNumberOfVertexBuffers) * _sqrtNumberOfVertexBuffers);
                    // A corner's tile is floor(coordinate / width * tiles per side) on each axis.
                    // With width 257 and 8 tiles per side, i = 40 gives floor(41 / 257 * 8) = 1,
                    // so bottomLeft at j = 0 is 1 + 0 * 8 = 1. Width divides both axes, again
                    // assuming a square map.
                    bottomRight = (int)(Math.Floor((float)(i + 1) / (float)width * _sqrtNumberOfVertexBuffers) 
                                      + Math.Floor((float)(j) / (float)width * _sqrtNumberOfVertexBuffers) * _sqrtNumberOfVertexBuffers);

                    // topRight topLeft (of the same 2x2 patch)
                    topLeft  = (int)(Math.Floor((float)(i) / (float)width * _sqrtNumberOfVertexBuffers) 
                                   + Math.Floor((float)(j + 1) / (float)width * _sqrtNumberOfVertexBuffers) * _sqrtNumberOfVertexBuffers);
                    topRight = (int)(Math.Floor((float)(i) / (float)width * _sqrtNumberOfVertexBuffers) 
                                   + Math.Floor((float)(j) / (float)width * _sqrtNumberOfVertexBuffers) * _sqrtNumberOfVertexBuffers);

                    // Scans every tile index and writes only where it matches a computed corner
                    // tile; the stored slot is index + 1 because slot 0 is reserved.
                    for (int index = 0; index < Count; index++)
                    {
                        if (bottomLeft == index)
                        {
                            if (i < height - 1)
                            {
                                // Position inside the tile is column i % (BufferSize - 1) and row
                                // j % (BufferSize - 1), with a row stride of BufferSize.
                                Verticies[index + 1]
                                  [(i % (BufferSize - 1)) + (j % (BufferSize - 1)) * BufferSize].Position = 
                                   new Vector3(i * horizontalScale, (heightStore[i, j]) * verticalScale, j * horizontalScale);
                            }
                        }
                        else if (topRight == index)
                        {
                            // Reached when (i, j) belongs to this tile but (i + 1, j + 1) does
                            // not; the three cases add BufferSize - 1 to the column, the row, or
                            // both, depending on which other corners share the tile.
                            if (topLeft == index)
                            {
                                Verticies[index + 1]
                                  [(i % (BufferSize - 1)) + (BufferSize - 1) + (j % (BufferSize - 1)) * BufferSize].Position = 
                                   new Vector3(i * horizontalScale, (heightStore[i, j]) * verticalScale, j * horizontalScale);
                            }
                            else if (bottomRight == index)
                            {
                                Verticies[index + 1]
                                  [(i % (BufferSize - 1)) + (j % (BufferSize - 1) + (BufferSize - 1)) * BufferSize].Position = 
                                   new Vector3(i * horizontalScale, (heightStore[i, j]) * verticalScale, j * horizontalScale);
                            }
                            else
                            {
                                Verticies[index + 1]
                                  [(i % (BufferSize - 1) + (BufferSize - 1)) + (j % (BufferSize - 1) + (BufferSize - 1)) * BufferSize].Position = 
                                   new Vector3(i * horizontalScale, (heightStore[i, j]) * verticalScale, j * horizontalScale);
                            }
                        }
                        else
                        {
                            // Only a neighbouring corner matches here, and the height - 1 guards
                            // skip the map's last row or column.
                            if (topLeft == index && j < height - 1)
                            {
                                Verticies[index + 1]
                                  [(i % (BufferSize - 1) + (BufferSize - 1)) + (j % (BufferSize - 1)) * BufferSize].Position = 
                                    new Vector3(i * horizontalScale, (heightStore[i, j]) * verticalScale, j * horizontalScale);
                            }
                            if (bottomRight == index && i < height - 1)
                            {
                                Verticies[index + 1]
                                  [(i % (BufferSize - 1)) + (j % (BufferSize - 1) + (BufferSize - 1)) * BufferSize].Position = 
                                   new Vector3(i * horizontalScale, (heightStore[i,j]) * verticalScale, j * horizontalScale);
                            }
                        }
                        // The overview slot is filled once per point, on the first pass of the
                        // tile loop.
                        if (index == 0)
                        {
                            // With width 257 and BufferSize 33, step is 8, so the point i = 16, j
                            // = 8 goes to overview slot 2 + 1 * 33 = 35.
                            int step = (width - 1) / (BufferSize - 1);
                            if (i % step == 0 && j % step == 0)
                            {
                                Verticies[0][(i / step) + (j / step) * BufferSize].Position = 
                                  new Vector3(i * horizontalScale, (heightStore[i, j]) * verticalScale, j * horizontalScale);
                            }
                        }
                    }
                }
            }


            // Uploads all Count + 1 arrays, including the overview, only after every position has
            // been written.
            for (int index = 0; index < Count + 1; index++)
            {
                VertexBuffers[index].SetData(Verticies[index]);
            }
        }
    }
}
