#region Using Statements
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Design;
using Microsoft.Xna.Framework.Input;
#endregion

namespace Island
{
    /// <summary>
    /// Draws the animated ocean surface. Press space to pause
    /// the water animation.
    /// </summary>
    public class WaterComponent : Microsoft.Xna.Framework.DrawableGameComponent
    {
        VertexBuffer vb;
        IndexBuffer ib;
        Effect effect;
        Camera camera;
        VertexDeclaration vertexDeclaration;

        int triangleCount, vertexCount;

        bool isPaused = false;
        KeyboardState oldState;

        const int WaterImages = 16;
        const int WaterTexSize = 256;

        Texture2D[] WaterTextures;
        Texture2D[] WaterDerivTextures;
        Texture2D foamTexture;
        Texture2D skyDay, skyNight, skySunset;
        TextureCube environmentCube;

        Vector4 lightDirection;

        float time;

        /// <summary>
        /// public get and set property for the environment cube map
        /// </summary>
        public TextureCube EnvironmentCube
        {
            get { return environmentCube; }
            set { environmentCube = value; }
        }

        /// <summary>
        /// public get and set property for the light direction
        /// </summary>
        public Vector4 LightDirection
        {
            get { return lightDirection; }
            set { lightDirection = value; }
        }

        public static Texture2D currentTexture;

        /// <summary>
        /// Constructor calls the base constructor and stores the camera
        /// used to position the water.
        /// </summary>
        /// <param name="game"></param>
        public WaterComponent(Game game, Camera camera)
            : base(game)
        {
            this.camera = camera;
        }

        /// <summary>
        /// Update keyboard info
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            KeyboardState keyboardState = Keyboard.GetState();

            if (keyboardState.IsKeyDown(Keys.Space) && oldState.IsKeyUp(Keys.Space))
                isPaused = !isPaused;
            oldState = keyboardState;

            base.Update(gameTime);
        }

        #region Creating Wave Textures
        /// <summary>
        /// Reads one byte per texel, 256 × 256 per file, by a path relative to the working
        /// directory rather than through the content pipeline.
        /// </summary>
        private void LoadRaw(string filename, byte[] Data, int SizeInBytes)
        {
            FileStream rawReader = new FileStream(filename.Replace('\\', Path.DirectorySeparatorChar), FileMode.Open);
            BinaryReader readFile = new BinaryReader(rawReader);
            readFile.Read(Data, 0, SizeInBytes);
            readFile.Close();
            rawReader.Close();
        }

        /// <summary>
        /// Builds 128 animation frames from 16 key heightmaps, with 8 blended steps from each key
        /// image to the next. Each frame gets a Vector4 height texture with a hand-built mip chain
        /// and a half-float derivative texture whose mips the device generates.
        /// </summary>
        private void LoadAllTextures()
        {
            //16 images, with 8 steps between them
            WaterTextures = new Texture2D[WaterImages * 8];
            WaterDerivTextures = new Texture2D[WaterImages * 8];

            byte[] raw1 = new byte[WaterTexSize * WaterTexSize];
            byte[] raw2 = new byte[WaterTexSize * WaterTexSize];

            // Temporary arrays
            float[] height = new float[WaterTexSize * WaterTexSize * 4];
            float[] DxDyDz = new float[WaterTexSize * WaterTexSize * 4];
            Vector4[] avgHeight = new Vector4[WaterTexSize * WaterTexSize];
            HalfVector4[] DxDyDzH = new HalfVector4[WaterTexSize * WaterTexSize];

            for (int i = 0; i < WaterImages * 8; i++)
            {
                // raw1 and raw2 hold the two key images being blended. Only frame 0 reads raw1
                // from disk; at every later multiple of 8 the previous raw2 moves into raw1 and
                // only the next key image is loaded.
                if (i % 8 == 0)
                {
                    if (i == 0)
                    {
                        int n = i / 8;
                        LoadRaw("Content\\Water\\WaterH" + n.ToString() + ".raw", raw1, WaterTexSize * WaterTexSize);
                    }
                    else
                    {
                        raw2.CopyTo(raw1, 0);
                    }
                }
                // Wraps to 0 after key image 15, so frames 120–127 blend toward image 0 and the
                // animation loops without a jump.
                int j = (i / 8 + 1) % WaterImages;

                // NOTE: Only do the following if a new image
                // has to be loaded in. Remember that data is shifted
                // indexwise, meaning that if data in the original raw2
                // should be reused, it will be in raw1 now with our
                // new shifted approach. Because we keep that data
                // anyways, there's no use in loading it again.
                if (i % 8 == 0)
                {
                    LoadRaw("Content\\Water\\WaterH" + j.ToString() + ".raw", raw2, WaterTexSize * WaterTexSize);
                }
                // Example: frame 11 blends key images 1 and 2 with Fading 3/8, giving 5/8 of raw1
                // plus 3/8 of raw2.
                float Fading = (i & 7) / 8.0f;

                float newHeight;
                for (int x = 0; x < WaterTexSize; x++)
                {
                    for (int y = 0; y < WaterTexSize; y++)
                    {
                        // Interpolate between the images, and add to the appropriate
                        // part in the image.
                        int nPixel = x * WaterTexSize + y;
                        newHeight = raw1[nPixel] * (1.0f - Fading);
                        newHeight += raw2[nPixel] * Fading;

                        // Maps a byte 0..255 to 0..1 with a 1.7 power curve, which lowers mid
                        // values: 128 becomes about 0.31.
                        float posZ = (float)Math.Pow((newHeight / 255.0f), 1.7f);
                        if (posZ < 0.0f) posZ = 0.0f;
                        if (posZ > 1.0f) posZ = 1.0f;

                        height[nPixel] = posZ;
                    }
                }
                // Compute normalZ from height's gradient field
                int Position = 0;
                // Masking with 255 wraps indices only because the size is a power of two. (0 - 1)
                // & 255 is 255, so an edge texel's gradient uses the opposite edge and the tile
                // repeats seamlessly.
                int Mask = WaterTexSize - 1;

                int X, Y;
                // This loop depends on positive wrapping on both X and Y. (Actually,
                // just X by itself. Y is not used w/o X offset.)
                for (X = 0; X < WaterTexSize; X++)
                {
                    for (Y = 0; Y < WaterTexSize; Y++)
                    {
                        float HeightTL = height[X * WaterTexSize + Y];

                        // DxDyDz is packed three floats per texel: height, difference along Y,
                        // difference along X. Each difference spans two texels and is not halved.
                        DxDyDz[Position] = HeightTL;
                        
                        // create gradient field (x)
                        DxDyDz[Position + 1] = height[X * WaterTexSize + ((Y + 1) & Mask)] - height[X * WaterTexSize + ((Y - 1) & Mask)];

                        // create gradient field (y)
                        DxDyDz[Position + 2] = height[Y + ((X + 1) & Mask) * WaterTexSize] - height[Y + ((X - 1) & Mask) * WaterTexSize];
                        Position += 3;
                    }
                }

                // Level count 0 asks for a full mip chain. For 256 that is 9 levels, 256 down to
                // 1, which the loop below fills one by one.
                WaterTextures[i] = new Texture2D(GraphicsDevice, WaterTexSize, WaterTexSize, 0, TextureUsage.None, SurfaceFormat.Vector4);

                // Create our mipmap chain from our original heightmap file
                // We encode the whole level in this one texture
                int LoadHeight = WaterTexSize;
                for (X = 0; X < LoadHeight; X++)
                {
                    for (Y = 0; Y < LoadHeight; Y++)
                    {
                        avgHeight[X * LoadHeight + Y] = new Vector4();
                        avgHeight[X * LoadHeight + Y].X = DxDyDz[(X * LoadHeight + Y) * 3];
                    }
                }
                // Load in all mip-map levels
                Vector4[] avgTmp = new Vector4[(LoadHeight / 2) * (LoadHeight / 2)];
                // The loop ends through the break once the 1×1 level is written, so the limit of
                // 10 is not reached for size 256.
                for (int MipLevel = 0; MipLevel < 10 &&
                         LoadHeight > 0; MipLevel++)
                {
                    int PosX, PosY;
                    // Set the actual data
                    for (PosX = 0; PosX < LoadHeight; PosX++)
                    {
                        for (PosY = 0; PosY < LoadHeight; PosY++)
                        {
                            // Store the neighbouring heights in Y, Z and W
                            avgHeight[(PosX * LoadHeight + PosY)].Y = avgHeight[(PosX * LoadHeight + (PosY + 1) % LoadHeight)].X;
                            // Neighbours wrap within the current level with %. Y, Z and W hold the
                            // next texel along PosY, along PosX and along both, so each texel
                            // carries its whole 2×2 block.
                            avgHeight[(PosX * LoadHeight + PosY)].Z = avgHeight[((PosX + 1) % LoadHeight * LoadHeight + PosY)].X;

                            avgHeight[(PosX * LoadHeight + PosY)].W = avgHeight[((PosX + 1) % LoadHeight * LoadHeight + (PosY + 1) % LoadHeight)].X;
                        }
                    }
                    // Write this mip level into the texture
                    WaterTextures[i].SetData(MipLevel, null, avgHeight, 0, LoadHeight * LoadHeight, SetDataOptions.None);

                    // Compute MipMapLevel n+1 -- 2x2 box filter
                    LoadHeight /= 2;
                    // oSize is the width of the level just written, used as the row stride when
                    // reading it.
                    int oSize = LoadHeight * 2;
                    // After the 1×1 level LoadHeight becomes 0, and breaking here skips the filter
                    // and the buffer swap.
                    if (LoadHeight < 1) break;

                    for (int tIndex = 0; tIndex < LoadHeight; tIndex++)
                    {
                        for (int tIndex2 = 0; tIndex2 < LoadHeight; tIndex2++)
                        {
                            // Example for level 1: texel (3, 5) averages source texels (6, 10),
                            // (6, 11), (7, 10) and (7, 11) of level 0. Only X is set here; Y, Z
                            // and W are filled at the top of the next pass.
                            float average = avgHeight[(tIndex * 2) * oSize + tIndex2 * 2].X;

                            average += avgHeight[(tIndex * 2) * oSize + (tIndex2 * 2) + 1].X;
                            average += avgHeight[(tIndex * 2 + 1) * oSize + (tIndex2 * 2)].X;
                            average += avgHeight[(tIndex * 2 + 1) * oSize + (tIndex2 * 2) + 1].X;

                            average /= 4.0f;

                            avgTmp[tIndex * LoadHeight + tIndex2] = new Vector4();
                            avgTmp[tIndex * LoadHeight + tIndex2].X = average;
                        }
                    }

                    // Switch contents (avoid unnecessary copying)
                    Vector4[] tmpMM = avgHeight;
                    // avgTmp starts at 128×128, enough for every level after the first. After the
                    // swap the 256×256 array serves as scratch for the smaller levels.
                    avgHeight = avgTmp;
                    avgTmp = tmpMM;

                }

                for (int indexX = 0; indexX < WaterTexSize; indexX++)
                {
                    for (int indexY = 0; indexY < WaterTexSize; indexY++)
                    {
                        int n = indexX * WaterTexSize + indexY;
                        // Only the full-size data is written, with W fixed at 1. The smaller
                        // levels come from GenerateMipMaps, not from the box filter.
                        DxDyDzH[n] = new HalfVector4(DxDyDz[n * 3], DxDyDz[n * 3 + 1], DxDyDz[n * 3 + 2], 1.0f);
                    }
                }
                WaterDerivTextures[i] = new Texture2D(GraphicsDevice, WaterTexSize, WaterTexSize, 0, TextureUsage.AutoGenerateMipMap, SurfaceFormat.HalfVector4);
                WaterDerivTextures[i].SetData(DxDyDzH);
                WaterDerivTextures[i].GenerateMipMaps(TextureFilter.Linear);
            }

            height = null;
            avgHeight = null;
            DxDyDzH = null;
            DxDyDz = null;
            raw2 = null;
            raw1 = null;
        }
        #endregion

        /// <summary>
        /// Loads content when LoadContent is called
        /// </summary>
        protected override void LoadContent()
        {
            VertexPositionColor[] vertices;
            int[] faces;

            // 512 rings of 384 points give 196,608 vertices, more than a 16-bit index can address,
            // so the index buffer uses int.
            int WaterSquarePoints = 512;    //Default = 512
            int WaterPolarPoints = 384;     //Default = 384

            #region Random Varible Initilization
            vertices = new VertexPositionColor[WaterSquarePoints * WaterPolarPoints];

            vertexCount = WaterSquarePoints * WaterPolarPoints;

            // Sized for 513 × 385 quads, but only 385 × 511 quads are written, 1,179,630 indices.
            // The zero tail is never drawn because triangleCount counts written triangles only.
            faces = new int[(WaterSquarePoints + 1) * (WaterPolarPoints + 1) * 6];
            // Build the rings of vertices, then the triangles between them
            int ring = 0;
            while (ring < WaterSquarePoints)
            {
                float r = 1.0f;
                for (int i = 0; i < WaterPolarPoints; i++)
                {
                    float t = i * 2 * (float)Math.PI / WaterPolarPoints;
                    float cosT = (float)Math.Cos(t);
                    float sinT = (float)Math.Sin(t);

                    // Each ring is a circle of radius 1 with its ring index in Y. Nothing in this
                    // class scales or bends these positions; World only translates them.
                    vertices[ring * WaterPolarPoints + i] = new VertexPositionColor(
                                                            new Vector3(
                                                                    r * cosT,
                                                                    ring,
                                                                    r * sinT),
                                               Color.Black
                                               );
                }
                ring += 1;
            }

            int indexCount = 0;
            triangleCount = 0;
            // The column index runs one past the last point and wraps with %, so each ring's last
            // quad closes back to point 0.
            for (int i = 0; i < WaterPolarPoints + 1; i++)
            {
                {
                    ring = 0;
                    while (ring < WaterSquarePoints - 1)
                    {
                        int[] ids = new int[4];
                        ids[0] = ring * WaterPolarPoints + i % (WaterPolarPoints);
                        ids[1] = (ring + 1) * WaterPolarPoints + i % (WaterPolarPoints);
                        ids[2] = (ring + 1) * WaterPolarPoints + (i + 1) % (WaterPolarPoints);
                        ids[3] = ring * WaterPolarPoints + (i + 1) % (WaterPolarPoints);

                        faces[indexCount++] = ids[0];
                        faces[indexCount++] = ids[1];
                        faces[indexCount++] = ids[2];
                        faces[indexCount++] = ids[0];
                        faces[indexCount++] = ids[2];
                        faces[indexCount++] = ids[3];

                        // Ends at 385 × 511 × 2 = 393,470 triangles, the count passed to
                        // DrawIndexedPrimitives.
                        triangleCount += 2;
                        ring += 1;
                    }
                }
            }
            #endregion

            vb = new VertexBuffer(GraphicsDevice, typeof(VertexPositionColor), WaterSquarePoints * WaterPolarPoints, BufferUsage.WriteOnly);
            ib = new IndexBuffer(GraphicsDevice, typeof(int), (WaterSquarePoints + 1) * (WaterPolarPoints + 1) * 6, BufferUsage.WriteOnly);
            vb.SetData(vertices);
            ib.SetData(faces);

            vertexDeclaration = new VertexDeclaration(GraphicsDevice, VertexPositionColor.VertexElements);

            effect = Game.Content.Load<Effect>(@"Water\WaterEffect");
            foamTexture = Game.Content.Load<Texture2D>(@"Water\foam");

            skyDay = Game.Content.Load<Texture2D>(@"Textures\SkyDay");
            skyNight = Game.Content.Load<Texture2D>(@"Textures\SkyNight");
            skySunset = Game.Content.Load<Texture2D>(@"Textures\SkySunset");

            LoadAllTextures();
            base.LoadContent();
        }

        /// <summary>
        /// Advances the water animation, picks the two wave frames to blend,
        /// sets the shader parameters and draws the water mesh.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // Culling is off so the triangles show whichever way they are wound.
            GraphicsDevice.RenderState.CullMode = CullMode.None;

            GraphicsDevice.VertexDeclaration = vertexDeclaration;

            // Time advances in Draw by elapsed game time, so the water speed follows real time
            // while the sky angle steps per Update.
            if (!isPaused)
            {
                time += (float)gameTime.ElapsedGameTime.TotalSeconds;
            }

            // Load our new frame
            int i = (int)(0.39 * time * 128.0) % 128;
            // With the line above, two frame sequences run at different rates, 0.39 × 128 ≈ 50 and
            // 0.57 × 128 ≈ 73 frames per second, the second offset by 127. Example: at time 10 s,
            // i = 499 % 128 = 115 and j = 856 % 128 = 88.
            int j = (int)(0.57 * time * 128.0 + 127.0) % 128;

            Texture2D Texture0 = WaterTextures[i];
            Texture2D Texture1 = WaterTextures[j];
            Texture2D DerivTexture0 = WaterDerivTextures[i];
            Texture2D DerivTexture1 = WaterDerivTextures[j];

            Vector3 camPos = camera.Position;
            // The mesh follows the camera across X and Z but stays at height 0. CameraOffset below
            // still gets the full position including Y.
            camPos.Y = 0;

            // Scale and position using world matrix
            effect.Parameters["World"].SetValue(Matrix.CreateTranslation(camPos));
            effect.Parameters["View"].SetValue(camera.View);
            effect.Parameters["Projection"].SetValue(camera.Projection);

            // Send the camerea position as we no longer use the world space
            effect.Parameters["CameraOffset"].SetValue(new Vector4(camera.Position, 1));
            effect.Parameters["Gabarites"].SetValue(new Vector4(0.0004f, 256.0f, 30.0f, 2500.0f));

            effect.Parameters["heightMap0"].SetValue(Texture0);
            effect.Parameters["heightMap1"].SetValue(Texture1);
            effect.Parameters["dXYTexture0"].SetValue(DerivTexture0);
            effect.Parameters["dXYTexture1"].SetValue(DerivTexture1);
            effect.Parameters["foamTexture"].SetValue(foamTexture);
            effect.Parameters["cubeMap"].SetValue(environmentCube);
            effect.Parameters["lightDirection"].SetValue(lightDirection);

            effect.Parameters["SkyTextureNight"].SetValue(skyNight);
            effect.Parameters["SkyTextureSunset"].SetValue(skySunset);
            effect.Parameters["SkyTextureDay"].SetValue(skyDay);

            effect.Begin();
            // Loop through each pass of the shader
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                //Send vertex buffer and the indexbuffer to device
                GraphicsDevice.Vertices[0].SetSource(vb, 0, VertexPositionColor.SizeInBytes);
                GraphicsDevice.Indices = ib;
                //Draw the polygons
                GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vertexCount, 0, triangleCount);
                pass.End();
            }
            effect.End();

            base.Draw(gameTime);
        }
    }
}
