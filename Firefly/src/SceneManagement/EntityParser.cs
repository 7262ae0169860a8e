using System.Xml.Linq;

namespace Firefly.SceneManagement
{
    /// <summary>
    /// Represents a method returning an instance of an object parsed from the given
    /// XML element
    /// </summary>
    /// <param name="parent">The parent scene</param>
    /// <param name="element">The element containing the object's data</param>
    /// <returns>An object to be added to the scene as an entity</returns>
    public delegate object EntityParser(Scene parent, XElement element);
}
