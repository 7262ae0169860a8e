using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System;

namespace Firefly.Shaders
{
    /// <summary>
    /// Defines the principle of a shader for us to pass around
    /// </summary>
    public interface IFireflyShader : IDisposable
    {
        Effect Effect { get; set; }

        /// <summary>
        /// Matrices passed to the effect on each draw.
        /// </summary>
        Matrix WorldViewMatrix { get; set; }
        Matrix ViewMatrix { get; set; }
        Matrix ProjectionMatrix { get; set; }
    }
}
