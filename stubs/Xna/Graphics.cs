// A stand-in for the XNA Framework 3.1 graphics device and renderer (Microsoft.Xna.Framework.Graphics),
// which no registry serves and which need Direct3D 9 on Windows. Nothing is rasterized: resources keep
// the data they are given, and each draw prints one line naming its target, its effect, its counts and
// the effect's Vector4 and texture parameters.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Text;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum CullMode { None, CullClockwiseFace, CullCounterClockwiseFace }

    public enum TextureUsage { None, AutoGenerateMipMap }

    public enum SurfaceFormat { Color, Vector4, HalfVector4 }

    public enum SetDataOptions { None }

    public enum TextureFilter { Linear }

    public enum BufferUsage { WriteOnly }

    public enum PrimitiveType { TriangleList }

    public enum CubeMapFace { PositiveX, NegativeX, PositiveY, NegativeY, PositiveZ, NegativeZ }

    public class RenderState
    {
        public bool DepthBufferEnable { get; set; }

        public bool DepthBufferWriteEnable { get; set; }

        public bool AlphaBlendEnable { get; set; }

        public CullMode CullMode { get; set; }
    }

    public struct Viewport
    {
        public int Width, Height;

        public float AspectRatio { get { return (float)Width / Height; } }
    }

    public class VertexStream
    {
        internal VertexBuffer Buffer;

        /// <summary>
        /// Only the buffer is kept; the offset and stride, which XNA uses to read the vertices, are
        /// ignored.
        /// </summary>
        public void SetSource(VertexBuffer vertexBuffer, int offsetInBytes, int vertexStride) { Buffer = vertexBuffer; }
    }

    public class GraphicsDevice
    {
        internal Effect Effect;
        internal int TexturesCreated;
        string target = "back-buffer";

        public RenderState RenderState { get; } = new RenderState();

        public Viewport Viewport { get; set; }

        public VertexDeclaration VertexDeclaration { get; set; }

        public VertexStream[] Vertices { get; } = { new VertexStream() };

        public IndexBuffer Indices { get; set; }

        internal GraphicsDevice(int width, int height)
        {
            Viewport = new Viewport { Width = width, Height = height };
        }

        public void SetRenderTarget(int renderTargetIndex, RenderTargetCube renderTarget, CubeMapFace faceType)
        {
            // Only the target's name is recorded for the printed draw lines; nothing is drawn into
            // the cube, whose texture stays blank.
            target = renderTarget.GetTexture().Name + ":" + faceType;
        }

        /// <summary>
        /// With null, as here, draws go back to the back buffer.
        /// </summary>
        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
        {
            target = "back-buffer";
        }

        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount)
        {
            StringBuilder line = new StringBuilder($"draw {target} {Effect.Name} {primitiveCount} triangles {numVertices} vertices");
            foreach (EffectParameter parameter in Effect.Parameters.ByName.Values)
            {
                if (parameter.Value is Vector4 v)
                    line.Append(FormattableString.Invariant($" {parameter.Name}={v.X},{v.Y},{v.Z},{v.W}"));
                else if (parameter.Value is Texture texture)
                    line.Append($" {parameter.Name}={texture.Name}");
            }
            Console.WriteLine(line);
        }
    }

    public abstract class GraphicsResource
    {
        /// <summary>
        /// The asset name of loaded content; '#' and the creation number for a texture that the code created.
        /// </summary>
        public string Name { get; set; }
    }

    public abstract class Texture : GraphicsResource
    {
        internal Texture(GraphicsDevice graphicsDevice, string name)
        {
            // XNA leaves Name null for a resource the code creates; this stub numbers each one,
            // counting per device.
            Name = name ?? "#" + ++graphicsDevice.TexturesCreated;
        }
    }

    public class Texture2D : Texture
    {
        readonly Array[] levels;

        /// <summary>
        /// A level count of 0 makes the full mip chain.
        /// </summary>
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, TextureUsage usage, SurfaceFormat format)
            : this(graphicsDevice, null, numberLevels > 0 ? numberLevels : BitOperations.Log2((uint)Math.Max(width, height)) + 1)
        {
        }

        internal Texture2D(GraphicsDevice graphicsDevice, string name, int levelCount) : base(graphicsDevice, name)
        {
            levels = new Array[levelCount];
        }

        /// <summary>
        /// Keeps a copy of the data as the whole of the mip level; the rectangle is not used.
        /// </summary>
        public void SetData<T>(int level, Rectangle? rect, T[] data, int startIndex, int elementCount, SetDataOptions options) where T : struct
        {
            levels[level] = data.Skip(startIndex).Take(elementCount).ToArray();
        }

        public void SetData<T>(T[] data) where T : struct
        {
            SetData(0, null, data, 0, data.Length, SetDataOptions.None);
        }

        public void GetData<T>(int level, Rectangle? rect, T[] data, int startIndex, int elementCount) where T : struct
        {
            Array.Copy(levels[level], 0, data, startIndex, elementCount);
        }

        /// <summary>
        /// The device's filter makes the smaller levels; nothing is computed here.
        /// </summary>
        public void GenerateMipMaps(TextureFilter filterType) { }
    }

    public class TextureCube : Texture
    {
        internal TextureCube(GraphicsDevice graphicsDevice) : base(graphicsDevice, null) { }
    }

    public class RenderTarget2D
    {
        RenderTarget2D() { }
    }

    public class RenderTargetCube
    {
        readonly TextureCube texture;

        /// <summary>
        /// The size, level count and format are ignored here, where XNA allocates the six faces
        /// from them.
        /// </summary>
        public RenderTargetCube(GraphicsDevice graphicsDevice, int size, int numberLevels, SurfaceFormat format)
        {
            texture = new TextureCube(graphicsDevice);
        }

        public TextureCube GetTexture() { return texture; }
    }

    public class VertexBuffer : GraphicsResource
    {
        internal Array Data;

        /// <summary>
        /// The type, count and usage are ignored; XNA sizes and allocates the buffer from them.
        /// </summary>
        public VertexBuffer(GraphicsDevice graphicsDevice, Type vertexType, int elementCount, BufferUsage usage) { }

        public void SetData<T>(T[] data) where T : struct { Data = (T[])data.Clone(); }
    }

    public class IndexBuffer : GraphicsResource
    {
        internal Array Data;

        public IndexBuffer(GraphicsDevice graphicsDevice, Type indexType, int elementCount, BufferUsage usage) { }

        public void SetData<T>(T[] data) where T : struct { Data = (T[])data.Clone(); }
    }

    /// <summary>
    /// Describes one field of a vertex to the renderer; there is no renderer here, so it holds nothing.
    /// </summary>
    public struct VertexElement { }

    public class VertexDeclaration : GraphicsResource
    {
        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements) { }
    }

    public struct VertexPositionColor
    {
        public Vector3 Position;
        public Color Color;

        /// <summary>
        /// The position and the colour.
        /// </summary>
        public static readonly VertexElement[] VertexElements = new VertexElement[2];

        public const int SizeInBytes = 16;

        public VertexPositionColor(Vector3 position, Color color)
        {
            Position = position;
            Color = color;
        }
    }

    public class EffectParameter
    {
        internal object Value;

        public string Name { get; private set; }

        internal EffectParameter(string name) { Name = name; }

        public void SetValue(Matrix value) { Value = value; }

        public void SetValue(Vector4 value) { Value = value; }

        public void SetValue(Texture value) { Value = value; }

        public Texture2D GetValueTexture2D() { return (Texture2D)Value; }
    }

    /// <summary>
    /// A placeholder effect has no declared parameters, so a parameter is made on first use.
    /// </summary>
    public class EffectParameterCollection
    {
        internal readonly Dictionary<string, EffectParameter> ByName = new Dictionary<string, EffectParameter>();

        public EffectParameter this[string name]
        {
            get
            {
                // XNA gives null for a name the effect does not declare; here every name gives a
                // parameter, kept so that draws can print its value.
                if (!ByName.TryGetValue(name, out EffectParameter parameter))
                    ByName[name] = parameter = new EffectParameter(name);
                return parameter;
            }
        }
    }

    public class EffectPass
    {
        /// <summary>
        /// Begin and End do nothing here; in XNA, Begin applies the pass's shaders and render
        /// states before drawing.
        /// </summary>
        public void Begin() { }

        public void End() { }
    }

    public class EffectTechnique
    {
        public EffectPass[] Passes { get; } = { new EffectPass() };
    }

    public class Effect : GraphicsResource
    {
        readonly GraphicsDevice graphicsDevice;

        public EffectParameterCollection Parameters { get; } = new EffectParameterCollection();

        public EffectTechnique CurrentTechnique { get; } = new EffectTechnique();

        internal Effect(GraphicsDevice graphicsDevice, string name)
        {
            this.graphicsDevice = graphicsDevice;
            Name = name;
        }

        /// <summary>
        /// Records this effect as the device's current one, which the printed draw line names;
        /// XNA's Begin instead readies the current technique for its passes.
        /// </summary>
        public void Begin() { graphicsDevice.Effect = this; }

        public void End() { graphicsDevice.Effect = null; }
    }

    public class ModelMeshPart
    {
        public Effect Effect { get; set; }
    }

    public class ModelMesh
    {
        readonly GraphicsDevice graphicsDevice;

        public ModelMeshPart[] MeshParts { get; } = { new ModelMeshPart() };

        public IEnumerable<Effect> Effects { get { return MeshParts.Select(part => part.Effect).Distinct(); } }

        internal ModelMesh(GraphicsDevice graphicsDevice) { this.graphicsDevice = graphicsDevice; }

        /// <summary>
        /// Draws each part, which has no triangles here, with its effect.
        /// </summary>
        public void Draw()
        {
            foreach (ModelMeshPart part in MeshParts)
            {
                part.Effect.Begin();
                foreach (EffectPass pass in part.Effect.CurrentTechnique.Passes)
                {
                    pass.Begin();
                    graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 0, 0, 0);
                    pass.End();
                }
                part.Effect.End();
            }
        }
    }

    public class Model
    {
        public ModelMesh[] Meshes { get; private set; }

        internal Model(GraphicsDevice graphicsDevice) { Meshes = new[] { new ModelMesh(graphicsDevice) }; }
    }
}

namespace Microsoft.Xna.Framework.Graphics.PackedVector
{
    /// <summary>
    /// Four halves (System.Half) packed into 64 bits, X in the lowest 16.
    /// </summary>
    public struct HalfVector4
    {
        public ulong PackedValue { get; set; }

        public HalfVector4(float x, float y, float z, float w)
        {
            PackedValue = Pack(x) | Pack(y) << 16 | Pack(z) << 32 | Pack(w) << 48;
        }

        static ulong Pack(float value) { return BitConverter.HalfToUInt16Bits((Half)value); }

        float Unpack(int shift) { return (float)BitConverter.UInt16BitsToHalf((ushort)(PackedValue >> shift)); }

        public Vector4 ToVector4() { return new Vector4(Unpack(0), Unpack(16), Unpack(32), Unpack(48)); }
    }
}
