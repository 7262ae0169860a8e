namespace Firefly.Input
{
    /// <summary>
    /// <see cref="Firefly.Input.IFireflyFloatState"/>
    /// </summary>
    public interface IFireflyFloatState : IMappingState
    {
        /// <summary>
        /// Holds one scalar reading such as a trigger or scroll value.
        /// </summary>
        float Value { get; set; }
    }
}
