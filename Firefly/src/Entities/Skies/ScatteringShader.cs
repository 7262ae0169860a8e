/*
 * Wraps the sky scattering effect loaded from content, exposing its parameters as properties that
 * read and write the effect directly rather than keeping copies. Wavelength is the one value held
 * in C#; setting it derives the Rayleigh and Mie vectors the effect actually receives. The
 * constructor selects the Render technique, and SetTechnique switches techniques by enum name. One
 * Render overload pushes a full quad through the first pass of the current technique. The other
 * builds the world-view-projection matrix and draws indexed triangles through every pass.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Firefly.Components;
using Firefly.Shaders;

using Texture2D = Microsoft.Xna.Framework.Graphics.Texture2D;
using Color = Microsoft.Xna.Framework.Graphics.Color;



namespace Firefly.Entities.Skies
{
    public class ScatteringShader : ShaderProxyBase
    {

        /// <summary>
        /// Member names must match technique names in the effect exactly, since SetTechnique looks
        /// them up through ToString.
        /// </summary>
        public enum Techniques
        {
            Render,
            Update
        }

        public Texture2D MieTexture
        {
            get { return Effect.Parameters["MieTexture"].GetValueTexture2D(); }
            set { Effect.Parameters["MieTexture"].SetValue(value); }
        }


        public Texture2D RayleighTexture
        {
            get { return Effect.Parameters["RayleighTexture"].GetValueTexture2D(); }
            set { Effect.Parameters["RayleighTexture"].SetValue(value); }
        }

        public Texture2D StarfieldTexture
        {
            get { return Effect.Parameters["StarfieldTexture"].GetValueTexture2D(); }
            set { Effect.Parameters["StarfieldTexture"].SetValue(value); }
        }



        public Vector3 SunlightDirection
        {
            get { return Effect.Parameters["SunDirection"].GetValueVector3(); }
            set { Effect.Parameters["SunDirection"].SetValue(value); }
        }


        public Vector3 InverseWavelength
        {
            get { return Effect.Parameters["InverseWavelength"].GetValueVector3(); }
            set { Effect.Parameters["InverseWavelength"].SetValue(value); }
        }

        public Vector3 MieWavelength
        {
            get { return Effect.Parameters["MieWavelength"].GetValueVector3(); }
            set { Effect.Parameters["MieWavelength"].SetValue(value); }
        }

        /// <summary>
        /// The effect never receives this vector itself; only the two vectors derived from it in
        /// SetWaveLengths are sent.
        /// </summary>
        private Vector3 _wavelength;
        public Vector3 Wavelength
        {
            get { return _wavelength; }
            set
            {
                _wavelength             = value;
                // Recomputing here keeps InverseWavelength and MieWavelength in step with every
                // new wavelength.
                SetWaveLengths();
            }
        }

        public int NumberOfSamples
        {
            get { return Effect.Parameters["NumberOfSamples"].GetValueInt32(); }
            set { Effect.Parameters["NumberOfSamples"].SetValue(value); }
        }

        public float Exposure
        {
            get { return Effect.Parameters["Exposure"].GetValueSingle(); }
            set { Effect.Parameters["Exposure"].SetValue(value); }
        }

        public float StarIntensity
        {
            get { return Effect.Parameters["StarIntensity"].GetValueSingle(); }
            set { Effect.Parameters["StarIntensity"].SetValue(value); }
        }

        public ScatteringShader()
        {
            EffectName = "Effects/Skies/Scattering";
            Effect = Engine.Instance.ContentManager.Load<Effect>(EffectName);
            // Choosing a technique up front lets Render work before any SetTechnique call.
            Effect.CurrentTechnique = Effect.Techniques["Render"];
        }


        public void SetTechnique(Techniques technique)
        {
            Effect.CurrentTechnique = Effect.Techniques[technique.ToString()];
        }

        public void SetWaveLengths()
        {
            // Rayleigh scattering goes as the inverse fourth power: a component of 0.65 gives
            // 0.65^4 ≈ 0.1785, so about 5.60. A zero component gives infinity.
            Vector3 inverseWavelength;
            inverseWavelength.X = 1.0f / (float)Math.Pow(_wavelength.X, 4);
            inverseWavelength.Y = 1.0f / (float)Math.Pow(_wavelength.Y, 4);
            inverseWavelength.Z = 1.0f / (float)Math.Pow(_wavelength.Z, 4);

            // Mie scatter (haze)
            Vector3 mieWavelength;
            // The Mie term uses a much weaker exponent: 0.65 gives 0.65^-0.84 ≈ 1.44, so haze
            // varies far less across colours.
            mieWavelength.X = (float)Math.Pow(_wavelength.X, -0.84);
            mieWavelength.Y = (float)Math.Pow(_wavelength.Y, -0.84);
            mieWavelength.Z = (float)Math.Pow(_wavelength.Z, -0.84);


            InverseWavelength = inverseWavelength;
            MieWavelength = mieWavelength;
        }


        public void Render(GameTime gameTime, QuadRenderer quad)
        {
            // Only the first pass is applied here, unlike the indexed overload, which loops over
            // all passes.
            EffectPass pass = Effect.CurrentTechnique.Passes[0];

            pass.Begin();
            quad.Draw(gameTime);
            pass.End();
        }

        public void Render(VertexPositionTexture[] vertexData, int vertexOffset, int numberOfVertices, short[] indexData, int indexOffset, int primitiveCount)
        {
            // With XNA's row vectors this order applies World first, then View, then Projection.
            Matrix worldViewProjection = World * (View * Projection);

            Effect.Parameters["WorldViewProjection"].SetValue(worldViewProjection);


            // Each pass draws the same geometry again with its own states.
            foreach ( EffectPass pass in Effect.CurrentTechnique.Passes )
            {
                pass.Begin();


                Engine.Instance.GraphicsDevice.DrawUserIndexedPrimitives(
                        Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleList,
                        vertexData, vertexOffset, numberOfVertices,
                        indexData, indexOffset, primitiveCount);


                pass.End();

            }
        }


        public override Matrix View { get; set; }

        public override Matrix Projection { get; set; }

        public override Matrix World { get; set; }




        /// <summary>
        /// The getters read the textures back from the effect, so any texture assigned through
        /// these properties is disposed along with the shader. Assigning null afterwards lets a
        /// repeated call skip it at the null check.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (MieTexture != null)
                {
                    MieTexture.Dispose();
                    MieTexture              = null;
                }
                
                if (RayleighTexture != null)
                {
                    RayleighTexture.Dispose();
                    RayleighTexture         = null;
                }

                if (StarfieldTexture != null)
                {
                    StarfieldTexture.Dispose();
                    StarfieldTexture        = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
