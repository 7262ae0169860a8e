using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Firefly.Components.Terrain {
	/// <summary>
	/// Heights come from the red channel of an image, one value from 0 to 255 per pixel, indexed as
	/// HeightStore[x, y].
	/// </summary>
	public class HeightMap {
		private Texture2D _texture;

		public int Width { get; protected set; }
		public int Height { get; protected set; }

		public float[,] HeightStore;
		
		public HeightMap(string heightMap) {
			// The content manager raises its own error for a missing asset, so the null check
			// below only covers a load that returns null.
			_texture = Engine.ContentManager.Load<Texture2D>(heightMap);

			if(_texture == null)
				throw new NullReferenceException("The heightmap texture cannot be null.");

			Width = _texture.Width;
			Height = _texture.Height;

			GenerateHeightMap();
		}

		private void GenerateHeightMap() {
			var textureParameters = new Color[Width * Height];
			_texture.GetData<Color>(textureParameters);

			HeightStore = new float[Width, Height];

			// fill the 2 dimensional array with information extracted from the height map.
			for(int y = 0; y < Height; y++) {
				for(int x = 0; x < Width; x++) {
					// GetData fills the colours row by row, so pixel (x, y) sits at x + y * Width;
					// for a 4-wide image, (1, 2) is element 9.
					HeightStore[x, y] = textureParameters[x + (y * Width)].R;
				}
			}

			// After the copy only the reference is dropped: the texture stays with the content
			// manager, which hands the same one to the next HeightMap of this asset.
			_texture = null;
			textureParameters = null;
		}

		/// <summary>
		/// This function does a very basic filter to smooth the height map's terrain.  It finds the average value among
		/// the eight neighboring values of each point and blends the point with that average by 50%.
		/// </summary>
		/// <param name="numberOfPasses">The number of smoothing passes to run.</param>
		public void SmoothHeightMap(int numberOfPasses) {
			// Zero or a negative count leaves the heights unchanged.
			while(numberOfPasses > 0) {
				numberOfPasses--;
				// Results go into a separate array so every point in a pass averages its
				// neighbours' unsmoothed values.
				var smoothedHeightMap = new float[Width, Height];

				for(int x = 0; x < Width; x++) {
					for(int y = 0; y < Height; y++) {
						var totalPoints = 0;
						var totalSum = 0f;

						// check left side
						if(x - 1 >= 0) {
							totalSum += HeightStore[x - 1, y];
							totalPoints++;

							if(y - 1 >= 0) {
								totalSum += HeightStore[x - 1, y - 1];
								totalPoints++;
							}

							if(y + 1 < Height) {
								totalSum += HeightStore[x - 1, y + 1];
								totalPoints++;
							}
						}

						// check right side
						if(x + 1 < Width) {
							totalSum += HeightStore[x + 1, y];
							totalPoints++;

							if(y - 1 >= 0) {
								totalSum += HeightStore[x + 1, y - 1];
								totalPoints++;
							}

							if(y + 1 < Height) {
								totalSum += HeightStore[x + 1, y + 1];
								totalPoints++;
							}
						}

						// check above
						if(y - 1 >= 0) {
							totalSum += HeightStore[x, y - 1];
							totalPoints++;
						}

						// check below
						if(y + 1 < Height) {
							totalSum += HeightStore[x, y + 1];
							totalPoints++;
						}

						// Edge and corner points average only their existing neighbours (5 and 3
						// of them). For a point of 100 whose neighbours average 40, the new value
						// is 70.
						smoothedHeightMap[x, y] = (HeightStore[x, y] + (totalSum / totalPoints)) * 0.5f;
					}
				}

				for(int x = 0; x < Width; x++) {
					for(int y = 0; y < Height; y++) {
						HeightStore[x, y] = smoothedHeightMap[x, y];
					}
				}
			}
		}
	}
}
