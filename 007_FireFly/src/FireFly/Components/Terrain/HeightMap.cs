#region Using Directives
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

#endregion

namespace Firefly.Components.Terrain
{
    /// <summary>
    /// Defines a height map, used by the terrain.
    /// </summary>
    public class HeightMap : IDisposable
    {
        #region Declarations

        public float[,] HeightStore;

        #endregion

        #region Constructors

        /// <summary>
        /// Loads the texture through the ContentManager and copies its red channel into
        /// HeightStore. The texture stays with the ContentManager, which hands it out again.
        /// </summary>
        public HeightMap(ContentManager content, string heightMap)
            : this(content.Load<Texture2D>(heightMap))
        {
        }

        public HeightMap(Texture2D heightMap)
        {
            _texture = heightMap;
            if (_texture == null) { throw new NullReferenceException("The heightmap texture cannot be null."); }
            this.Width = _texture.Width;
            this.Height = _texture.Height;
            this.GenerateHeightMap();
        }

        #endregion

        #region Private Methods

        private Texture2D _texture;
        private void GenerateHeightMap()
        {
            //Read the texture data into an array.
            Color[] heightMapData = new Color[Width * Height];
            _texture.GetData(heightMapData);

            //Store the heightmap data.
            HeightStore = new float[Width, Height];

            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    // Only the red channel is kept, so each height is a whole number from 0 to
                    // 255. Texel (x, y) sits at x + y * Width, while HeightStore is indexed [x,
                    // y], column first.
                    HeightStore[x, y] = heightMapData[x + y * Width].R;
                }
            }

            // The texture belongs to whoever loaded it, so only the reference is dropped. With
            // _texture null, Dispose finds only the height array left to release.
            _texture = null;
            heightMapData = null;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the width.
        /// </summary>
        /// <value>The width.</value>
        public int Width { get; protected set; }
        /// <summary>
        /// Gets the height.
        /// </summary>
        /// <value>The height.</value>
        public int Height { get; protected set; }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Gets a value indicating whether this instance is disposed.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is disposed; otherwise, <c>false</c>.
        /// </value>
        public bool IsDisposed { get; protected set; }
        /// <summary>
        /// Dispose the object instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                HeightStore = null;

                if (_texture != null) { _texture.Dispose(); _texture = null; }
            }

            IsDisposed = true;
        }

        ~HeightMap()
        {
            Dispose(false);
        }

        #endregion
    }
}
