using System.Xml.Linq;

namespace Firefly.Framework
{
    /// <summary>
    /// Represents any object whose values can be serialized to
    /// an XML element
    /// </summary>
    public interface ISerializable
    {
        #region Methods

        /// <summary>
        /// Loads the properties of the object from the specified XML element
        /// </summary>
        /// <param name="element">The XML element containing the properties values of the object</param>
        void Load(XElement element);

        /// <summary>
        /// Saves the key properties of the object to an XML element
        /// </summary>
        /// <returns>An XML element containing the property data of the object.</returns>
        XElement Save();

        #endregion
    }
}
