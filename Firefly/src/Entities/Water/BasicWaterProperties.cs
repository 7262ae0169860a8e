/*
 * Holds the settings for a water surface. The constructor sets defaults for the wave map names, a
 * 257-by-257 grid with 0.5 cell spacing, a 512 render-target size and a vertical offset of 2.5.
 * The wave offsets, velocities, colors and sunlight values keep their type defaults, zero vectors
 * and 0, until a caller sets them.
 */
using Microsoft.Xna.Framework;

namespace Firefly.Entities.Water
{
    public class BasicWaterProperties
    {
        #region Public Properties

        public string WaveMap0 { get; set; }

        public string WaveMap1 { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public float CellSpacing { get; set; }

        public float WaveMapScale { get; set; }

        public int RenderTargetSize { get; set; }

        public Vector2 WaveMapOffset0 { get; set; }

        public Vector2 WaveMapOffset1 { get; set; }

        public Vector2 WaveMapVelocity0 { get; set; }

        public Vector2 WaveMapVelocity1 { get; set; }

        public Vector4 WaterColor { get; set; }

        public Vector4 SunlightColor { get; set; }

        public Vector3 SunlightDirection { get; set; }

        public float SunlightFactor { get; set; }

        public float SunlightPower { get; set; }

        public float VerticalOffset { get; set; }

        #endregion

        #region Constructors 

        public BasicWaterProperties()
        {
            WaveMap0 = "WaveMap0";
            WaveMap1 = "WaveMap1";
            Width = 257;
            Height = 257;
            CellSpacing = 0.5f;
            // Evaluates to exactly 1.
            WaveMapScale = 1f / 1.0f;
            RenderTargetSize = 512;
            VerticalOffset = 2.5f;
        }

        #endregion

    }
}
