/*
 * Describes a scene as a drawable, updateable collection of zones that holds components, cameras,
 * terrain, sky and lighting vectors and links back to its scene manager. Load and Unload bracket
 * its lifetime.
 */
using System.Collections.Generic;
using Firefly.Collections;
using Firefly.Components;
using Firefly.Components.Cameras;
using Firefly.Entities.Skies;
using Firefly.Entities.Terrain.GeoMipMap;
using Firefly.Framework;
using Microsoft.Xna.Framework;

namespace Firefly.SceneManagement
{
    /// <summary>
    /// The qualified name is needed because Microsoft.Xna.Framework, also imported here, has its
    /// own IDrawable.
    /// </summary>
    public interface IScene : Firefly.Framework.IDrawable, IUpdateableCollection<IZone>
    {
        EntityParser EntityParser { get; set; }
        string ID { get; }
        SceneManager SceneManager { get; set; }

        List<IComponent> Components { get; set; }
        List<ICamera> Cameras { get; }
        ICamera ActiveCamera { get; }

        IZone ActiveZone { get; }

        IGeoMipMap Terrain { get; set; }
        ISky Sky { get; set; }

        Vector3 LightDirection { get; set; }
        Vector3 AmbientLightColor { get; set; }
        Vector3 LightColor { get; set; }
        Vector3 SunlightDirection { get; set; }

        void Load();
        void Unload();
    }
}
