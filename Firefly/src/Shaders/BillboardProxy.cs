/*
 * Exposes three parameters of the wrapped effect as typed properties. Each getter reads the
 * current value from Effect.Parameters and each setter writes straight to it, so nothing is cached
 * and the names must match parameters the effect declares.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Firefly.Shaders
{
    /// <summary>
    /// Represents a shader proxy for working with a BillboardEffect.fx shader.
    /// </summary>
    public class BillboardProxy : ShaderProxyBase, IShaderProxy
    {
        public Vector3 CameraPosition
        {
            get { return Effect.Parameters["CameraPosition"].GetValueVector3(); }
            set { Effect.Parameters["CameraPosition"].SetValue(value); }
        }

        public Vector3 AllowedRotationDirection
        {
            get { return Effect.Parameters["AllowedRotationDirection"].GetValueVector3(); }
            set { Effect.Parameters["AllowedRotationDirection"].SetValue(value); }
        }

        public Texture2D BillboardTexture
        {
            get { return Effect.Parameters["BillboardTexture"].GetValueTexture2D(); }
            set { Effect.Parameters["BillboardTexture"].SetValue(value); }
        }
    }
}
