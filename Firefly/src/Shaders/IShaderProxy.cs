/*
 * Wraps a named Effect with settable world, view and projection matrices and a Begin/End pair
 * around its use, and can be disposed.
 */
using Firefly.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Firefly.Shaders
{
    public interface IShaderProxy : IDisposable
    {
        string EffectName { get; }
        Effect Effect { get; }
        Matrix World { get; set; }
        Matrix View { get; set; }
        Matrix Projection { get; set; }

        void Begin();
        void End();
    }
}
