namespace Firefly.Input
{
    /// <summary>
    /// Represents an input processor able to handle maps pressing and releasing certain gamepad buttons
    /// </summary>
    public interface IGamePadButtonMapProcessor : IInputProcessor
    {
        #region Methods

        /// <summary>
        /// Handles mapping the pressing and releasing of GamePad buttons
        /// </summary>
        /// <param name="map">The map representing the action</param>
        void ProcessButtonMap(GamePadButtonMap map);

        #endregion
    }
}
