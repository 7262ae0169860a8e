using Firefly.Components;
using Firefly.Components.Terrain;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;
using System.Xml.Linq;

namespace Firefly.SceneManagement
{
    /// <summary>
    /// Implemented when we want a drawable component that we want to use as a zone. A zone usually contains a terrain and has
    /// the concept of being a part of (and used by) a <see cref="IScene"/>
    /// </summary>
    public interface IZone : IDrawableFireflyComponent
    {
        /// <summary>
        /// The scene this zone belongs to.
        /// </summary>
        IScene Scene { get; set; }
        IGeoMipMapTerrain Terrain { get; }

        /// <summary>
        /// Read an XElement, typically from a XML configuration file and load up the zone. Implementation is free to implement as they
        /// wish, however the centralized location for the parsing to take part in should be <see cref="Firefly.Tool.XmlUtility"/>
        /// </summary>
        /// <param name="zoneElement"></param>
        void Load(XElement zoneElement);
    }
}
