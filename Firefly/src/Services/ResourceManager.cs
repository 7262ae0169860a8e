using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace Firefly.Services
{
    /// <summary>
    /// The engine's content manager. It keeps its own record of the assets it has loaded, so one
    /// asset can be unloaded without unloading the rest.
    /// </summary>
    public class ResourceManager : ContentManager
    {
        private Dictionary<string, object> _assets;

        public ResourceManager(IServiceProvider serviceProvider)
            : base(serviceProvider, "Content")
        {
            _assets = new Dictionary<string, object>();
        }

        public override T Load<T>(string assetName)
        {
            object asset;
            if (!_assets.TryGetValue(assetName, out asset))
            {
                asset = ReadAsset<T>(assetName, null);
                _assets.Add(assetName, asset);
            }

            return (T)asset;
        }

        /// <summary>
        /// Disposes and forgets one asset; a later Load reads it again.
        /// </summary>
        public void Unload(string assetName)
        {
            object asset;
            if (_assets.TryGetValue(assetName, out asset))
            {
                _assets.Remove(assetName);
                if (asset is IDisposable)
                    ((IDisposable)asset).Dispose();
            }
        }

        public override void Unload()
        {
            foreach (string assetName in new List<string>(_assets.Keys))
                Unload(assetName);

            base.Unload();
        }
    }
}
