using Microsoft.Xna.Framework;
using Firefly.Components;

namespace Firefly.Compositors
{
    public partial class TextCompositor : IFireflyComponent
    {
        #region IGameComponent
        /// <summary>
        /// Gets or Sets the reference to the Game object.
        /// </summary>
        public Game Game
        {
            get
            {
                return _game;
            }

            set
            {
                // Null is rejected because GraphicsDevice and font loading both read through Game.
                // Initialize assigns Game before anything else.
                if (value == null)
                {
                    throw new System.ArgumentNullException("value", "The reference to the main Game object cannot be null.");
                }

                _game = value;
            }
        }

        /// <summary>
        /// Initializes the component. (Currently unused).
        /// </summary>
        public virtual void Initialize() { }
        #endregion
    }
}
