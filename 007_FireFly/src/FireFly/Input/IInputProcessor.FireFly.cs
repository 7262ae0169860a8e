namespace FireFly.Input
{
    /// <summary>
    /// Specifies a interface for a input processor.
    /// </summary>
    public interface IInputProcessor
    {
        /// <summary>
        /// Receives one input event at a time through its event arguments.
        /// </summary>
        void ProcessInput(InputEventArgs e);
    }
}
