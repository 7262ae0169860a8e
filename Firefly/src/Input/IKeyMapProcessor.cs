namespace Firefly.Input
{
    /// <summary>
    /// Represents an input processor able to handle maps involving the pressing and releasing
    /// of keyboard keys
    /// </summary>
    public interface IKeyMapProcessor : IInputProcessor
    {
        #region Methods

        /// <summary>
        /// Handles mapping the pressing and releasing of keyboard keys
        /// </summary>
        /// <param name="map">The map representing the action</param>
        void ProcessKeyMap(KeyMap map);

        #endregion
    }
}
