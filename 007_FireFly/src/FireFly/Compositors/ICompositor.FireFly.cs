namespace FireFly.Compositors
{
    /// <summary>
    /// Specifies a interface for all kinds of Compositors.
    /// </summary>
    public interface ICompositor : Components.IDrawableEngineComponent
    {
        /// <summary>
        /// Gets or sets the x position in a 2D screen, where (0,0) is at Upper Left Corner
        /// </summary>
        float XPosition
        {
            get;
            // Screen pixels from the upper-left corner, so Y grows downward, unlike world space.
            set;
        }

        /// <summary>
        /// Gets or sets the y position in a 2D screen, where (0,0) is at Upper Left Corner
        /// </summary>
        float YPosition
        {
            get;
            set;
        }
    }
}
