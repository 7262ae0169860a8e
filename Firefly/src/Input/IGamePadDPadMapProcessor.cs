namespace Firefly.Input
{
    /// <summary>
    /// Represents an input processor able to handle maps that involve pressing and releasing the DPad
    /// on a GamePad
    /// </summary>
    public interface IGamePadDPadMapProcessor : IInputProcessor
    {
        #region Methods

        /// <summary>
        /// Handles mapping the pressing and releasing of the DPad on a GamePad
        /// </summary>
        /// <param name="map">The map representing the action</param>
        void ProcessDPadMap(GamePadDPadMap map);

        #endregion
    }
}
