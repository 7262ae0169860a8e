/*
 * Mapping state that carries a Vector2, for an input reporting two axes together.
 */
using Microsoft.Xna.Framework;

namespace Firefly.Input
{
    /// <summary>
    /// <see cref="Firefly.Input.IFireflyVector2State"/>
    /// </summary>
    public interface IFireflyVector2State : IMappingState
    {
        Vector2 Value { get; set; }
    }
}
