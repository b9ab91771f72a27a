#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Design;
using Microsoft.Xna.Framework.Input;
#endregion

namespace Island
{
    /// <summary>
    /// A free-flying camera steered with the keyboard, the gamepad and the mouse.
    /// </summary>
    public class Camera : Microsoft.Xna.Framework.GameComponent
    {
        #region Fields

        float cameraArc = 0;
        float cameraRotation = 0;
        float cameraDistance = 300;

        /// <summary>
        /// The camera position
        /// </summary>
        Vector3 position = new Vector3(100, 200, 0);
        /// <summary>
        /// The pitch and yaw angles of the camera
        /// </summary>
        Vector3 cameraAngles = new Vector3(-(float)Math.PI / 10, 0, 0);

        /// <summary>
        /// The keyboard state for the current frame
        /// </summary>
        KeyboardState currentKeyboardState = new KeyboardState();

        /// <summary>
        /// The gamepad state for the current frame
        /// </summary>
        GamePadState currentGamePadState = new GamePadState();

        /// <summary>
        /// The mouse state for the previous frame
        /// </summary>
        MouseState previousMouseState = new MouseState();

        Matrix view;
        Matrix projection;

        #endregion

        #region Properties

        /// <summary>
        /// public property for the arc of the camera
        /// </summary>
        public float CameraArc
        {
            get { return cameraArc; }
            set { cameraArc = value; }
        }

        /// <summary>
        /// public property for the camera rotation
        /// </summary>
        public float CameraRotation
        {
            get { return cameraRotation; }
            set { cameraRotation = value; }
        }

        /// <summary>
        /// public property for the camera distance
        /// </summary>
        public float CameraDistance
        {
            get { return cameraDistance; }
            set { cameraDistance = value; }
        }

        /// <summary>
        /// The position of the camera.
        /// </summary>
        public Vector3 Position
        {
            get { return position; }
        }

        /// <summary>
        /// The view matrix of the camera.
        /// </summary>
        public Matrix View
        {
            get { return view; }
        }

        /// <summary>
        /// The projection matrix of the camera.
        /// </summary>
        public Matrix Projection
        {
            get { return projection; }
        }
        #endregion

        /// <summary>
        /// Constructor calls the base constructor.
        /// </summary>
        /// <param name="game"></param>
        public Camera(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// Centers the mouse in the window and remembers its state
        /// </summary>
        public override void Initialize()
        {
            // Put the mouse in the center of the screen
            Mouse.SetPosition(Game.Window.ClientBounds.Width / 2, Game.Window.ClientBounds.Height / 2);

            previousMouseState = Mouse.GetState();

            base.Initialize();
        }

        /// <summary>
        /// Updates keyboard, gamepad, and mouse info
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            currentKeyboardState = Keyboard.GetState();
            currentGamePadState = GamePad.GetState(PlayerIndex.One);
            // Update the keyboard status
            Vector3 motion = new Vector3();

            GamePadState gamePadState = GamePad.GetState(PlayerIndex.One);
            if (gamePadState.IsConnected)
            {
                motion.X = GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.X;
                // Stick up is positive Y while forward is -Z, hence the minus sign.
                motion.Z = -GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.Y;
            }

            if (currentKeyboardState.IsKeyDown(Keys.Right))
                motion.X += 1;
            if (currentKeyboardState.IsKeyDown(Keys.Left))
                motion.X -= 1;
            if (currentKeyboardState.IsKeyDown(Keys.Down))
                motion.Z += 1;
            if (currentKeyboardState.IsKeyDown(Keys.Up))
                motion.Z -= 1;
            // Keys add to the stick value, so one axis can reach 2 before scaling. At 160 units
            // per second and 60 updates a second a held key moves about 2.7 units a frame.
            motion *= 160.0f * (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Update the mouse status
            MouseState mouseState = Mouse.GetState();

            if (gamePadState.IsConnected)
            {
                // Full stick deflection turns 0.01 rad per Update, independent of elapsed time.
                cameraAngles.Y -= 0.01f * GamePad.GetState(PlayerIndex.One).ThumbSticks.Right.X;
                cameraAngles.X += 0.01f * GamePad.GetState(PlayerIndex.One).ThumbSticks.Right.Y;

            }
            // previousMouseState is taken after the mouse was put back to the centre, so comparing
            // with it gives this frame's movement alone. While another application has the focus
            // the mouse neither turns the camera nor is centred.
            if (Game.IsActive && mouseState.X != previousMouseState.X)
            {
                // 0.001 rad per pixel: moving 100 pixels turns the camera by 0.1 rad, about 5.7
                // degrees. Moving right lowers the yaw and moving down lowers the pitch.
                cameraAngles.Y -= 0.001f * (mouseState.X - previousMouseState.X);
            }
            if (Game.IsActive && mouseState.Y != previousMouseState.Y)
            {
                cameraAngles.X -= 0.001f * (mouseState.Y - previousMouseState.Y);
            }

            if (Game.IsActive)
                Mouse.SetPosition(Game.Window.ClientBounds.Width / 2, Game.Window.ClientBounds.Height / 2);
            previousMouseState = Mouse.GetState();

            if(currentKeyboardState.IsKeyDown(Keys.R))
                position = new Vector3(100, 200, 0);


            // Pitch is applied before yaw, so yaw turns about the world up axis. Motion follows
            // the full look direction, so moving forward while pitched also changes height.
            Matrix rotationMatrix = Matrix.CreateRotationX(cameraAngles.X) * Matrix.CreateRotationY(cameraAngles.Y);
            position += Vector3.Transform(motion, rotationMatrix);


            // Height is capped at 300 with no lower bound.
            if (position.Y > 300.0f)
                position.Y = 300.0f;

            // The point one unit ahead of the camera.
            Vector3 cameraTarget = position +
                Vector3.Transform(new Vector3(0, 0, -1), rotationMatrix);
            Vector3 upVector = Vector3.Transform(new Vector3(0, 1, 0), rotationMatrix);

            view = Matrix.CreateLookAt(position, cameraTarget, upVector);

            // Rebuilt every Update so a change in the viewport's aspect ratio is picked up. The
            // near plane is 1 and the far plane 50000.
            projection = Matrix.CreatePerspectiveFieldOfView(
                                (float)Math.PI / 4.0f,
                                Game.GraphicsDevice.Viewport.AspectRatio, 1.0f, 50000.0f);
            base.Update(gameTime);
        }
    }
}
