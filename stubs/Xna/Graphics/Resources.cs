// Stand-in for XNA 3.1: the graphics resources of Microsoft.Xna.Framework.Graphics. They keep what
// they are given (buffer data, pixels, sizes) and draw nothing.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public abstract class GraphicsResource : IDisposable
    {
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }

    public abstract class Texture : GraphicsResource
    {
        /// <summary>
        /// This does nothing; XNA builds the lower mip levels from the top one.
        /// </summary>
        public void GenerateMipMaps(TextureFilter filterType) { }
    }

    public class Texture2D : Texture
    {
        private Array _data;

        /// <summary>
        /// Level count, usage and format are ignored: the pixels always start as a zeroed Color
        /// array of width times height.
        /// </summary>
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, TextureUsage usage, SurfaceFormat format)
        {
            Width = width;
            Height = height;
            _data = new Color[width * height];
        }

        public int Width { get; private set; }
        public int Height { get; private set; }

        public void GetData<T>(T[] data) where T : struct
        {
            // This copies as many elements as both arrays hold, with no size check. Array.Copy
            // throws when the stored elements cannot go into T, as Color does not into Vector4.
            Array.Copy(_data, data, Math.Min(_data.Length, data.Length));
        }

        public void SetData<T>(T[] data) where T : struct
        {
            // The given array replaces the stored one, so its length and element type need not
            // match the texture's.
            _data = (T[])data.Clone();
        }
    }

    public sealed class RenderTarget2D : GraphicsResource
    {
        private readonly Texture2D _texture;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format, MultiSampleType multiSampleType, int multiSampleQuality)
        {
            _texture = new Texture2D(graphicsDevice, width, height, numberLevels, TextureUsage.None, format);
        }

        public Texture2D GetTexture()
        {
            return _texture;
        }
    }

    public sealed class DepthStencilBuffer : GraphicsResource
    {
        public DepthStencilBuffer(GraphicsDevice graphicsDevice, int width, int height, DepthFormat format, MultiSampleType multiSampleType, int multiSampleQuality)
        {
            Format = format;
        }

        public DepthFormat Format { get; private set; }
    }

    public class VertexBuffer : GraphicsResource
    {
        public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage)
        {
            SizeInBytes = sizeInBytes;
        }

        private Array _data;

        public int SizeInBytes { get; private set; }

        public void SetData<T>(T[] data) where T : struct
        {
            // The data is kept with no check against SizeInBytes.
            _data = (T[])data.Clone();
        }
    }

    public class IndexBuffer : GraphicsResource
    {
        private Array _data;

        public IndexBuffer(GraphicsDevice graphicsDevice, Type indexType, int elementCount, BufferUsage usage)
        {
            _data = Array.CreateInstance(indexType, elementCount);
        }

        public void SetData<T>(T[] data) where T : struct
        {
            Array.Copy(data, _data, Math.Min(data.Length, _data.Length));
        }
    }

    public class DynamicIndexBuffer : IndexBuffer
    {
        public DynamicIndexBuffer(GraphicsDevice graphicsDevice, Type indexType, int elementCount, BufferUsage usage)
            : base(graphicsDevice, indexType, elementCount, usage)
        {
        }
    }

    public class VertexDeclaration : GraphicsResource
    {
        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements)
        {
            Elements = elements;
        }

        public VertexElement[] Elements { get; private set; }
    }

    public struct VertexElement
    {
        public short Stream;
        public short Offset;
        public VertexElementFormat VertexElementFormat;
        public VertexElementMethod VertexElementMethod;
        public VertexElementUsage VertexElementUsage;
        public byte UsageIndex;

        public VertexElement(short stream, short offset, VertexElementFormat elementFormat, VertexElementMethod elementMethod, VertexElementUsage elementUsage, byte usageIndex)
        {
            Stream = stream;
            Offset = offset;
            VertexElementFormat = elementFormat;
            VertexElementMethod = elementMethod;
            VertexElementUsage = elementUsage;
            UsageIndex = usageIndex;
        }
    }

    public struct VertexPositionTexture
    {
        public Vector3 Position;
        public Vector2 TextureCoordinate;

        public VertexPositionTexture(Vector3 position, Vector2 textureCoordinate)
        {
            Position = position;
            TextureCoordinate = textureCoordinate;
        }

        public static int SizeInBytes { get { return 20; } }

        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0)
        };
    }

    public sealed class VertexStream
    {
        private VertexBuffer _source;

        public void SetSource(VertexBuffer vb, int offsetInBytes, int vertexStride)
        {
            _source = vb;
        }
    }

    public sealed class VertexStreamCollection
    {
        private readonly VertexStream[] _streams = { new VertexStream(), new VertexStream() };

        public VertexStream this[int index] { get { return _streams[index]; } }
    }
}
