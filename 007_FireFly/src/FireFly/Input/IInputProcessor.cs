using System.Collections.Generic;

namespace Firefly.Input
{
    /// <summary>
    /// Inherited by a object that wants an input processing phase to occur. This phase will occur in a 
    /// <see cref="Firefly.Components.IFireflyComponent"/> and is an implementation detail of the developer
    /// </summary>
    public interface IInputProcessor
    {
        /// <summary>
        /// Receives the device's maps; implementers match them on Binding strings.
        /// </summary>
        void ProcessInput(List<IInputMap> inputMaps);
    }
}
