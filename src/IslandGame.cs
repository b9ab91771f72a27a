#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Island
{
    /// <summary>
    /// The ocean under the sky dome, seen from a free-flying camera. The sky is drawn into an
    /// environment cube for the water's reflections, and its sun lights the water.
    /// </summary>
    public class IslandGame : Microsoft.Xna.Framework.Game
    {
        #region Fields

        GraphicsDeviceManager graphics;
        Camera camera;
        SkyComponent sky;
        WaterComponent water;

        /// <summary>
        /// The cube that the sky is drawn into, sampled by the water's shader as cubeMap
        /// </summary>
        RenderTargetCube environmentTarget;

        /// <summary>
        /// The look direction and the up vector of each cube face, in CubeMapFace order
        /// </summary>
        static readonly Vector3[] faceDirections =
        {
            new Vector3(1, 0, 0), new Vector3(-1, 0, 0), new Vector3(0, 1, 0),
            new Vector3(0, -1, 0), new Vector3(0, 0, 1), new Vector3(0, 0, -1)
        };
        static readonly Vector3[] faceUps =
        {
            Vector3.Up, Vector3.Up, new Vector3(0, 0, -1),
            new Vector3(0, 0, 1), Vector3.Up, Vector3.Up
        };

        /// <summary>
        /// A 90° field of view with aspect 1, so that the six faces meet at their edges
        /// </summary>
        static readonly Matrix faceProjection = Matrix.CreatePerspectiveFieldOfView((float)Math.PI / 2.0f, 1.0f, 1.0f, 50000.0f);

        #endregion

        /// <summary>
        /// Creates the camera, the sky and the water. The sky is added before the water so that
        /// it draws first: its dome writes no depth.
        /// </summary>
        public IslandGame()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            camera = new Camera(this);
            sky = new SkyComponent(this, camera);
            water = new WaterComponent(this, camera);

            Components.Add(camera);
            Components.Add(sky);
            Components.Add(water);
        }

        /// <summary>
        /// Initializes the components, then creates the environment cube
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            environmentTarget = new RenderTargetCube(GraphicsDevice, 256, 1, SurfaceFormat.Color);
        }

        /// <summary>
        /// Updates the components, then hands the sky's light direction to the water
        /// </summary>
        /// <param name="gameTime"></param>
        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            water.LightDirection = sky.LightDirection;
        }

        /// <summary>
        /// Draws the sky into the environment cube for the water, then the components
        /// </summary>
        /// <param name="gameTime"></param>
        protected override void Draw(GameTime gameTime)
        {
            Vector3 position = camera.Position;
            for (int face = 0; face < 6; face++)
            {
                GraphicsDevice.SetRenderTarget(0, environmentTarget, (CubeMapFace)face);
                sky.Draw(Matrix.CreateLookAt(position, position + faceDirections[face], faceUps[face]), faceProjection, position);
            }
            GraphicsDevice.SetRenderTarget(0, null);
            water.EnvironmentCube = environmentTarget.GetTexture();

            base.Draw(gameTime);
        }
    }
}
