/*
 * Base class that wraps an XNA Effect, exposing its World, View and Projection matrix parameters
 * as properties and forwarding Begin and End to it. Effect and EffectName have protected setters,
 * so a subclass must assign them before the matrix properties, Begin or End are used. Disposal
 * unloads that name from the engine's content manager and disposes the effect.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Firefly.Shaders
{
    public abstract class ShaderProxyBase : IShaderProxy, Firefly.Framework.IDisposable, IDisposable
    {
        public string EffectName { get; protected set; }

        public Effect Effect { get; protected set; }

        /// <summary>
        /// Parameters are looked up by name on each get and set, so the effect must declare a World
        /// matrix parameter.
        /// </summary>
        public virtual Matrix World
        {
            get { return Effect.Parameters["World"].GetValueMatrix(); }
            set { Effect.Parameters["World"].SetValue(value); }
        }

        public virtual Matrix View
        {
            get { return Effect.Parameters["View"].GetValueMatrix(); }
            set { Effect.Parameters["View"].SetValue(value); }
        }

        public virtual Matrix Projection
        {
            get { return Effect.Parameters["Projection"].GetValueMatrix(); }
            set { Effect.Parameters["Projection"].SetValue(value); }
        }

        public virtual void Begin()
        {
            Effect.Begin();
        }

        public virtual void Begin(SaveStateMode saveStateMode)
        {
            Effect.Begin(saveStateMode);
        }

        /// <summary>
        /// Closes the effect opened by Begin; calls must be paired.
        /// </summary>
        public virtual void End()
        {
            Effect.End();
        }

        public bool Disposed { get; protected set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only an explicit Dispose unloads content and disposes the effect; the finalizer skips
        /// this because managed objects may already be finalized. A second Dispose does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !Disposed)
            {
                Engine.Instance.ContentManager.Unload(EffectName);
                Effect.Dispose();
                // After this, the matrix properties and Begin throw because Effect is null.
                Effect = null;
            }

            Disposed = true;
        }

        ~ShaderProxyBase()
        {
            Dispose(false);
        }
    }
}
