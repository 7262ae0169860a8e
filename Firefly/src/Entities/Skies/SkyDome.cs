/*
 * Renders a sky around the camera. A dome mesh is shaded by a scattering shader, and textured
 * quads for the glow, the moon and a large cloud plane are drawn over it. Update moves the sun
 * angles, taking them from the wall clock when RealTime is set, and derives the night fade _alpha
 * and the sunlight direction and color. Draw first renders the scattering shader into two small
 * render targets, then draws the dome with those textures, followed by glow, moon and clouds.
 * Settings come from SkyDomeProperties through the constructor or Load, and LoadContent must run
 * afterwards because it builds the meshes from _domeSize and creates the shader.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

using Firefly.Collections;

using Firefly.Components;
using Firefly.Components.Cameras;


using Firefly.Framework;

using Firefly.SceneManagement;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Firefly.Entities.Skies
{
    /// <summary>
    /// Represents an <see cref="ISkyDome"/> - an <see cref="ISky"/> implemented as a simulated dome encompassing a scene.
    /// </summary>
    public class SkyDome : EntityBase, ISkyDome, IReflectable, IRefractable
    {
        /// <summary>
        /// Construct a new <see cref="SkyDome"/>.
        /// </summary>
        public SkyDome()
        {

        }

        /// <summary>
        /// Resolution setting for the dome mesh: GenerateDome uses it as the vertices per ring and
        /// uses half of it as the ring count.
        /// </summary>
        protected int _domeSize;
        /// <summary>
        /// Total vertex count of both dome halves, filled in by GenerateDome and passed to the
        /// scattering shader as the vertex count.
        /// </summary>
        protected int _domeVertexSize;
        /// <summary>
        /// Total triangle count of both dome halves, not the index count; the index array holds
        /// three times this many entries.
        /// </summary>
        protected int _domeIndexSize;

        /// <summary>
        /// Dome vertices. The first half are the vertices of one half sweep, and the second half
        /// are those of the mirrored sweep.
        /// </summary>
        protected VertexPositionTexture[] _domeVertexBuffer;
        /// <summary>
        /// Unit quad in the XY plane, reused for the glow, the moon and the clouds, each placed by
        /// its own world matrix.
        /// </summary>
        protected VertexPositionTexture[] _quadVertexBuffer;

        /// <summary>
        /// Triangle list over _domeVertexBuffer, stored as short, so every vertex index must fit in
        /// a short.
        /// </summary>
        protected short[] _domeIndexBuffer;
        protected short[] _quadIndexBuffer;

        /// <summary>
        /// Created in GenerateDome from the graphics device and disposed in Dispose.
        /// </summary>
        protected VertexDeclaration _vertexDeclaration;

        /// <summary>
        /// Obtained from the engine's service manager in LoadContent and handed to the scattering
        /// shader for its update pass.
        /// </summary>
        protected QuadRenderer _quadRenderer;

        /// <summary>
        /// Texture taken from _mieRenderTarget after each update pass; it stays null until the
        /// first Draw that updates the scattering.
        /// </summary>
        protected Texture2D _mieTexture;
        protected Texture2D _rayleighTexture;

        protected Texture2D _moonTexture;
        protected Texture2D _glowTexture;

        /// <summary>
        /// Night factor set in Update. It is 1 when Theta is 0, falls to 0 at Theta of pi/2, and
        /// stays 0 until 3pi/2. It sets the moon and glow opacity and the star intensity.
        /// </summary>
        protected float _alpha;

        /// <summary>
        /// Both targets are 128x64 HalfVector4 surfaces created in Initialize; the update pass
        /// writes Rayleigh to slot 0 and Mie to slot 1 in a single draw.
        /// </summary>
        protected RenderTarget2D _mieRenderTarget;
        protected RenderTarget2D _rayleighRenderTarget;

        /// <summary>
        /// Depth buffer captured in LoadContent and restored after every scattering update pass.
        /// </summary>
        protected DepthStencilBuffer _oldDepthBuffer;
        /// <summary>
        /// Back-buffer-sized depth buffer without multisampling, bound only while the scattering
        /// targets are being rendered.
        /// </summary>
        protected DepthStencilBuffer _newDepthBuffer;

        /// <summary>
        /// Properties of the <see cref="SkyDome"/>.
        /// </summary>
        public SkyDomeProperties Properties { get; set; }
        
        /// <summary>
        /// <see cref="CompositeSkyDomeShader"/> of the <see cref="SkyDome"/>.
        /// </summary>
        public CompositeSkyDomeShader Shader { get; protected set; }

        /// <summary>
        /// Theta (angular height) of the sun in radians.
        /// </summary>
        public float Theta { get; set; }

        /// <summary>
        /// Phi (angular position) of the sun in radians.
        /// </summary>
        public float Phi { get; set; }

        /// <summary>
        /// Whether the <see cref="SkyDome"/> follows the time of day in real time.
        /// </summary>
        public bool RealTime { get; set; }

        /// <summary>
        /// Unit vector of sunlight direction.
        /// </summary>
        public Vector3 SunlightDirection { get; protected set; }

        /// <summary>
        /// Color of sunlight.
        /// </summary>
        public Vector4 SunlightColor { get; protected set; }

        /// <summary>
        /// Color of the sky in fog.
        /// </summary>
        public Vector3 FogColor { get; protected set; }

        /// <summary>
        /// Density of the fog.
        /// </summary>
        public float FogDensity { get; protected set; }

        /* Constructors */
        
        /// <summary>
        /// Construct a <see cref="SkyDome"/> with the given <see cref="SkyDomeProperties"/>.
        /// </summary>
        /// <param name="properties"><see cref="SkyDomeProperties"/> of the <see cref="SkyDome"/>.</param>
        public SkyDome(SkyDomeProperties properties)
        {
            // The live fields below copy their start values from the properties, in the same way
            // as Load does; later changes to Properties do not reach these fields.
            Properties = properties;

            RealTime = Properties.RealTime;

            Theta = Properties.Theta;
            Phi = Properties.Phi;

            // Only stored here; the dome mesh is built from it later, in LoadContent.
            _domeSize = Properties.DomeSize;

            SunlightDirection = Properties.SunlightDirection;

            FogDensity = Properties.FogDensity;
            FogColor = Properties.FogColor;
        }

        /* Methods */

        /// <summary>
        /// Create a rotation matrix along X for the sky based on the sun.
        /// </summary>
        /// <param name="multiplier">Multiplier for rotated sunlight direction, to determine magnitude of rotation.</param>
        private Matrix CreateRotationX(int multiplier)
        {
            // Orients the quad by the sun angles, pushes it out along SunlightDirection by the
            // multiplier, and then moves it with the camera. The moon uses 15 and the glow uses 5,
            // so the moon quad sits farther out along that direction.
            return Matrix.CreateRotationX(Theta + (float)Math.PI / 2) *
                        Matrix.CreateRotationY( -Phi + (float)Math.PI / 2) *
                        Matrix.CreateTranslation(SunlightDirection.X * multiplier, SunlightDirection.Y * multiplier, SunlightDirection.Z * multiplier) *
                        Matrix.CreateTranslation(Camera.Position.X, Camera.Position.Y, Camera.Position.Z);
        }

        /// <summary>
        /// Draw the moon texture onto the scene.
        /// </summary>
        private void DrawMoon()
        {
            // Standard alpha blending, so the texture's alpha, scaled by _alpha, sets how much of
            // the sky shows through.
            Engine.Instance.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            Engine.Instance.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            Engine.Instance.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;


            Shader.TexturedShader.World = CreateRotationX(15);
            Shader.TexturedShader.View = Camera.View;
            Shader.TexturedShader.Projection = Camera.Projection;
            Shader.TexturedShader.Texture = _moonTexture;
            // At Theta of 0 this is 1 and the moon is fully opaque. During the day _alpha is 0, so
            // the moon fades out.
            Shader.TexturedShader.Alpha = _alpha;

            Shader.TexturedShader.Begin();
            // Four vertices and two triangles from the shared quad buffers.
            Shader.TexturedShader.Render(_quadVertexBuffer, 0, 4, _quadIndexBuffer, 0, 2);
            Shader.TexturedShader.End();

            // Only blending is switched off again; the blend factors set above stay on the device.
            Engine.Instance.GraphicsDevice.RenderState.AlphaBlendEnable = false;
        }

        /// <summary>
        /// Draw the glow texture onto the scene.
        /// </summary>
        private void DrawGlow()
        {
            Engine.Instance.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            Engine.Instance.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            Engine.Instance.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;

            // The multiplier of 5 keeps the glow nearer the camera than the moon, which uses 15,
            // along the same sun direction.
            Shader.TexturedShader.World = CreateRotationX(5);
            Shader.TexturedShader.View = Camera.View;
            Shader.TexturedShader.Projection = Camera.Projection;
            Shader.TexturedShader.Texture = _glowTexture;
            Shader.TexturedShader.Alpha = _alpha;

            Shader.TexturedShader.Begin();
            Shader.TexturedShader.Render(_quadVertexBuffer, 0, 4, _quadIndexBuffer, 0, 2);
            Shader.TexturedShader.End();

            Engine.Instance.GraphicsDevice.RenderState.AlphaBlendEnable = false;
        }

        /// <summary>
        /// Draw the cloud texture onto the scene.
        /// </summary>
        /// <param name="gameTime">Information about the elapsed game time.</param>
        private void DrawClouds(GameTime gameTime)
        {
            Engine.Instance.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            // With One as the source factor and InverseSourceAlpha as the destination factor, the
            // cloud shader's color is added unscaled, and its alpha only decides how much of the
            // sky behind stays visible.
            Engine.Instance.GraphicsDevice.RenderState.SourceBlend = Blend.One;
            Engine.Instance.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;

            PerlinCloudsShader shader = Shader.CloudsShader;

            shader.Begin();
            // Scales the quad to 10000 and shifts it to z = -900. Rotating by pi/2 about X turns
            // that into a horizontal plane 900 units above the origin, and the last translation
            // keeps the plane centred over the camera.
            shader.World = Matrix.CreateScale(10000) * Matrix.CreateTranslation(new Vector3(0, 0, -900)) * Matrix.CreateRotationX(MathHelper.PiOver2) * Matrix.CreateTranslation(Camera.Position.X, Camera.Position.Y, Camera.Position.Z);
            shader.View = Camera.View;
            shader.Projection = Camera.Projection;
            // Total game time drives the cloud motion, so the clouds keep moving even when Update
            // is disabled.
            shader.Time = (float)gameTime.TotalGameTime.TotalSeconds;
            // The colour from the last Update tints the clouds; at night it is black, for example
            // (0,0,0,1) when Theta is 0.
            shader.SunlightColor = SunlightColor;
            shader.Render(_quadVertexBuffer, 0, 4, _quadIndexBuffer, 0, 2);
            shader.End();

            Engine.Instance.GraphicsDevice.RenderState.AlphaBlendEnable = false;
        }

        /// <summary>
        /// Update mie and rayleigh textures.
        /// </summary>
        /// <param name="gameTime"> Information about the elapsed game time.</param>
        private void UpdateMieRayleighTextures(GameTime gameTime)
        {
            // The scattering targets are rendered with this separate depth buffer instead of the
            // device's current one, which is restored at the end.
            Engine.Instance.GraphicsDevice.DepthStencilBuffer = _newDepthBuffer;

            // Slot 0 receives Rayleigh and slot 1 receives Mie. The scattering update pass fills
            // both targets in a single draw through _quadRenderer.
            Engine.Instance.GraphicsDevice.SetRenderTarget(0, _rayleighRenderTarget);
            Engine.Instance.GraphicsDevice.SetRenderTarget(1, _mieRenderTarget);

            Shader.ScatteringShader.SetTechnique(ScatteringShader.Techniques.Update);
            Shader.ScatteringShader.Begin();
            // The shader is given the sun direction reversed.
            Shader.ScatteringShader.SunlightDirection = SunlightDirection.Inverse();
            Shader.ScatteringShader.Render(gameTime, _quadRenderer);

            Shader.ScatteringShader.End();

            // Targets are unbound from the highest slot down. Setting slot 0 to null brings back
            // the back buffer before the textures are read.
            Engine.Instance.GraphicsDevice.SetRenderTarget(1, null);
            Engine.Instance.GraphicsDevice.SetRenderTarget(0, null);
            // The textures are fetched only after unbinding, and they replace the fields each time
            // this method runs.
            _mieTexture = _mieRenderTarget.GetTexture();
            _rayleighTexture = _rayleighRenderTarget.GetTexture();

            Engine.Instance.GraphicsDevice.DepthStencilBuffer = _oldDepthBuffer;
        }
        
        /// <summary>
        /// Generate values for the dome vertex and index buffers.
        /// </summary>
        private void GenerateDome()
        {
            int verticesCounter = 0;

            // For example, a DomeSize of 32 gives 16 rings of 32 vertices each. That is 512
            // vertices and 930 triangles per half, and 1024 vertices and 1860 triangles in all.
            // DomeSize must be at least 4 so that neither ringCount - 1 nor vertexCountPerRing - 1
            // is zero.
            int ringCount = _domeSize / 2;
            int vertexCountPerRing = _domeSize;

            _domeVertexSize = vertexCountPerRing * ringCount;
            _domeIndexSize = (vertexCountPerRing - 1) * (ringCount - 1) * 2;

            // Doubled because the dome is built as two mirrored half sweeps that share the same
            // grid layout.
            _domeVertexSize *= 2;
            _domeIndexSize *= 2;

            _vertexDeclaration = new VertexDeclaration(Engine.Instance.GraphicsDevice, VertexPositionTexture.VertexElements);

            _domeVertexBuffer = new VertexPositionTexture[_domeVertexSize];

            // Vertices are stored with j as the outer loop, so the vertex for column j and ring i
            // sits at j * ringCount + i. The index loops below rely on this layout.
            for (int j = 0; j < vertexCountPerRing; j++)
            {
                // The angle from straight up goes from 0 to 100 degrees. The last column therefore
                // dips a little below the horizon (Y = cos 100°, about -0.17), so no gap shows at
                // the edge.
                double horizonAngle = 100f * (((float)j) / (vertexCountPerRing - 1)) * MathHelper.Pi / 180.0;
                for (int i = 0; i < ringCount; i++)
                {
                    // This half sweeps the azimuth from 0 to pi.
                    double angle = MathHelper.Pi * i / (ringCount - 1);

                    _domeVertexBuffer[verticesCounter] = new VertexPositionTexture();
                    _domeVertexBuffer[verticesCounter].Position.X = (float)(Math.Sin(horizonAngle) * Math.Cos(angle));
                    _domeVertexBuffer[verticesCounter].Position.Y = (float)Math.Cos(horizonAngle);
                    _domeVertexBuffer[verticesCounter].Position.Z = (float)(Math.Sin(horizonAngle) * Math.Sin(angle));
                    // The unit-sphere point is scaled to radius 10. Draw centres the dome on the
                    // camera and turns off depth testing, so its small size does not affect what
                    // it hides.
                    _domeVertexBuffer[verticesCounter].Position *= 10;
                    // Each coordinate lands on a texel centre of the scattering textures. With 32
                    // columns, column j maps to (j + 0.5) / 32.
                    _domeVertexBuffer[verticesCounter].TextureCoordinate.X = 0.5f / vertexCountPerRing + (float)j / vertexCountPerRing;
                    _domeVertexBuffer[verticesCounter].TextureCoordinate.Y = 0.5f / ringCount + (float)i / ringCount;

                    verticesCounter++;
                }
            }

            for (int j = 0; j < vertexCountPerRing; j++)
            {
                double horizonAngle = 100.0 * ((float)j / (float)(vertexCountPerRing - 1)) * MathHelper.Pi / 180.0;
                for (int i = 0; i < ringCount; i++)
                {
                    // The mirrored half runs from 2pi down to pi. Together the two halves close
                    // the full circle, and they share the same texture coordinates.
                    double angle = (double)MathHelper.TwoPi - MathHelper.Pi * i / (ringCount - 1);

                    _domeVertexBuffer[verticesCounter] = new VertexPositionTexture();
                    _domeVertexBuffer[verticesCounter].Position.X = (float)(Math.Sin(horizonAngle) * Math.Cos(angle));
                    _domeVertexBuffer[verticesCounter].Position.Y = (float)Math.Cos(horizonAngle);
                    _domeVertexBuffer[verticesCounter].Position.Z = (float)(Math.Sin(horizonAngle) * Math.Sin(angle));
                    _domeVertexBuffer[verticesCounter].Position *= 10;
                    _domeVertexBuffer[verticesCounter].TextureCoordinate.X = 0.5f / vertexCountPerRing + (float)j / vertexCountPerRing;
                    _domeVertexBuffer[verticesCounter].TextureCoordinate.Y = 0.5f / ringCount + (float)i / ringCount;

                    verticesCounter++;
                }
            }

            // Three indices per triangle; _domeIndexSize already counts the triangles of both
            // halves.
            _domeIndexBuffer = new short[_domeIndexSize * 3];

            int indicesCounter = 0;

            for (short i = 0; i < vertexCountPerRing - 1; i++)
            {
                for (short j = 0; j < ringCount - 1; j++)
                {
                    // Each grid cell gives two triangles that share the diagonal from vertex (i,
                    // j) to vertex (i + 1, j + 1).
                    _domeIndexBuffer[indicesCounter++] = (short)(i * ringCount + j);
                    _domeIndexBuffer[indicesCounter++] = (short)((i + 1) * ringCount + j);
                    _domeIndexBuffer[indicesCounter++] = (short)((i + 1) * ringCount + j + 1);


                    _domeIndexBuffer[indicesCounter++] = (short)((i + 1) * ringCount + j + 1);
                    _domeIndexBuffer[indicesCounter++] = (short)(i * ringCount + j + 1);
                    _domeIndexBuffer[indicesCounter++] = (short)(i * ringCount + j);
                }
            }

            // The mirrored half starts right after the first half's vertices. Its triangles are
            // wound the other way, so that it faces the same way as the first half.
            short offset = (short)(ringCount * vertexCountPerRing);
            for (short i = 0; i < vertexCountPerRing - 1; i++)
            {
                for (short j = 0; j < ringCount - 1; j++)
                {
                    _domeIndexBuffer[indicesCounter++] = (short)(offset + i * ringCount + j);
                    _domeIndexBuffer[indicesCounter++] = (short)(offset + (i + 1) * ringCount + j + 1);
                    _domeIndexBuffer[indicesCounter++] = (short)(offset + (i + 1) * ringCount + j);

                    _domeIndexBuffer[indicesCounter++] = (short)(offset + i * ringCount + j + 1);
                    _domeIndexBuffer[indicesCounter++] = (short)(offset + (i + 1) * ringCount + j + 1);
                    _domeIndexBuffer[indicesCounter++] = (short)(offset + i * ringCount + j);
                }
            }
        }

        /// <summary>
        /// Generate values for the quad vertex and index buffers.
        /// </summary>
        private void GenerateQuad()
        {
            // Positions span -1 to 1 in X and Y, with texture V flipped so the top of the image is
            // at y = 1. The six indices form the two triangles 0-1-2 and 2-3-0.
            _quadVertexBuffer = new VertexPositionTexture[(4)]
            {
				new VertexPositionTexture(new Vector3(1,-1, 0), new Vector2(1, 1)),
				new VertexPositionTexture(new Vector3(-1, -1, 0), new Vector2(0, 1)),
				new VertexPositionTexture(new Vector3(-1, 1, 0), new Vector2(0, 0)),
				new VertexPositionTexture(new Vector3(1, 1, 0), new Vector2(1, 0))
            };

            _quadIndexBuffer = new short[] { 0, 1, 2, 2, 3, 0 };
        }

        /// <summary>
        /// Get the direction of sunlight.
        /// </summary>
        /// <returns>Vector3 of the sunlight's direction.</returns>
        private Vector3 GetSunlightDirection()
        {
            // Spherical coordinates with Theta measured from +Y, so the result is already unit
            // length. Theta of 0 points straight up, and Theta of pi/2 with Phi of 0 gives (1, 0,
            // 0).
            float y = (float)(Math.Cos(Theta));
            float x = (float)(Math.Sin(Theta) * Math.Cos(Phi));
            float z = (float)(Math.Sin(Theta) * Math.Sin(Phi));

            return new Vector3(x, y, z);
        }

        /// <summary>
        /// Get the color of the sun, for a particular point in the scene.
        /// </summary>
        /// <param name="theta">Angle of the sun (in radians).</param>
        /// <param name="turbidity">Turbidity of the atmosphere.</param>
        private Vector4 GetSunlightColor(float theta, int turbidity)
        {
            // Grows linearly with turbidity; Update always passes 2.
            float attenuationFactor = 0.04608365822050f * turbidity - 0.04586025928522f;
            // Adding pi flips the cosine: cosZenithAngle equals -cos(theta).
            double zenithAngle = theta + Math.PI;
            float cosZenithAngle = (float)Math.Cos(zenithAngle);
            double degrees = theta / Math.PI * 180;
            // For theta of 0 this is 93.885 to the power -1.253, about 0.0034. The sign of the
            // divisor therefore depends almost entirely on cosZenithAngle.
            float extinction = (float)Math.Pow(93.885 - degrees, -1.253);
            // This value is negative whenever the sun is below the horizon. With theta of 0, the
            // denominator is about -1 + 0.0005, so every channel below comes out 0.
            float divisor = 1f / (cosZenithAngle + 0.15f * extinction);
            float redScatteringCoefficient = 1.3f;
            float[] components = new float[3];
            float[] wavelength = new float[3];
            // Reads the shader's wavelengths, so this method needs the Shader created in
            // LoadContent.
            wavelength[0] = Shader.ScatteringShader.Wavelength.X;
            wavelength[1] = Shader.ScatteringShader.Wavelength.Y;
            wavelength[2] = Shader.ScatteringShader.Wavelength.Z;
            for (int index = 0; index < 3; ++index)
            {
                float k = (float)Math.Pow(wavelength[index], 4);
                float scatteringExtinction = (float)Math.Exp(-divisor * 0.008735f * k);
                // The earlier extinction value is no longer needed once divisor is computed, so
                // the variable now holds this channel's wavelength to the power -1.3.
                extinction = (float)Math.Pow(wavelength[index], -redScatteringCoefficient);
                if (divisor < 0)
                {
                    components[index] = 0f;
                }
                else
                {
                    float rayleighExtinction = (float)Math.Exp(-divisor * attenuationFactor * extinction);
                    components[index] = scatteringExtinction * rayleighExtinction;
                }
            }

            // The alpha of the result is always 1; only RGB varies with the sun angle.
            return new Vector4(components[0], components[1], components[2], 1f);
        }

        /// <summary>
        /// Draw the skydome with the given properties.
        /// </summary>
        /// <param name="gameTime">Information about the elapsed game time.</param>
        /// <param name="updateMieRayleigh">Whether the <see cref="SkyDome"/> should call <see cref="SkyDome.UpdateMieRayleighTextures"/> in its <see cref="Draw"/>.</param>
        private void Draw(GameTime gameTime, bool updateMieRayleigh)
        {
            // When not Visible, nothing is drawn and the scattering textures are not refreshed.
            if (Visible)
            {
                if (updateMieRayleigh)
                    UpdateMieRayleighTextures(gameTime);

                // With depth off, the dome, glow, moon and clouds never hide scene geometry and
                // write no depth, so the sky stays behind whatever is drawn into depth afterwards.
                // Culling is off because the dome is seen from inside.
                Engine.Instance.GraphicsDevice.RenderState.DepthBufferEnable = false;
                Engine.Instance.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
                Engine.Instance.GraphicsDevice.RenderState.CullMode = CullMode.None;

                Shader.ScatteringShader.View = Camera.View;
                Shader.ScatteringShader.Projection = Camera.Projection;
                // The dome only follows the camera's position and does not rotate, so the sky
                // never gets closer as the camera moves.
                Shader.ScatteringShader.World = Matrix.CreateTranslation(Camera.Position.X, Camera.Position.Y, Camera.Position.Z);
                Shader.ScatteringShader.SetTechnique(ScatteringShader.Techniques.Render);
                Shader.ScatteringShader.SunlightDirection = SunlightDirection.Inverse();
                Shader.ScatteringShader.StarIntensity = _alpha;

                Shader.ScatteringShader.Begin();
                Shader.ScatteringShader.MieTexture = _mieTexture;
                Shader.ScatteringShader.RayleighTexture = _rayleighTexture;
                // Uses the Mie and Rayleigh textures from the latest update pass. When
                // updateMieRayleigh is false, they are the ones left by an earlier Draw.
                Shader.ScatteringShader.Render(_domeVertexBuffer, 0, _domeVertexSize, _domeIndexBuffer, 0, _domeIndexSize);
                Shader.ScatteringShader.End();

                // Drawn after the dome so that each layer blends over it: the glow, then the moon,
                // then the clouds on top.
                DrawGlow();
                DrawMoon();
                DrawClouds(gameTime);

                // Depth testing and writing are switched back on for the rest of the scene; the
                // cull mode stays at None.
                Engine.Instance.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
                Engine.Instance.GraphicsDevice.RenderState.DepthBufferEnable = true;

                base.Draw(gameTime);
            }
        }

        /* IEntity Methods */

        /// <summary>
        /// Initialize the <see cref="SkyDome"/> with a given parent <see cref="IEntity"/>.
        /// </summary>
        /// <param name="parentEntity">Parent <see cref="IEntity"/> of the <see cref="SkyDome"/>.</param>
        /// <param name="parentScene">The parent <see cref="SceneManagement.IScene"/> of the <see cref="SkyDome"/>.</param>
        public override void Initialize(IEntity parentEntity, IScene parentScene)
        {
            // Both scattering targets are 128x64, so the dome's texture coordinates sample a fixed
            // low-resolution table whatever the DomeSize.
            _mieRenderTarget = new RenderTarget2D(Engine.Instance.GraphicsDevice, 128, 64, 1, SurfaceFormat.HalfVector4, MultiSampleType.None, 0);
            _rayleighRenderTarget = new RenderTarget2D(Engine.Instance.GraphicsDevice, 128, 64, 1, SurfaceFormat.HalfVector4, MultiSampleType.None, 0);

            base.Initialize(parentEntity, parentScene);
        }

        /// <summary>
        /// Draw the reflection.
        /// </summary>
        /// <param name="gameTime"> Information about the elapsed game time.</param>
        /// <param name="world">World space.</param>
        public void DrawReflection(GameTime gameTime, Matrix world)
        {
            if (Visible)
            {
                // Only the glow, moon and clouds are drawn here, without the scattering dome or a
                // depth-state change.
                DrawGlow();
                DrawMoon();
                DrawClouds(gameTime);

                base.Draw(gameTime);
            }
        }

        /// <summary>
        /// Draw the refraction.
        /// </summary>
        /// <param name="gameTime"> Information about the elapsed game time.</param>
        public void DrawRefraction(GameTime gameTime)
        {
            // Passes false, so the refraction pass reuses the scattering textures from the last
            // normal Draw instead of rendering them again.
            Draw(gameTime, false);
        }

        /// <summary>
        /// Update the <see cref="SkyDome"/>.
        /// </summary>
        /// <param name="gameTime">Information about the elapsed game time.</param>
        public override void Update(GameTime gameTime)
        {
            // While disabled, the sun angles, _alpha and the sunlight direction and color keep
            // their last values.
            if (Enabled)
            {
                if (RealTime)
                {
                    // Minutes since local midnight map onto a full turn per day. For example,
                    // 18:00 gives 1080 minutes and 1080 * pi / 720 = 1.5pi. Noon gives pi, and
                    // midnight gives 0.
                    int totalMinutes = DateTime.Now.Hour * 60 + DateTime.Now.Minute;
                    Theta = totalMinutes * (float)Math.PI / 12 / 60;
                }

                // _alpha equals |cos Theta| within a quarter turn of Theta = 0. For example, Theta
                // of pi/3 gives 0.5. Outside that range it is 0.
                if (Theta < Math.PI / 2 || Theta > 3 * Math.PI / 2)
                {
                    _alpha = (float)Math.Abs(Math.Sin(Theta + (float)(Math.PI / 2)));
                } else _alpha = 0;

                SunlightDirection = GetSunlightDirection();
                SunlightDirection.Normalize();

                // Theta is negated before the call; at real-time noon, -pi gives a cosZenithAngle
                // of 1 and a lit colour.
                SunlightColor = GetSunlightColor(-Theta, 2);

                base.Update(gameTime);
            }
        }

        /// <summary>
        /// Draw the <see cref="SkyDome"/>.
        /// </summary>
        /// <param name="gameTime">Information about the elapsed game time.</param>
        public override void Draw(GameTime gameTime)
        {
            // The normal pass refreshes the scattering textures before drawing the dome.
            Draw(gameTime, true);
        }

        /// <summary>
        /// Loads the <see cref="SkyDome"/> content.
        /// </summary>
        public override void LoadContent()
        {
            // This is captured at load time, and every scattering update puts it back, so a depth
            // buffer swapped in later by other code would be replaced after each update pass.
            _oldDepthBuffer = Engine.Instance.GraphicsDevice.DepthStencilBuffer;

            _newDepthBuffer = new DepthStencilBuffer(Engine.Instance.GraphicsDevice, Engine.Instance.GraphicsDevice.PresentationParameters.BackBufferWidth, Engine.Instance.GraphicsDevice.PresentationParameters.BackBufferHeight, Engine.Instance.GraphicsDevice.DepthStencilBuffer.Format, MultiSampleType.None, 0);

            // The same "Textures/Skies/" keys are used in UnloadContent, so the texture names in
            // Properties must not change between loading and unloading.
            _moonTexture = Engine.Instance.ContentManager.Load<Texture2D>("Textures/Skies/" + Properties.MoonTexture);
            _glowTexture = Engine.Instance.ContentManager.Load<Texture2D>("Textures/Skies/" + Properties.GlowTexture);

            // The shader is created here, so Update, which reads the shader's wavelengths, must
            // not run before LoadContent.
            Shader = new CompositeSkyDomeShader();
            Shader.ScatteringShader.StarfieldTexture = Engine.Instance.ContentManager.Load<Texture2D>("Textures/Skies/" + Properties.StarfieldTexture);
            Shader.ScatteringShader.Wavelength = Properties.Wavelength;
            Shader.ScatteringShader.Exposure = Properties.Exposure;
            Shader.ScatteringShader.NumberOfSamples = Properties.NumberOfSamples;

            Shader.CloudsShader.CloudCover = Properties.CloudCover;
            Shader.CloudsShader.CloudSharpness = Properties.CloudSharpness;
            Shader.CloudsShader.InverseCloudVelocity = Properties.InverseCloudVelocity;
            Shader.CloudsShader.NumberOfTiles = Properties.NumberOfTiles;

            _quadRenderer = Engine.Instance.ServiceManager.GetService<QuadRenderer>();

            // Both meshes are built last, from the _domeSize set by the constructor or by Load.
            GenerateDome();
            GenerateQuad();
        }

        /// <summary>
        /// Unloads the <see cref="SkyDome"/>'s content.
        /// </summary>
        public override void UnloadContent()
        {
            // Once the object is marked Disposed, the textures are not unloaded a second time.
            if (!Disposed)
            {
                Engine.Instance.ContentManager.Unload("Textures/Skies/" + Properties.MoonTexture);
                Engine.Instance.ContentManager.Unload("Textures/Skies/" + Properties.GlowTexture);
                Engine.Instance.ContentManager.Unload("Textures/Skies/" + Properties.StarfieldTexture);
            }
        }

        /// <summary>
        /// Load a <see cref="SkyDome"/> from a <see cref="XElement"/>.
        /// </summary>
        /// <param name="element"><see cref="XElement"/> to load.</param>
        public override void Load(XElement element)
        {
            // Elements without a SubType of "SkyDome" are ignored and leave the current settings
            // untouched.
            if (element != null && element.Attribute("SubType") != null && element.Attribute("SubType").Value == "SkyDome")
            {
                Properties = new SkyDomeProperties();

                // Every child read below must be present, because Element returns null for a
                // missing child and reading .Value then throws. Numbers are written with a dot
                // for decimals, whatever the culture.
                Properties.CloudCover = float.Parse(element.Element("CloudCover").Value, CultureInfo.InvariantCulture);
                Properties.CloudSharpness = float.Parse(element.Element("CloudSharpness").Value, CultureInfo.InvariantCulture);
                // int.Parse and bool.Parse are given no culture, unlike the float values.
                Properties.DomeSize = int.Parse(element.Element("DomeSize").Value);
                Properties.Exposure = float.Parse(element.Element("Exposure").Value, CultureInfo.InvariantCulture);
                Properties.GlowTexture = element.Element("GlowTexture").Value;
                Properties.InverseCloudVelocity = float.Parse(element.Element("InverseCloudVelocity").Value, CultureInfo.InvariantCulture);
                Properties.MoonTexture = element.Element("MoonTexture").Value;
                Properties.NumberOfSamples = int.Parse(element.Element("NumberOfSamples").Value);
                Properties.NumberOfTiles = float.Parse(element.Element("NumberOfTiles").Value, CultureInfo.InvariantCulture);
                Properties.RealTime = bool.Parse(element.Element("RealTime").Value);
                Properties.StarfieldTexture = element.Element("StarfieldTexture").Value;
                Properties.SunlightDirection = Vector3.Zero.Parse(element.Element("SunlightDirection").Value);
                Properties.Wavelength = Vector3.Zero.Parse(element.Element("Wavelength").Value);

                Properties.FogDensity = float.Parse(element.Element("FogDensity").Value, CultureInfo.InvariantCulture);
                Properties.FogColor = Vector3.Zero.Parse(element.Element("FogColor").Value);

                Properties.Theta = float.Parse(element.Element("Theta").Value, CultureInfo.InvariantCulture);
                Properties.Phi = float.Parse(element.Element("Phi").Value, CultureInfo.InvariantCulture);

                // These fields are copied exactly as in the constructor. A new DomeSize only takes
                // effect when LoadContent builds the dome again.
                RealTime = Properties.RealTime;

                Theta = Properties.Theta;
                Phi = Properties.Phi;

                _domeSize = Properties.DomeSize;

                SunlightDirection = Properties.SunlightDirection;

                FogDensity = Properties.FogDensity;
                FogColor = Properties.FogColor;
            }
        }

        /// <summary>
        /// Convert and save a <see cref="SkyDome"/> to an <see cref="XElement"/>.
        /// </summary>
        /// <returns><see cref="XElement"/> that was saved.</returns>
        public override XElement Save()
        {
            return null;
        }

        /// <summary>
        /// Dispose the <see cref="SkyDome"/> and its associated resources.
        /// </summary>
        /// <param name="disposing">Whether to release managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Content is unloaded before the textures, targets and shader are disposed. The
                // scattering textures exist only once the sky has been drawn.
                UnloadContent();
                _mieTexture?.Dispose();
                _rayleighTexture?.Dispose();
                _mieRenderTarget.Dispose();
                _rayleighRenderTarget.Dispose();
                _vertexDeclaration.Dispose();
                _moonTexture.Dispose();
                _glowTexture.Dispose();
                _newDepthBuffer.Dispose();
                Shader.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
