/*
 * Describes a drawable, updateable zone that is tied to a scene and loaded from an XML element.
 */
using System.Xml.Linq;
using Firefly.Entities.Terrain.GeoMipMap;
using Firefly.Framework;

namespace Firefly.SceneManagement
{
    public interface IZone : IDrawable, IUpdateable
    {
        IScene Scene { get; set; }
        IGeoMipMap Terrain { get; }
        void Load(XElement zoneElement);
    }
}
