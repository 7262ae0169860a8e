// Stand-in for XNA 3.1: Microsoft.Xna.Framework.Content.ContentManager. Assets are read from
// RootDirectory under the program's folder: Texture2D from name.png, SpriteFont from
// name.spritefont (FontName, Size, Spacing), Effect from name.fx (a placeholder; shaders are not
// compiled). A missing asset throws ContentLoadException.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Graphics;
using Color = Microsoft.Xna.Framework.Graphics.Color;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public class ContentManager : IDisposable
    {
        private readonly Dictionary<string, object> _loaded = new Dictionary<string, object>();

        public ContentManager(IServiceProvider serviceProvider)
            : this(serviceProvider, string.Empty)
        {
        }

        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            // A null serviceProvider is accepted here, whereas XNA's constructor throws
            // ArgumentNullException.
            ServiceProvider = serviceProvider;
            RootDirectory = rootDirectory;
        }

        public IServiceProvider ServiceProvider { get; private set; }
        public string RootDirectory { get; set; }

        private GraphicsDevice Device
        {
            get { return ((IGraphicsDeviceService)ServiceProvider.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice; }
        }

        public virtual T Load<T>(string assetName)
        {
            object asset;
            if (!_loaded.TryGetValue(assetName, out asset))
            {
                asset = ReadAsset<T>(assetName, null);
                _loaded[assetName] = asset;
            }
            return (T)asset;
        }

        /// <summary>Reads the asset from its file, without the cache that Load keeps.</summary>
        protected T ReadAsset<T>(string assetName, Action<IDisposable> recordDisposableObject)
        {
            object asset;
            // recordDisposableObject is ignored here. In XNA, ReadAsset hands each disposable it
            // creates to that callback, or records it for Unload when the callback is null.
            string path = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, RootDirectory), assetName);
            try
            {
                if (typeof(T) == typeof(Texture2D))
                    asset = LoadTexture(path + ".png");
                else if (typeof(T) == typeof(SpriteFont))
                    asset = LoadFont(path + ".spritefont");
                else if (typeof(T) == typeof(Effect))
                    asset = LoadEffect(path + ".fx");
                else
                    throw new NotSupportedException(typeof(T).Name + " assets are not supported");
            }
            catch (Exception e)
            {
                throw new ContentLoadException("Error loading \"" + assetName + "\". " + e.Message, e);
            }
            return (T)asset;
        }

        public virtual void Unload()
        {
            // This only forgets the cached assets, whereas XNA's Unload also disposes every
            // disposable asset it loaded.
            _loaded.Clear();
        }

        public void Dispose()
        {
            Unload();
        }

        private Texture2D LoadTexture(string path)
        {
            using (Bitmap bitmap = new Bitmap(path))
            {
                Color[] pixels = new Color[bitmap.Width * bitmap.Height];
                for (int y = 0; y < bitmap.Height; y++)
                    for (int x = 0; x < bitmap.Width; x++)
                    {
                        System.Drawing.Color pixel = bitmap.GetPixel(x, y);
                        pixels[y * bitmap.Width + x] = new Color(pixel.R, pixel.G, pixel.B, pixel.A);
                    }
                Texture2D texture = new Texture2D(Device, bitmap.Width, bitmap.Height, 1, TextureUsage.None, SurfaceFormat.Color);
                texture.SetData(pixels);
                return texture;
            }
        }

        private static SpriteFont LoadFont(string path)
        {
            XElement asset = XDocument.Load(path).Root.Element("Asset");
            XElement spacing = asset.Element("Spacing");
            return new SpriteFont(float.Parse(asset.Element("Size").Value, CultureInfo.InvariantCulture),
                spacing == null ? 0 : float.Parse(spacing.Value, CultureInfo.InvariantCulture));
        }

        private Effect LoadEffect(string path)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException("No such effect file", path);
            return new Effect(Device);
        }
    }
}
