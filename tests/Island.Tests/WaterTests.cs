/*
 * Feeds two seeded random 256×256 key images to the game and runs five frames. It then reads the
 * water effect's textures back and checks their contents. The height maps must hold the key images
 * blended by each frame's fading and raised to the power 1.7. The derivative texture must hold
 * central differences that wrap at the edges. Mip level 1 must be a 2×2 box average, and every
 * level must carry its neighbours in the Y, Z and W channels. A second test checks that Space
 * keeps the same pair of height maps on every frame.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Xunit;

namespace Island.Tests
{
    public class WaterTests
    {
        const int Size = 256;

        /// <summary>
        /// The heights of a frame blended from key image 0 to key image 1
        /// </summary>
        static float[] Heights(byte[] key0, byte[] key1, float fading)
        {
            // Mixes each key0 byte with the key1 byte at the same index, scales the result to 0..1
            // and raises it to 1.7; for example, 255 and 0 at fading 0.5 give 0.5^1.7 ≈ 0.308.
            return key0.Select((h, n) => (float)Math.Pow((h * (1 - fading) + key1[n] * fading) / 255.0f, 1.7f)).ToArray();
        }

        static T[] Level<T>(Effect effect, string parameter, int level) where T : struct
        {
            // Each mip level halves the side, so level 1 reads 128×128 = 16384 texels.
            int size = Size >> level;
            T[] data = new T[size * size];
            effect.Parameters[parameter].GetValueTexture2D().GetData(level, null, data, 0, data.Length);
            return data;
        }

        [Fact]
        public void DrawnFramesBlendTheKeyImagesWithTheirMipsAndDerivatives()
        {
            // A fixed seed gives the same key images on every run.
            Random random = new Random(1);
            byte[] key0 = new byte[Size * Size], key1 = new byte[Size * Size];
            random.NextBytes(key0);
            random.NextBytes(key1);
            IslandGame game = new IslandGame();
            // One input line is read per frame, so the last draw happens at t = 5/60 s.
            GameRun.Run(game, new[] { "", "", "", "", "" }, key0, key1);
            Effect effect = game.Content.Load<Effect>(@"Water\WaterEffect");

            // At t = 5/60 s Draw picks frame (int)(0.39 t 128) = 4 and frame (int)(0.57 t 128 + 127) % 128 = 5,
            // 4/8 and 5/8 of the way from key image 0 to key image 1.
            float[] height = Heights(key0, key1, 4 / 8.0f);
            Vector4[] level0 = Level<Vector4>(effect, "heightMap0", 0);
            Assert.Equal(height, level0.Select(texel => texel.X), (a, b) => Math.Abs(a - b) <= 1e-6f);
            Assert.Equal(Heights(key0, key1, 5 / 8.0f), Level<Vector4>(effect, "heightMap1", 0).Select(texel => texel.X), (a, b) => Math.Abs(a - b) <= 1e-6f);

            // Height, the difference along Y and the difference along X, wrapping at the edges.
            HalfVector4[] derivatives = Level<HalfVector4>(effect, "dXYTexture0", 0);
            // Only y = 0, 1 and Size - 1 are checked for each x, so both wrapping edges and one
            // inner row are covered.
            for (int x = 0; x < Size; x++)
            {
                foreach (int y in new[] { 0, 1, Size - 1 })
                {
                    Vector4 d = derivatives[x * Size + y].ToVector4();
                    Assert.Equal(height[x * Size + y], d.X, 0.001f);
                    // At y = 0 the lower neighbour wraps to y = 255, so d.Y there is height[y=1]
                    // minus height[y=255].
                    Assert.Equal(height[x * Size + (y + 1) % Size] - height[x * Size + (y + Size - 1) % Size], d.Y, 0.001f);
                    Assert.Equal(height[(x + 1) % Size * Size + y] - height[(x + Size - 1) % Size * Size + y], d.Z, 0.001f);
                    Assert.Equal(1, d.W);
                }
            }

            // Level 1 is the 2×2 box filter of level 0, and every level holds each texel's neighbours along Y,
            // along X and along both.
            Vector4[] level1 = Level<Vector4>(effect, "heightMap0", 1);
            int half = Size / 2;
            for (int x = 0; x < half; x++)
            {
                for (int y = 0; y < half; y++)
                {
                    Vector4 texel = level1[x * half + y];
                    float box = (level0[2 * x * Size + 2 * y].X + level0[2 * x * Size + 2 * y + 1].X
                        + level0[(2 * x + 1) * Size + 2 * y].X + level0[(2 * x + 1) * Size + 2 * y + 1].X) / 4;
                    Assert.Equal(box, texel.X, 1e-6f);
                    Assert.Equal(level1[x * half + (y + 1) % half].X, texel.Y);
                    Assert.Equal(level1[(x + 1) % half * half + y].X, texel.Z);
                    Assert.Equal(level1[(x + 1) % half * half + (y + 1) % half].X, texel.W);
                }
            }
            // The last texel (x = 255, y = 255) wraps to index (Size-1)*Size along Y, to Size-1
            // along X and to 0 along both. It is compared exactly.
            Vector4 corner = level0[Size * Size - 1];
            Assert.Equal(new Vector4(height[Size * Size - 1], height[(Size - 1) * Size], height[Size - 1], height[0]), corner);
        }

        [Fact]
        public void SpaceStopsTheFramesFromChanging()
        {
            // Space on the first of six frames pauses the animation, so every water draw must name
            // the same two height maps.
            string[] lines = { "Space", "", "", "", "", "" };
            string[] frames = GameRun.Run(new IslandGame(), lines).Split('\n')
                .Where(line => line.Contains(@"Water\WaterEffect"))
                .Select(line => line.Split(' '))
                .Select(draw => GameRun.Parameter(draw, "heightMap0") + " " + GameRun.Parameter(draw, "heightMap1"))
                .ToArray();
            // Each input line yields exactly one water draw.
            Assert.Equal(lines.Length, frames.Length);
            Assert.Single(frames.Distinct());
        }
    }
}
