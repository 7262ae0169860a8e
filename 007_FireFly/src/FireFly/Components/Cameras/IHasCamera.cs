/*
 * Lets a type expose an ICamera that callers can read or replace.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Firefly.Components.Cameras
{
    public interface IHasCamera
    {
        ICamera Camera { get; set; }
    }
}
