// Stand-in for XNA 3.1: Microsoft.Xna.Framework.Graphics.GraphicsDevice. It renders nothing: it
// keeps the state it is given and counts the primitives and text of each frame for the frame line.
using System.Collections.Generic;
using System.Text;

namespace Microsoft.Xna.Framework.Graphics
{
    public class GraphicsDevice
    {
        private int _primitives;
        private FillMode? _drawFillMode;
        private readonly List<string> _text = new List<string>();

        public GraphicsDevice()
        {
            RenderState = new RenderState();
            PresentationParameters = new PresentationParameters();
            Vertices = new VertexStreamCollection();
            ClipPlanes = new ClipPlaneCollection();
            // The depth buffer is fixed at 800 by 600 here. The presentation parameters' back
            // buffer sizes start at zero. In XNA, the device takes these from the window it
            // presents to.
            DepthStencilBuffer = new DepthStencilBuffer(this, 800, 600, DepthFormat.Depth24Stencil8, MultiSampleType.None, 0);
        }

        public RenderState RenderState { get; private set; }
        public PresentationParameters PresentationParameters { get; private set; }
        public VertexStreamCollection Vertices { get; private set; }
        public ClipPlaneCollection ClipPlanes { get; private set; }
        public Viewport Viewport { get; set; }
        public VertexDeclaration VertexDeclaration { get; set; }
        public IndexBuffer Indices { get; set; }
        public DepthStencilBuffer DepthStencilBuffer { get; set; }

        /// <summary>
        /// Both Clear overloads and SetRenderTarget change nothing here. In XNA, they clear buffers
        /// and redirect drawing.
        /// </summary>
        public void Clear(Color color) { }
        public void Clear(ClearOptions options, Color color, float depth, int stencil) { }
        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget) { }

        /// <summary>
        /// The draw calls ignore every argument but the primitive count. Drawing in wireframe and
        /// solid in one frame shows only the mode of the last draw, and EndFrame falls back to the
        /// current mode when nothing was drawn.
        /// </summary>
        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount)
        {
            Count(primitiveCount);
        }

        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount)
        {
            Count(primitiveCount);
        }

        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int numVertices, short[] indexData, int indexOffset, int primitiveCount) where T : struct
        {
            Count(primitiveCount);
        }

        private void Count(int primitiveCount)
        {
            _primitives += primitiveCount;
            _drawFillMode = RenderState.FillMode;
        }

        internal void AddText(string text)
        {
            _text.Add(text);
        }

        internal void BeginFrame()
        {
            _primitives = 0;
            _drawFillMode = null;
            _text.Clear();
        }

        /// <summary>The frame line: number, fill mode at the primitive draws, primitives, text drawn.</summary>
        internal string EndFrame(int frame)
        {
            StringBuilder line = new StringBuilder();
            line.AppendFormat("frame {0} fill={1} primitives={2}", frame, _drawFillMode ?? RenderState.FillMode, _primitives);
            foreach (string text in _text)
                line.Append(" | ").Append(text);
            return line.ToString();
        }
    }

    public sealed class RenderState
    {
        public RenderState()
        {
            FillMode = FillMode.Solid;
            CullMode = CullMode.CullCounterClockwiseFace;
            DepthBufferEnable = true;
            DepthBufferWriteEnable = true;
        }

        public Blend SourceBlend { get; set; }
        public Blend DestinationBlend { get; set; }
        public CompareFunction AlphaFunction { get; set; }
        public CullMode CullMode { get; set; }
        public FillMode FillMode { get; set; }
        public bool AlphaBlendEnable { get; set; }
        public bool AlphaTestEnable { get; set; }
        public bool DepthBufferEnable { get; set; }
        public bool DepthBufferWriteEnable { get; set; }
        public float DepthBias { get; set; }
        public int ReferenceAlpha { get; set; }
    }

    public class PresentationParameters
    {
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
        public SurfaceFormat BackBufferFormat { get; set; }
        public MultiSampleType MultiSampleType { get; set; }
        public int MultiSampleQuality { get; set; }
    }

    public struct Viewport
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public float AspectRatio { get { return Width / (float)Height; } }
    }

    public interface IGraphicsDeviceService
    {
        GraphicsDevice GraphicsDevice { get; }
    }

    public sealed class ClipPlane
    {
        public Plane Plane { get; set; }
        public bool IsEnabled { get; set; }
    }

    public sealed class ClipPlaneCollection
    {
        private readonly ClipPlane[] _planes = { new ClipPlane(), new ClipPlane(), new ClipPlane(), new ClipPlane(), new ClipPlane(), new ClipPlane() };

        public ClipPlane this[int index] { get { return _planes[index]; } }
    }
}
