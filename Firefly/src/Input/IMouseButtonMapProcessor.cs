namespace Firefly.Input
{
    /// <summary>
    /// Represents an input processor able to handle maps pressing and releasing certain mouse buttons
    /// </summary>
    public interface IMouseButtonMapProcessor : IInputProcessor
    {
        #region Methods

        /// <summary>
        /// Handles mapping the pressing and releasing of mouse buttons
        /// </summary>
        /// <param name="map">The map representing the action</param>
        void ProcessButtonMap(MouseButtonMap map);

        #endregion
    }
}
