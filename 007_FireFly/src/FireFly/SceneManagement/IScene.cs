using Firefly.Collections;
using Firefly.Components;
using Firefly.Components.Cameras;
using Firefly.Components.Terrain;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Firefly.SceneManagement
{
    /// <summary>
    /// Models our concept of a scene. Our scenes define what cameras are in them, how many zones there are(see <see cref="IZone"/>)
    /// </summary>
    public interface IScene : IDrawableFireflyComponent
    {
        string Name { get; }
        Vector3 SunlightDirection { get; set; }

        SceneManager SceneManager { get; set; }
        List<ICamera> Cameras { get; }
        List<IZone> Zones { get; }
        /// <summary>
        /// The camera and zone currently chosen out of the Cameras and Zones lists.
        /// </summary>
        ICamera ActiveCamera { get; }
        IZone ActiveZone { get; }

        void Load();
        void Unload();
    }
}
