namespace FireFly.Components
{
    /// <summary>
    /// Specifies the base interface for all FireFly components.
    /// </summary>
    public interface IEngineComponent : Microsoft.Xna.Framework.IUpdateable, Microsoft.Xna.Framework.IGameComponent
    {
        /// <summary>
        /// Gets or sets the reference for the game.
        /// </summary>
        Microsoft.Xna.Framework.Game Game
        {
            get;
            // Settable so the owning game can be attached after construction, in addition to the
            // XNA update contract.
            set;
        }
    }
}
