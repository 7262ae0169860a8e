namespace Firefly.Input
{
    /// <summary>
    /// Represents an input processor capable of processing maps of MouseAxisInputs
    /// </summary>
    public interface IMouseAxisMapProcessor : IInputProcessor
    {
        #region Methods

        /// <summary>
        /// Handles mapping the movement of the mouse
        /// </summary>
        /// <param name="map">The map representing the action</param>
        void ProcessAxisMap(MouseAxisMap map);

        #endregion
    }
}
