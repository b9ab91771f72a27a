// A stand-in for the XNA Framework 3.1 (Microsoft.Xna.Framework), which no registry serves and
// which needs Direct3D 9 on Windows. It has no window: standard input gives each frame's input, and
// the draws it is asked for are printed. Only the members that Island calls are here.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Numerics = System.Numerics;

namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex { One, Two, Three, Four }

    public struct Rectangle
    {
        public int X, Y, Width, Height;

        public Rectangle(int x, int y, int width, int height)
        {
            X = x; Y = y; Width = width; Height = height;
        }
    }

    public struct Color
    {
        public byte R, G, B, A;

        public static readonly Color Black = new Color { A = 255 };
    }

    public struct Vector2
    {
        public float X, Y;

        public Vector2(float x, float y)
        {
            X = x; Y = y;
        }
    }

    /// <summary>
    /// A row vector, as in XNA; the arithmetic is handed to System.Numerics, which keeps the same conventions.
    /// </summary>
    public struct Vector3
    {
        public float X, Y, Z;

        public static Vector3 Up { get { return new Vector3(0, 1, 0); } }

        public Vector3(float x, float y, float z)
        {
            X = x; Y = y; Z = z;
        }

        internal Numerics.Vector3 N { get { return new Numerics.Vector3(X, Y, Z); } }

        static Vector3 From(Numerics.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }

        public static Vector3 Transform(Vector3 position, Matrix matrix)
        {
            return From(Numerics.Vector3.Transform(position.N, matrix.M));
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return From(a.N + b.N); }

        public static Vector3 operator *(Vector3 a, float scale) { return From(a.N * scale); }
    }

    public struct Vector4
    {
        public float X, Y, Z, W;

        public Vector4(float x, float y, float z, float w)
        {
            X = x; Y = y; Z = z; W = w;
        }

        public Vector4(Vector3 v, float w) : this(v.X, v.Y, v.Z, w) { }

        public void Normalize()
        {
            Numerics.Vector4 n = Numerics.Vector4.Normalize(new Numerics.Vector4(X, Y, Z, W));
            X = n.X; Y = n.Y; Z = n.Z; W = n.W;
        }
    }

    /// <summary>
    /// A right-handed row-vector matrix, as in XNA, held as a System.Numerics.Matrix4x4.
    /// </summary>
    public struct Matrix
    {
        internal Numerics.Matrix4x4 M;

        Matrix(Numerics.Matrix4x4 m) { M = m; }

        public static Matrix CreateRotationX(float radians) { return new Matrix(Numerics.Matrix4x4.CreateRotationX(radians)); }

        public static Matrix CreateRotationY(float radians) { return new Matrix(Numerics.Matrix4x4.CreateRotationY(radians)); }

        public static Matrix CreateScale(float x, float y, float z) { return new Matrix(Numerics.Matrix4x4.CreateScale(x, y, z)); }

        public static Matrix CreateTranslation(float x, float y, float z) { return new Matrix(Numerics.Matrix4x4.CreateTranslation(x, y, z)); }

        public static Matrix CreateTranslation(Vector3 position) { return new Matrix(Numerics.Matrix4x4.CreateTranslation(position.N)); }

        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            return new Matrix(Numerics.Matrix4x4.CreateLookAt(cameraPosition.N, cameraTarget.N, cameraUpVector.N));
        }

        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance)
        {
            return new Matrix(Numerics.Matrix4x4.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlaneDistance, farPlaneDistance));
        }

        public static Matrix Invert(Matrix matrix)
        {
            Numerics.Matrix4x4.Invert(matrix.M, out Numerics.Matrix4x4 inverse);
            return new Matrix(inverse);
        }

        public static Matrix operator *(Matrix a, Matrix b) { return new Matrix(a.M * b.M); }
    }

    public class GameTime
    {
        public TimeSpan ElapsedGameTime { get; private set; }

        public GameTime(TimeSpan elapsedGameTime) { ElapsedGameTime = elapsedGameTime; }
    }

    public class GameWindow
    {
        /// <summary>
        /// Always 800 by 600 in this stub; XNA gives the size of the window's actual client area.
        /// </summary>
        public Rectangle ClientBounds { get { return new Rectangle(0, 0, 800, 600); } }
    }

    public class GameComponent
    {
        public Game Game { get; private set; }

        public GameComponent(Game game) { Game = game; }

        public virtual void Initialize() { }

        public virtual void Update(GameTime gameTime) { }
    }

    public class DrawableGameComponent : GameComponent
    {
        public int DrawOrder { get; set; }

        public GraphicsDevice GraphicsDevice { get { return Game.GraphicsDevice; } }

        public DrawableGameComponent(Game game) : base(game) { }

        public override void Initialize()
        {
            base.Initialize();
            LoadContent();
        }

        protected virtual void LoadContent() { }

        public virtual void Draw(GameTime gameTime) { }
    }

    public class GraphicsDeviceManager
    {
        /// <summary>
        /// The device exists as soon as this constructor returns, where XNA creates it only when
        /// Run starts.
        /// </summary>
        public GraphicsDeviceManager(Game game) { game.GraphicsDevice = new GraphicsDevice(800, 600); }
    }

    /// <summary>
    /// The game loop: one line of standard input a frame, each frame 1/60 s of game time.
    /// </summary>
    public class Game
    {
        public GameWindow Window { get; } = new GameWindow();

        public GraphicsDevice GraphicsDevice { get; internal set; }

        /// <summary>
        /// False in a frame whose input line says inactive.
        /// </summary>
        public bool IsActive { get { return !InputState.Inactive; } }

        public ContentManager Content { get; private set; }

        public List<GameComponent> Components { get; } = new List<GameComponent>();

        public Game() { Content = new ContentManager(this); }

        public void Run()
        {
            Initialize();
            GameTime gameTime = new GameTime(TimeSpan.FromSeconds(1.0 / 60));
            string line;
            // The loop ends when standard input runs out; XNA keeps running until Exit is called,
            // which this stub lacks.
            for (int frame = 1; (line = Console.In.ReadLine()) != null; frame++)
            {
                Console.WriteLine("frame " + frame);
                InputState.Read(line);
                Update(gameTime);
                Draw(gameTime);
            }
        }

        protected virtual void Initialize()
        {
            foreach (GameComponent component in Components)
                component.Initialize();
        }

        protected virtual void Update(GameTime gameTime)
        {
            // Every component is updated, in the order added; XNA skips components that are not
            // Enabled and sorts the rest by UpdateOrder.
            foreach (GameComponent component in Components)
                component.Update(gameTime);
        }

        protected virtual void Draw(GameTime gameTime)
        {
            // XNA also skips components whose Visible is false; this stub has no Visible, so every
            // drawable component draws.
            foreach (DrawableGameComponent component in Components.OfType<DrawableGameComponent>().OrderBy(c => c.DrawOrder))
                component.Draw(gameTime);
        }
    }
}

namespace Microsoft.Xna.Framework.Design
{
    /// <summary>
    /// Holds the namespace that Island's files name; they use nothing from it.
    /// </summary>
    internal static class DesignNamespace { }
}
