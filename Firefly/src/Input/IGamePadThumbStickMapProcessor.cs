namespace Firefly.Input
{
    /// <summary>
    /// Represents an input processor able to handle maps that involve moving the ThumbSticks
    /// on a Gamepad
    /// </summary>
    public interface IGamePadThumbStickMapProcessor : IInputProcessor
    {
        #region Methods

        /// <summary>
        /// Handles mapping the movement of ThumbSticks on the GamePad
        /// </summary>
        /// <param name="map">The maps representing the action</param>
        void ProcessThumbStickMap(GamePadThumbStickMap map);

        #endregion
    }
}
