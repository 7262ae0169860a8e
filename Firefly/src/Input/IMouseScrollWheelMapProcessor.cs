namespace Firefly.Input
{
    /// <summary>
    /// Input processor for maps driven by scrolling the mouse wheel.
    /// </summary>
    public interface IMouseScrollWheelMapProcessor : IInputProcessor
    {
        #region Methods

        /// <summary>
        /// Handles mapping the scrolling of the mouse wheel
        /// </summary>
        /// <param name="map">The map representing the action</param>
        void ProcessScrollMap(MouseScrollWheelMap map);

        #endregion
    }
}
