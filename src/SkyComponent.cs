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
    /// Draws the sky dome and moves the sun across the sky. Press space to pause
    /// the sun animation.
    /// </summary>
    public class SkyComponent : Microsoft.Xna.Framework.DrawableGameComponent
    {
        Model skyModel;
        Camera camera;
        Effect sunEffect;
        Texture2D skyDay, skyNight, skySunset;
        bool isPaused = false;
        KeyboardState oldState;
        float sunAngle = -2.0f;
        Vector4 lightDirection;

        /// <summary>
        /// public property for sky angle
        /// </summary>
        public float SunAngle
        {
            get { return sunAngle; }
            set { sunAngle = value; }
        }

        /// <summary>
        /// light direction
        /// </summary>
        public Vector4 LightDirection
        {
            get { return lightDirection; }
        }

        /// <summary>
        /// Constructor stores the camera used to position the sky dome and
        /// makes the sky the first component to be drawn.
        /// </summary>
        /// <param name="game"></param>
        public SkyComponent(Game game, Camera camera)
            : base(game)
        {
            this.camera = camera;
            // Drawing first matters because the dome writes no depth, so anything drawn afterwards
            // covers it.
            DrawOrder = 0;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Update keyboard information
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            KeyboardState keyboardState = Keyboard.GetState();

            // Comparing with the previous frame toggles once per press, so holding Space does not
            // flicker the pause. The water component keeps its own flag on the same key edge, so
            // the two pause together.
            if (keyboardState.IsKeyDown(Keys.Space) && oldState.IsKeyUp(Keys.Space))
                isPaused = !isPaused;
            oldState = keyboardState;

            // The step is per Update call, not per second. At 0.002 rad a full turn takes about
            // 3142 calls, and holding S makes it 0.02 rad, about 314 calls.
            float deltaAngle = 0.002f;
            if (keyboardState.IsKeyDown(Keys.S))
                deltaAngle *= 10.0f;

            if (!isPaused)
                sunAngle -= deltaAngle;

            // Only one turn is added back. While the angle only decreases from a value in range it
            // stays between -2π and 0, but a value set through SunAngle far outside that is not
            // pulled back at once.
            if (sunAngle < -(float)Math.PI * 2.0f)
                sunAngle += (float)Math.PI * 2.0f;

            // F1 jumps to a fixed angle even while paused. It runs after the wrap check, and -2.2
            // is already in range.
            if( Keyboard.GetState().IsKeyDown(Keys.F1) )
                sunAngle = -2.2f;

            // The sun moves in the X–Y plane with Z fixed at 0. Angle 0 gives (0, 1, 0), and the
            // start value -2.0 gives about (-0.91, -0.42, 0).
            float cosA = (float)Math.Cos(sunAngle);
            float sinA = (float)Math.Sin(sunAngle);

            // Scale the direction to unit length and make it a global variable
            lightDirection = new Vector4(sinA, cosA, 0.0f, 0.0f);
            // With sin² + cos² = 1 and w = 0 the length is already 1, so Normalize only evens out
            // rounding.
            lightDirection.Normalize();

            base.Update(gameTime);
        }

        /// <summary>
        /// Loads content when LoadContent is called
        /// </summary>
        protected override void LoadContent()
        {
            skyModel = Game.Content.Load<Model>(@"Models\skydome");
            sunEffect = Game.Content.Load<Effect>(@"Shaders\sunshader");

            skyDay = Game.Content.Load<Texture2D>(@"Textures\SkyDay");
            skyNight = Game.Content.Load<Texture2D>(@"Textures\SkyNight");
            skySunset = Game.Content.Load<Texture2D>(@"Textures\SkySunset");

            // Set the model to use the sky effect
            foreach (ModelMesh mesh in skyModel.Meshes)
            {
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    // Every mesh part shares this one effect instance, so setting its parameters
                    // once per mesh in Draw reaches all parts.
                    meshPart.Effect = sunEffect;
                }
            }
        }

        /// <summary>
        /// Draws the sky dome around the camera with depth testing and
        /// culling switched off, then restores the depth buffer settings.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // With no depth test or write the dome never hides scene geometry, whatever its scale.
            // Culling is off because the camera sits inside the dome and sees its inner faces.
            GraphicsDevice.RenderState.DepthBufferEnable = false;
            GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
            GraphicsDevice.RenderState.AlphaBlendEnable = false;
            GraphicsDevice.RenderState.CullMode = CullMode.None;

            // Set up the sky model and its transforms
            Matrix world;

            // find the day, night, and sunset texture, and the light direction
            foreach (ModelMesh mesh in skyModel.Meshes)
            {
                // Set the scale of the sky and position of the sky based on the camera's position
                world = Matrix.CreateScale(100.0f, 100.0f, 100.0f) *
                        Matrix.CreateTranslation(camera.Position.X, camera.Position.Y, camera.Position.Z);

                foreach (Effect effect in mesh.Effects)
                {
                    // Set the parameters of the shader
                    effect.Parameters["WorldViewProj"].SetValue(world * camera.View * camera.Projection);
                    // The inverse view is the camera's world transform, from which the shader can
                    // take the eye position.
                    effect.Parameters["ViewInverse"].SetValue(Matrix.Invert(camera.View));
                    effect.Parameters["World"].SetValue(world);
                    effect.Parameters["LightDirection"].SetValue(lightDirection);
                    effect.Parameters["SkyTextureNight"].SetValue(skyNight);
                    effect.Parameters["SkyTextureSunset"].SetValue(skySunset);
                    effect.Parameters["SkyTextureDay"].SetValue(skyDay);
                }

                // Draw the skydome
                mesh.Draw();
            }

            // Only the depth settings are put back. Alpha blending stays off and CullMode stays
            // None for whatever draws next.
            GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            GraphicsDevice.RenderState.DepthBufferEnable = true;
        }

        /// <summary>
        /// Same as basic Draw, but takes custom parameters as input for the Shadow Map
        /// </summary>
        public void Draw(Matrix viewMatrix, Matrix projectionMatrix, Vector3 camPosition)
        {
            // Same state and parameters as Draw(GameTime), but with caller-supplied matrices and
            // position. The light direction still comes from the last Update.
            GraphicsDevice.RenderState.DepthBufferEnable = false;
            GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
            GraphicsDevice.RenderState.AlphaBlendEnable = false;
            GraphicsDevice.RenderState.CullMode = CullMode.None;

            // Set up the sky model and its transforms
            Matrix world;

            // find the day, night, and sunset texture, and the light direction
            foreach (ModelMesh mesh in skyModel.Meshes)
            {
                // Set the scale of the sky and position of the sky based on the camera's position
                world = Matrix.CreateScale(100.0f, 100.0f, 100.0f) *
                        Matrix.CreateTranslation(camPosition.X, camPosition.Y, camPosition.Z);

                foreach (Effect effect in mesh.Effects)
                {
                    // Set the parameters of the shader
                    effect.Parameters["WorldViewProj"].SetValue(world * viewMatrix * projectionMatrix);
                    effect.Parameters["ViewInverse"].SetValue(Matrix.Invert(viewMatrix));
                    effect.Parameters["World"].SetValue(world);
                    effect.Parameters["LightDirection"].SetValue(lightDirection);
                    effect.Parameters["SkyTextureNight"].SetValue(skyNight);
                    effect.Parameters["SkyTextureSunset"].SetValue(skySunset);
                    effect.Parameters["SkyTextureDay"].SetValue(skyDay);
                }

                // Draw the skydome
                mesh.Draw();
            }

            GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            GraphicsDevice.RenderState.DepthBufferEnable = true;
        }
    }
}
