/*
 * Wraps the sky scattering effect loaded from "Effects/Skies/Scattering" and exposes its
 * parameters as typed properties. Each property getter and setter reads or writes the effect
 * parameter of the same name. Wavelength is the only value held locally: setting it recomputes the
 * Rayleigh and Mie wavelength terms and pushes both to the effect. World, View and Projection are
 * combined into WorldViewProjection only when the vertex-array Render overload runs, whereas the
 * quad overload draws with whatever parameters are already set.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Firefly.Shaders;

namespace Firefly.Components.Skies {
    public class ScatteringShader : ShaderProxyBase, IShaderProxy {

        /// <summary>
        /// Backing value for Wavelength, kept on the class because the effect receives only the two
        /// values derived from it.
        /// </summary>
        private Vector3 _wavelength;

        public Texture2D MieTexture {
            get {
                return Effect.Parameters["MieTexture"].GetValueTexture2D();
            }
            set {
                Effect.Parameters["MieTexture"].SetValue( value );
            }
        }

        public Texture2D RayleighTexture {
            get {
                return Effect.Parameters["RayleighTexture"].GetValueTexture2D();
            }
            set {
                Effect.Parameters["RayleighTexture"].SetValue( value );
            }
        }

        public Texture2D StarfieldTexture {
            get {
                return Effect.Parameters["StarfieldTexture"].GetValueTexture2D();
            }
            set {
                Effect.Parameters["StarfieldTexture"].SetValue( value );
            }
        }

        public Vector3 SunDirection {
            get {
                return Effect.Parameters["SunDirection"].GetValueVector3();
            }
            set {
                Effect.Parameters["SunDirection"].SetValue( value );
            }
        }

        public Vector3 InverseWavelength {
            get {
                return Effect.Parameters["InverseWavelength"].GetValueVector3();
            }
            set {
                Effect.Parameters["InverseWavelength"].SetValue( value );
            }
        }

        public Vector3 MieWavelength {
            get {
                return Effect.Parameters["MieWavelength"].GetValueVector3();
            }
            set {
                Effect.Parameters["MieWavelength"].SetValue( value );
            }
        }

        public Vector3 Wavelength {
            get {
                return _wavelength;
            }
            // Effect must already be assigned, since SetWaveLengths writes effect parameters.
            set {
                _wavelength = value;
                SetWaveLengths();
            }
        }

        public int NumberOfSamples {
            get {
                return Effect.Parameters["NumberOfSamples"].GetValueInt32();
            }
            set {
                Effect.Parameters["NumberOfSamples"].SetValue( value );
            }
        }

        public float Exposure {
            get {
                return Effect.Parameters["Exposure"].GetValueSingle();
            }
            set {
                Effect.Parameters["Exposure"].SetValue( value );
            }
        }

        public float StarIntensity {
            get {
                return Effect.Parameters["StarIntensity"].GetValueSingle();
            }
            set {
                Effect.Parameters["StarIntensity"].SetValue( value );
            }
        }

        /// <summary>
        /// Effect is assigned before any property setter runs, because each of those setters writes
        /// into Effect.Parameters.
        /// </summary>
        public ScatteringShader () {
            Effect = Engine.ContentManager.Load<Effect>( "Effects/Skies/Scattering" );
            Effect.CurrentTechnique = Effect.Techniques["Render"];

            NumberOfSamples = 10;
            Exposure = -2.0f;
            Wavelength = new Vector3(0.65f, 0.57f, 0.475f); // RGB
        }

        /// <summary>
        /// Each channel gets 1/λ⁴ for Rayleigh and λ^-0.84 for Mie. For example, red at 0.65 gives
        /// 1/0.1785 ≈ 5.60 and 0.65^-0.84 ≈ 1.44. A zero component yields infinity in both terms.
        /// </summary>
        private void SetWaveLengths() {
            Vector3 inverseWavelength;
            inverseWavelength.X = 1 / (float)Math.Pow( _wavelength.X, 4 );
            inverseWavelength.Y = 1 / (float)Math.Pow( _wavelength.Y, 4 );
            inverseWavelength.Z = 1 / (float)Math.Pow( _wavelength.Z, 4 );

            Vector3 mieWavelength;
            mieWavelength.X = (float)Math.Pow( _wavelength.X, -0.84 );
            mieWavelength.Y = (float)Math.Pow( _wavelength.Y, -0.84 );
            mieWavelength.Z = (float)Math.Pow( _wavelength.Z, -0.84 );

            InverseWavelength = inverseWavelength;
            MieWavelength = mieWavelength;
        }

        /// <summary>
        /// Only the first pass of the current technique is applied around the quad draw.
        /// WorldViewProjection is not refreshed here.
        /// </summary>
        public void Render (GameTime gameTime, QuadRenderComponent quad) {
            EffectPass pass = Effect.CurrentTechnique.Passes[0];
            pass.Begin();
            quad.Draw( gameTime );
            pass.End();
        }

        #region IShaderProxy Overrides
        public override Matrix View { get; set; }
        public override Matrix Projection { get; set; }
        public override Matrix World { get; set; }

        /// <summary>
        /// The enum member name is used directly as the technique name, so each member must match a
        /// technique defined in the effect.
        /// </summary>
        public void SetTechnique (Techniques technique) {
            Effect.CurrentTechnique = Effect.Techniques[technique.ToString()];
        }

        /// <summary>
        /// World * View * Projection is multiplied in row-vector order and uploaded just before
        /// drawing, so matrix changes take effect on the next call.
        /// </summary>
        public override void Render (VertexPositionTexture[] vertexData, int vertexOffset, int numberOfVertices, short[] indexData, int indexOffset, int primitiveCount) {
            Effect.Parameters["WorldViewProjection"].SetValue( World * View * Projection );
            base.Render( vertexData, vertexOffset, numberOfVertices, indexData, indexOffset, primitiveCount );
        }
        #endregion

        public enum Techniques {
            Render,
            Update
        }
    }
}
