/*
 * Holds sky-dome settings as plain get/set properties with no validation and no defaults beyond
 * the language's: numbers start at zero, vectors at zero vectors, strings at null and RealTime at
 * false. Callers must fill every value they rely on before handing an instance on.
 */
using System;
using Microsoft.Xna.Framework;

namespace Firefly.Entities.Skies
{
    public class SkyDomeProperties
    {
        #region Properties

        public Single NumberOfTiles { get; set; }
        public Single CloudCover { get; set; }
        public Single CloudSharpness { get; set; }
        public Single InverseCloudVelocity { get; set; }
        public String StarfieldTexture { get; set; }
        public String MoonTexture { get; set; }
        public String GlowTexture { get; set; }
        public Vector3 SunlightDirection { get; set; }
        public Vector3 Wavelength { get; set; }
        public Int32 NumberOfSamples { get; set; }
        public Single Exposure { get; set; }
        public Boolean RealTime { get; set; }
        public Int32 DomeSize { get; set; }
        public Single Theta { get; set; }
        public Single Phi { get; set; }
        public Vector3 FogColor { get; set; }
        public Single FogDensity { get; set; }

        #endregion
    }
}
