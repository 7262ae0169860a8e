// Stand-in for XNA 3.1: the component interfaces of Microsoft.Xna.Framework.
using System;

namespace Microsoft.Xna.Framework
{
    public interface IGameComponent
    {
        void Initialize();
    }

    public interface IUpdateable
    {
        bool Enabled { get; }
        int UpdateOrder { get; }
        void Update(GameTime gameTime);
        event EventHandler EnabledChanged;
        event EventHandler UpdateOrderChanged;
    }

    public interface IDrawable
    {
        bool Visible { get; }
        int DrawOrder { get; }
        void Draw(GameTime gameTime);
        event EventHandler VisibleChanged;
        event EventHandler DrawOrderChanged;
    }
}
