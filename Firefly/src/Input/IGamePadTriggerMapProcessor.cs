namespace Firefly.Input
{
    /// <summary>
    /// Represents an input processor able to handle pressing and releasing the trigger
    /// buttons on a GamePad
    /// </summary>
    public interface IGamePadTriggerMapProcessor : IInputProcessor
    {
        #region Methods

        /// <summary>
        /// Handles mapping the pressing and releasing of GamePad triggers
        /// </summary>
        /// <param name="map">The map representing the action</param>
        void ProcessTriggerMap(GamePadTriggerMap map);

        #endregion
    }
}
