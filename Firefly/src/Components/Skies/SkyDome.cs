/*
 * Renders a sky centred on the camera, made of a scattering dome, a moon glow, a moon and a cloud
 * layer. Update turns Theta and Phi into LightDirection and SunColor; when RealTime is set, it
 * first takes Theta from the local clock. Draw re-renders the Mie and Rayleigh lookup textures
 * offscreen only when needed, then draws the dome with depth testing off, then blends the glow,
 * moon and clouds over it. Initialize must run before the first Draw, because it creates the
 * render targets. LoadContent must run before Update or Draw, because it creates the shaders,
 * textures, depth buffers and geometry that both use.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Firefly.Components;
using Firefly.Components.Cameras;
using Firefly.Framework;
using Firefly.Shaders;

namespace Firefly.Components.Skies
{
    public class SkyDome : Drawable3DBase, IHasCamera
    {
        /// <summary>
        /// The <see cref="ICamera" /> instance this component will use to orient itself and present.
        /// </summary>
        public ICamera Camera { get; set; }

        /// <summary>
        /// When true, each enabled Update overwrites Theta from the wall clock, so values set by
        /// callers are lost.
        /// </summary>
        public bool RealTime { get; set; }
        /// <summary>
        /// Theta is the angle from the +Y axis and Phi the angle around it, as used by
        /// GetLightDirection; Draw compares both against the values from its last call.
        /// </summary>
        public float Theta { get; set; }
        public float Phi { get; set; }

        /// <summary>
        /// The constructor's (100, 100, 100) holds only until the first enabled Update replaces it
        /// with a unit vector; the moon and glow are then placed at 15 and 5 times this vector.
        /// </summary>
        public Vector3 LightDirection { get; set; }
        /// <summary>
        /// Filled by GetSunColor on each enabled Update and passed to the cloud shader.
        /// </summary>
        public Vector4 SunColor { get; protected set; }

        /// <summary>
        /// Written at the end of each visible Draw, so the next Draw can tell whether the sun has
        /// moved.
        /// </summary>
        private float _previousTheta, _previousPhi;
        private int _domeSize;
        /// <summary>
        /// The vertex count and the triangle count of both half-domes; the index array holds three
        /// times the triangle count.
        /// </summary>
        private int _domeVertexSize, _domeIndexSize;
        private VertexPositionTexture[] _domeVertexBuffer, _quadVertexBuffer;
        private short[] _domeIndexBuffer, _quadIndexBuffer;
        private VertexDeclaration _vertexDeclaration;

        private QuadRenderComponent _quadRenderer;

        private Texture2D _mieTexture, _rayleighTexture, _moonTexture, _glowTexture, _starfieldTexture;
        private RenderTarget2D _mieRenderTarget, _rayleighRenderTarget;
        /// <summary>
        /// The old buffer is whatever the device held when LoadContent ran, and it is put back
        /// after each offscreen pass.
        /// </summary>
        private DepthStencilBuffer _oldDepthBuffer, _newDepthBuffer;

        private ScatteringShader _scatteringShader;
        private TexturedShader _texturedShader;
        private PerlinCloudsShader _cloudsShader;

        public SkyDome(ICamera camera)
        {
            Camera = camera;
            this.RealTime = false;
            this.Theta = 0f;
            this.Phi = 0f;

            _domeSize = 32;
            this.LightDirection = new Vector3(100, 100, 100);
        }

        /// <summary>
        /// The moon is a textured quad. Its alpha is |sin(Theta + π/2)|, which is |cos Theta|,
        /// while Theta is below π/2 or above 3π/2, and 0 otherwise. For example, Theta = 0 gives 1,
        /// Theta = π/3 gives 0.5 and Theta = π gives 0.
        /// </summary>
        private void DrawMoon()
        {
            Engine.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            Engine.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            Engine.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;

            _texturedShader.Begin();
            // XNA applies these matrices left to right. The quad is first turned by Theta and Phi,
            // then pushed 15 units along LightDirection, then moved with the camera, so it keeps a
            // fixed offset from the viewer.
            _texturedShader.World = Matrix.CreateRotationX(Theta + MathHelper.PiOver2) *
                                    Matrix.CreateRotationY(-Phi + MathHelper.PiOver2) *
                                    Matrix.CreateTranslation(
                                        this.LightDirection.X * 15, this.LightDirection.Y * 15, this.LightDirection.Z * 15) *
                                    Matrix.CreateTranslation(
                                        Camera.Position.X, Camera.Position.Y, Camera.Position.Z);
            _texturedShader.View = Camera.View;
            _texturedShader.Projection = Camera.Projection;
            _texturedShader.Texture = _moonTexture;

            if (Theta < (Math.PI / 2) || Theta > (3 * Math.PI / 2))
            {
                _texturedShader.Alpha = (float) Math.Abs(Math.Sin(Theta + (MathHelper.PiOver2)));
            }
            else
            {
                _texturedShader.Alpha = 0;
            }

            _texturedShader.Render(_quadVertexBuffer, 0, 4, _quadIndexBuffer, 0, 2);
            _texturedShader.End();

            // Only blending is switched off; the blend factors set above stay on the device.
            Engine.GraphicsDevice.RenderState.AlphaBlendEnable = false;
        }

        /// <summary>
        /// Works the same way as DrawMoon but uses the glow texture at 5 units along
        /// LightDirection, nearer the camera than the moon. Draw calls it first, so the moon blends
        /// over it.
        /// </summary>
        private void DrawGlow()
        {
            Engine.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            Engine.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            Engine.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;

            _texturedShader.Begin();
            _texturedShader.World = Matrix.CreateRotationX(Theta + MathHelper.PiOver2) *
                                    Matrix.CreateRotationY(-Phi + MathHelper.PiOver2) *
                                    Matrix.CreateTranslation(
                                        this.LightDirection.X * 5, this.LightDirection.Y * 5, this.LightDirection.Z * 5) *
                                    Matrix.CreateTranslation(
                                        Camera.Position.X, Camera.Position.Y, Camera.Position.Z);
            _texturedShader.View = Camera.View;
            _texturedShader.Projection = Camera.Projection;
            _texturedShader.Texture = _glowTexture;

            if (Theta < (Math.PI / 2) || Theta > (3 * Math.PI / 2))
            {
                _texturedShader.Alpha = (float) Math.Abs(Math.Sin(Theta + (MathHelper.PiOver2)));
            }
            else
            {
                _texturedShader.Alpha = 0;
            }

            _texturedShader.Render(_quadVertexBuffer, 0, 4, _quadIndexBuffer, 0, 2);
            _texturedShader.End();

            Engine.GraphicsDevice.RenderState.AlphaBlendEnable = false;
        }

        private void DrawClouds(GameTime gameTime)
        {
            Engine.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            // Blend.One with InverseSourceAlpha adds the cloud colour unscaled and dims what is
            // behind by one minus the cloud alpha.
            Engine.GraphicsDevice.RenderState.SourceBlend = Blend.One;
            Engine.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;

            _cloudsShader.Begin();
            // The unit quad is scaled to 10000, moved to z = -900 and turned π/2 about X, which
            // carries (0, 0, -900) to (0, 900, 0). The cloud layer therefore lies flat 900 units
            // above the camera and follows it.
            _cloudsShader.World = Matrix.CreateScale(10000) *
                                  Matrix.CreateTranslation(new Vector3(0, 0, -900)) *
                                  Matrix.CreateRotationX(MathHelper.PiOver2) *
                                  Matrix.CreateTranslation(Camera.Position.X, Camera.Position.Y, Camera.Position.Z);
            _cloudsShader.View = Camera.View;
            _cloudsShader.Projection = Camera.Projection;
            // Total game time lets the shader animate the clouds from a steadily growing value.
            _cloudsShader.Time = (float) gameTime.TotalGameTime.TotalSeconds;
            _cloudsShader.SunColor = this.SunColor;
            _cloudsShader.Render(_quadVertexBuffer, 0, 4, _quadIndexBuffer, 0, 2);
            _cloudsShader.End();

            Engine.GraphicsDevice.RenderState.AlphaBlendEnable = false;
        }

        /// <summary>
        /// Converts spherical angles to a unit vector with Y up. Theta = 0 gives (0, 1, 0), and
        /// Theta = π/2 with Phi = 0 gives (1, 0, 0).
        /// </summary>
        private Vector3 GetLightDirection()
        {
            float y = (float)Math.Cos(Theta);
            float x = (float)(Math.Sin(Theta) * Math.Cos(Phi));
            float z = (float)(Math.Sin(Theta) * Math.Sin(Phi));

            return new Vector3(x, y,z);
        }

        /// <summary>
        /// Renders Rayleigh into target 0 and Mie into target 1 in one pass, using the Update
        /// technique over a full-screen quad. It borrows a depth buffer sized from the back buffer
        /// and puts the old one back afterwards.
        /// </summary>
        private void UpdateMieRayleighTextures(GameTime gameTime)
        {
            Engine.GraphicsDevice.DepthStencilBuffer = _newDepthBuffer;
            Engine.GraphicsDevice.SetRenderTarget(0, _rayleighRenderTarget);
            Engine.GraphicsDevice.SetRenderTarget(1, _mieRenderTarget);
            Engine.GraphicsDevice.Clear(Color.CornflowerBlue);

            _scatteringShader.SetTechnique(ScatteringShader.Techniques.Update);
            _scatteringShader.Begin();
            _scatteringShader.SunDirection = LightDirection.Inverse();
            _scatteringShader.Render(gameTime, _quadRenderer);
            _scatteringShader.End();

            // Both targets are unbound before GetTexture is called, so the textures are read after
            // rendering to them has finished.
            Engine.GraphicsDevice.SetRenderTarget(1, null);
            Engine.GraphicsDevice.SetRenderTarget(0, null);

            _mieTexture = _mieRenderTarget.GetTexture();
            _rayleighTexture = _rayleighRenderTarget.GetTexture();

            Engine.GraphicsDevice.DepthStencilBuffer = _oldDepthBuffer;
        }


        /// <summary>
        /// Builds two half-domes of radius 10. Each spans latitudes 0° to 100°, so it reaches 10°
        /// below the horizon. With _domeSize 32 there are 32 stacks and 16 longitudes, giving 512
        /// vertices and 930 triangles per half, or 1024 vertices and 5580 indices in total. Indices
        /// are short, so 2·stacks·tess, which is _domeSize², must stay at or below 32767, which
        /// holds for _domeSize up to 181.
        /// </summary>
        private void GenerateDome()
        {
            int tess = _domeSize / 2;
            int stacks = _domeSize;

            // get the dimensions of the dome
            _domeVertexSize = stacks * tess;
            _domeIndexSize = (stacks - 1) * (tess - 1) * 2;

            // we need two domes, so double the values
            _domeVertexSize *= 2;
            _domeIndexSize *= 2;

            _vertexDeclaration = new VertexDeclaration(Engine.GraphicsDevice, VertexPositionTexture.VertexElements);

            _domeVertexBuffer = new VertexPositionTexture[_domeVertexSize];

            int vertCounter = 0;

            // create the vertex position values on the dome where the camera will sit
            for (int i = 0; i < stacks; i++)
            {
                // For i = 0 the latitude is 0 (the zenith); for i = stacks − 1 it is 100° in
                // radians.
                double latitude = 100f * ((float)(i) / (stacks - 1)) * MathHelper.Pi / 180.0;

                // and move it appropriately from the equator around once
                for (int j = 0; j < tess; j++)
                {
                    // The first half sweeps longitude from 0 to π; the second, below, sweeps from
                    // 2π back down to π, so together they close the circle.
                    double longitude = ((float)(j) / (tess - 1)) * MathHelper.Pi;

                    // spherical to cartesian conversion
                    _domeVertexBuffer[vertCounter] = new VertexPositionTexture();
                    _domeVertexBuffer[vertCounter].Position.X = (float)(Math.Sin(latitude) * Math.Cos(longitude));
                    _domeVertexBuffer[vertCounter].Position.Y = (float)Math.Cos(latitude);
                    _domeVertexBuffer[vertCounter].Position.Z = (float)(Math.Sin(latitude) * Math.Sin(longitude));
                    _domeVertexBuffer[vertCounter].Position *= 10.0f;
                    // (i + 0.5) / stacks and (j + 0.5) / tess hit the centres of the cells in a
                    // stacks × tess grid.
                    _domeVertexBuffer[vertCounter].TextureCoordinate.X = (0.5f / (float)stacks) + ((float)i / (float)stacks);
                    _domeVertexBuffer[vertCounter].TextureCoordinate.Y = (0.5f / (float)tess) + ((float)j / (float)tess);
                    vertCounter++;
                }
            }

            // create the vertex position values on the dome where the camera is looking down
            for (int i = 0; i < stacks; i++)
            {
                double latitude = 100.0 * ((float)(i) / (stacks - 1)) * MathHelper.Pi / 180.0;

                // and move it appropriately from the equator around once
                for (int j = 0; j < tess; j++)
                {
                    // Runs the longitude backwards, which mirrors this half against the first.
                    double longitude = MathHelper.TwoPi - (((float)(j) / (tess - 1)) * MathHelper.Pi);

                    // spherical to cartesian conversion
                    _domeVertexBuffer[vertCounter] = new VertexPositionTexture();
                    _domeVertexBuffer[vertCounter].Position.X = (float)(Math.Sin(latitude) * Math.Cos(longitude));
                    _domeVertexBuffer[vertCounter].Position.Y = (float)Math.Cos(latitude);
                    _domeVertexBuffer[vertCounter].Position.Z = (float)(Math.Sin(latitude) * Math.Sin(longitude));
                    _domeVertexBuffer[vertCounter].Position *= 10.0f;
                    _domeVertexBuffer[vertCounter].TextureCoordinate.X = (0.5f / (float)stacks) + ((float)i / (float)stacks);
                    _domeVertexBuffer[vertCounter].TextureCoordinate.Y = (0.5f / (float)tess) + ((float)j / (float)tess);
                    vertCounter++;
                }
            }

            // create the index position values on the dome where the camera is looking down
            _domeIndexBuffer = new short[_domeIndexSize * 3];
            int faceCounter = 0;

            // first the top dome
            for (short i = 0; i < (stacks - 1); i++)
            {
                for (short j = 0; j < (tess - 1); j++)
                {
                    _domeIndexBuffer[faceCounter++] = (short)((i * tess) + j);
                    _domeIndexBuffer[faceCounter++] = (short)(((i + 1) * tess) + j);
                    _domeIndexBuffer[faceCounter++] = (short)(((i + 1) * tess) + (j + 1));
                    _domeIndexBuffer[faceCounter++] = (short)(((i + 1) * tess) + (j + 1));
                    _domeIndexBuffer[faceCounter++] = (short)((i * tess) + (j + 1));
                    _domeIndexBuffer[faceCounter++] = (short)((i * tess) + j);
                }
            }

            // then the bottom dome
            short bottomDomeOffset = (short)(tess * stacks);
            for (short i = 0; i < (stacks - 1); i++)
            {
                for (short j = 0; j < (tess - 1); j++)
                {
                    // The winding is reversed relative to the first half because that half's
                    // longitudes are mirrored. Draw also turns off culling.
                    _domeIndexBuffer[faceCounter++] = (short)(bottomDomeOffset + ((i) * tess) + j);
                    _domeIndexBuffer[faceCounter++] = (short)(bottomDomeOffset + ((i + 1) * tess) + (j + 1));
                    _domeIndexBuffer[faceCounter++] = (short)(bottomDomeOffset + ((i + 1) * tess) + (j));
                    _domeIndexBuffer[faceCounter++] = (short)(bottomDomeOffset + ((i) * tess) + (j + 1));
                    _domeIndexBuffer[faceCounter++] = (short)(bottomDomeOffset + ((i + 1) * tess) + (j + 1));
                    _domeIndexBuffer[faceCounter++] = (short)(bottomDomeOffset + ((i) * tess) + j);
                }
            }
        }

        /// <summary>
        /// A quad spanning −1 to 1 in the XY plane, with (0, 0) texture coordinates at its
        /// top-left. The moon, glow and clouds all reuse it.
        /// </summary>
        private void GenerateQuad()
        {
            this._quadVertexBuffer = //Buffer to store our vertices
            new VertexPositionTexture[]
            {
                new VertexPositionTexture(new Vector3(1, -1, 0), new Vector2(1, 1)),
                new VertexPositionTexture(new Vector3(-1, -1, 0), new Vector2(0, 1)),
                new VertexPositionTexture(new Vector3(-1, 1, 0), new Vector2(0, 0)),
                new VertexPositionTexture(new Vector3(1, 1, 0), new Vector2(1, 0))
            };

            this._quadIndexBuffer = new short[] { 0, 1, 2, 2, 3, 0 }; //Buffer telling the video card how the vertices are order to form triangles
        }

        /// <summary>
        /// Computes a per-channel attenuation for the scattering shader's three wavelengths. Each
        /// channel is the product of one exponential in λ⁴ and one in λ^−1.3, the second scaled by
        /// a turbidity term. Q is reused first for the angle term and then for each wavelength
        /// power.
        /// </summary>
        private Vector4 GetSunColor(float theta, int turbidity)
        {
            float tc = 0.04608365822050f * turbidity - 0.04586025928522f;

            float lam;
            float ext;
            float[] xyz = new float[3];
            float scale;
            float Q;
            double thetaDegrees = theta / Math.PI * 180.0;

            scale = (float)Math.Pow(93.885 - thetaDegrees, -1.253);

            Q = (float)scale;

            // Update passes −Theta, so this term is −cos Theta + 0.15·Q. For example, Theta = 0
            // gives about −1, every channel becomes 0, and the colour is (0, 0, 0, 1). Channels
            // are nonzero roughly when Theta lies between π/2 and 3π/2, the range where Draw gives
            // the stars, moon and glow zero intensity.
            scale = 1.0f / (((float)Math.Cos(theta + Math.PI)) + 0.15f * Q);

            float[] lamda = new float[3];
            lamda[0] = this._scatteringShader.Wavelength.X;
            lamda[1] = this._scatteringShader.Wavelength.Y;
            lamda[2] = this._scatteringShader.Wavelength.Z;

            for (int i = 0; i < 3; i++)
            {
                Q = (float)Math.Pow(lamda[i], 4.0f);
                lam = (float)Math.Exp(-scale * 0.008735f * Q);
                Q = (float)Math.Pow(lamda[i], -1.3f);

                if (scale < 0.0f)
                {
                    xyz[i] = 0.0f;
                }
                else
                {
                    ext = (float)Math.Exp(-scale * tc * Q);
                    xyz[i] = lam * ext;
                }
            }

            return new Vector4(xyz[0], xyz[1], xyz[2], 1.0f);
        }

        #region Implementation of IDrawable

        public override void Initialize()
        {
            // Both lookup targets are 128 × 64, single-level and half-float, and UnloadContent
            // disposes them.
            this._mieRenderTarget = new RenderTarget2D(Engine.GraphicsDevice, 128, 64, 1, SurfaceFormat.HalfVector4, MultiSampleType.None, 0);
            this._rayleighRenderTarget = new RenderTarget2D(Engine.GraphicsDevice, 128, 64, 1, SurfaceFormat.HalfVector4, MultiSampleType.None, 0);
        }

        /// <summary>
        /// Updates the sun direction and color of this instance.
        /// </summary>
        /// <param name="gameTime">An instance of <see cref="GameTime" />.</param>
        public override void Update(GameTime gameTime)
        {
            if (Enabled)
            {
                if (this.RealTime)
                {
                    int hoursInMinutes = DateTime.Now.Hour * 60 + DateTime.Now.Minute;
                    // Minutes since midnight times π/720. For example, 06:00 gives π/2, 12:00
                    // gives π and 18:00 gives 3π/2, so a day covers just under 2π.
                    this.Theta = ((hoursInMinutes * MathHelper.Pi)/12f)/60f;
                }

                this.LightDirection = this.GetLightDirection();
                // GetSunColor reads wavelengths from _scatteringShader, so LoadContent must have
                // run before the first enabled Update.
                this.SunColor = this.GetSunColor(-Theta, 2);

                base.Update(gameTime);
            }
        }

        /// <summary>
        /// Loads all of the <see cref="ContentManager"/> dependent assets for this component.
        /// </summary>
        public override void LoadContent()
        {
            _scatteringShader = new ScatteringShader();
            _texturedShader = new TexturedShader();
            _cloudsShader = new PerlinCloudsShader();

            // Kept so UpdateMieRayleighTextures can put it back after drawing offscreen.
            _oldDepthBuffer = Engine.GraphicsDevice.DepthStencilBuffer;
            // Matches the back buffer's size and depth format, with no multisampling, like the
            // render targets.
            _newDepthBuffer = new DepthStencilBuffer(Engine.GraphicsDevice, Engine.GraphicsDevice.PresentationParameters.BackBufferWidth, Engine.GraphicsDevice.PresentationParameters.BackBufferHeight, Engine.GraphicsDevice.DepthStencilBuffer.Format, MultiSampleType.None, 0);

            this._moonTexture = Engine.ContentManager.Load<Texture2D>("Textures/Skies/moon");
            this._glowTexture = Engine.ContentManager.Load<Texture2D>("Textures/Skies/moonglow");
            this._starfieldTexture = Engine.ContentManager.Load<Texture2D>("Textures/Skies/starfield");

            this._quadRenderer = new QuadRenderComponent();
            this._quadRenderer.LoadContent();

            // GenerateDome also creates _vertexDeclaration, which UnloadContent disposes.
            this.GenerateDome();
            this.GenerateQuad();
        }

        /// <summary>
        /// Unloads all of the <see cref="ContentManager"/> dependent assets for this component.
        /// </summary>
        public override void UnloadContent()
        {
            Engine.ContentManager.Unload("Textures/Skies/moon");
            Engine.ContentManager.Unload("Textures/Skies/moonglow");
            Engine.ContentManager.Unload("Textures/Skies/starfield");

            // These textures exist only after the first Draw has run, so they are skipped before
            // that.
            _mieTexture?.Dispose();
            _rayleighTexture?.Dispose();
            _mieRenderTarget.Dispose();
            _rayleighRenderTarget.Dispose();
            _vertexDeclaration.Dispose();
            // LoadContent makes a new depth buffer each time.
            _newDepthBuffer.Dispose();
        }

        /// <summary>
		/// Draws the sky dome, moon glow, moon and clouds of this instance.
		/// </summary>
		/// <param name="gameTime">An instance of <see cref="GameTime" />.</param>
		public override void Draw(GameTime gameTime) {
			if(Visible) {
                _scatteringShader.View = Camera.View;
                _scatteringShader.Projection = Camera.Projection;
                // The world matrix is only a translation, so the dome stays centred on the viewer
                // and is never reached by moving.
                _scatteringShader.World = Matrix.CreateTranslation(Camera.Position.X, Camera.Position.Y, Camera.Position.Z);

                // Recomputes on the first draw, when _mieTexture is still null, and on any exact
                // change of Theta or Phi. Otherwise the textures from the last recompute are
                // reused.
                if (_mieTexture == null || _previousPhi != Phi || _previousTheta != Theta)
                {
                    UpdateMieRayleighTextures(gameTime);
                }

                // Clears the current target, so anything drawn earlier in the frame is lost; the
                // sky has to be drawn first.
                Engine.GraphicsDevice.Clear(Color.CornflowerBlue);
                // With depth testing and writes off, the radius-10 dome and the layers after it
                // cannot hide scene geometry drawn later. They are switched back on below, but the
                // cull mode is left as None.
                Engine.GraphicsDevice.RenderState.DepthBufferEnable = false;
                Engine.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
                Engine.GraphicsDevice.RenderState.CullMode = CullMode.None;

                _scatteringShader.SetTechnique(ScatteringShader.Techniques.Render);
                _scatteringShader.Begin();
                _scatteringShader.MieTexture = _mieTexture;
                _scatteringShader.RayleighTexture = _rayleighTexture;
                _scatteringShader.SunDirection = LightDirection.Inverse();
                _scatteringShader.StarfieldTexture = _starfieldTexture;

                if (Theta < (Math.PI / 2) || Theta > (3 * Math.PI / 2))
                {
                    // Uses the same |cos Theta| rule as the moon and glow, so stars fade in as
                    // those do.
                    _scatteringShader.StarIntensity = (float)Math.Abs(Math.Sin(Theta + (MathHelper.PiOver2)));
                }
                else
                {
                    _scatteringShader.StarIntensity = 0;
                }

                // Passes the vertex count and the triangle count, not the index-array length.
                _scatteringShader.Render(_domeVertexBuffer, 0, this._domeVertexSize, _domeIndexBuffer, 0, this._domeIndexSize);
                _scatteringShader.End();

                // The order matters: each layer blends over the ones before it.
                this.DrawGlow();
                this.DrawMoon();
                this.DrawClouds(gameTime);

                Engine.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
                Engine.GraphicsDevice.RenderState.DepthBufferEnable = true;

                _previousTheta = Theta;
                _previousPhi = Phi;


                base.Draw(gameTime);
			}
		}

        #endregion
    }
}
