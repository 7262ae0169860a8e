using System;
using Microsoft.Xna.Framework.Graphics;

namespace Firefly.Entities.Terrain
{
    /// <summary>
    /// Represents a grayscale texture representing height datafor terrain geometry
    /// </summary>
    public class HeightMap
    {
        /// <summary>
        /// A private instance of the heightmap Texture2D
        /// </summary>
        private Texture2D _texture;

        /// <summary>
        /// Returns the width of the heightmap
        /// </summary>
        public int Width { get; protected set; }

        /// <summary>
        /// Returns the height of the heightmap
        /// </summary>
        public int Height { get; protected set; }

        /// <summary>
        /// A collection of floats which represent the height at each point in the heightmap
        /// </summary>
        public float[,] HeightStore;

        /// <summary>
        /// Instantiates an instance of the heightmap class
        /// </summary>
        /// <param name="heightMap">The full path to the heightmap content without the extension</param>
        /// <param name="passes">The number of times to apply the smoothing algorithm to the heightmap data</param>
        public HeightMap(string heightMap, int passes)
        {
            // The name is taken relative to "Textures/Terrain/HeightMaps/".
            _texture = Engine.Instance.ContentManager.Load<Texture2D>("Textures/Terrain/HeightMaps/" + heightMap);

            if (_texture == null)
                throw new NullReferenceException("The heightmap texture cannot be null.");

            Width = _texture.Width;
            Height = _texture.Height;

            // Heights must be read while the texture is still loaded; the texture is unloaded and
            // disposed right after smoothing.
            GenerateHeightMap();
            SmoothHeightMap(passes);

            Engine.Instance.ContentManager.Unload("Textures/Terrain/HeightMaps/" + heightMap);
            _texture.Dispose();
            _texture = null;
        }

        /// <summary>
        /// Generates the HeightStore data from the provided heightmap
        /// </summary>
        private void GenerateHeightMap()
        {
            // The buffer holds one Color per pixel, so the texture must use a format GetData can
            // read as Color.
            var data = new Microsoft.Xna.Framework.Graphics.Color[Width * Height];
            _texture.GetData<Microsoft.Xna.Framework.Graphics.Color>(data);

            HeightStore = new float[Width, Height];
            for (int i = 0; i < Height; i++)
                for (int j = 0; j < Width; j++)
                    HeightStore[j, i] = data[j + i * Width].R;

            data = null;
        }

        /// <summary>
        /// Applies a smoothing algorithm to the HeightMap
        /// </summary>
        /// <param name="numberOfPasses">The number of times to run the algorithm</param>
        private void SmoothHeightMap(int numberOfPasses)
        {
            // Zero or a negative count leaves the raw heights unchanged.
            while (numberOfPasses > 0)
            {
                numberOfPasses--;
                // Results go into a fresh array so each pass reads only the previous pass's
                // values, never ones already smoothed in this pass.
                float[,] tempData = new float[Width, Height];
                for (int j = 0; j < Width; j++)
                {
                    for (int i = 0; i < Height; i++)
                    {
                        int neighboors = 0;
                        float sum = 0.0f;

                        // Edge and corner points use only the neighbours that exist: 3 at a
                        // corner, 5 on an edge, 8 inside. On a 1 by 1 map there are none and the
                        // average divides by zero.
                        if (j - 1 >= 0)
                        {
                            sum += HeightStore[j - 1, i];
                            neighboors++;
                            if (i - 1 >= 0)
                            {
                                sum += HeightStore[j - 1, i - 1];
                                neighboors++;
                            }
                            if (i + 1 < Height)
                            {
                                sum += HeightStore[j - 1, i + 1];
                                neighboors++;
                            }
                        }

                        if (j + 1 < Width)
                        {
                            sum += HeightStore[j + 1, i];
                            neighboors++;
                            if (i - 1 >= 0)
                            {
                                sum += HeightStore[j + 1, i - 1];
                                neighboors++;
                            }
                            if (i + 1 < Height)
                            {
                                sum += HeightStore[j + 1, i + 1];
                                neighboors++;
                            }
                        }

                        if (i - 1 >= 0)
                        {
                            sum += HeightStore[j, i - 1];
                            neighboors++;
                        }

                        if (i + 1 < Height)
                        {
                            sum += HeightStore[j, i + 1];
                            neighboors++;
                        }

                        // Each point becomes the mean of itself and its neighbour average; a point
                        // of 100 whose neighbours average 50 becomes 75.
                        tempData[j, i] = (HeightStore[j, i] + (sum / neighboors)) * 0.5f;
                    }
                }
                HeightStore = tempData;
            }
        }
    }
}
