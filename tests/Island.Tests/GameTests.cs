/*
 * Runs an IslandGame for three frames and checks the draw log it prints. After each frame's header
 * come eight draws. The first six render the sky with the sun shader into the six faces of the
 * water's environment cube, in enum order. The seventh renders the sky to the back buffer. The
 * eighth renders the water effect to the back buffer, with that cube as its cube map and the sky's
 * light direction.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Island.Tests
{
    public class GameTests
    {
        [Fact]
        public void EachFrameDrawsTheSkyIntoTheCubeThenTheSkyAndTheWaterLitByTheSun()
        {
            IslandGame game = new IslandGame();
            string[] printed = GameRun.Run(game, new[] { "Up", "", "Space" }).Split('\n', StringSplitOptions.RemoveEmptyEntries);
            WaterComponent water = game.Component<WaterComponent>();
            string cube = water.EnvironmentCube.Name;

            // Three frames of one header line plus eight draw lines each give 27 non-empty lines.
            Assert.Equal(27, printed.Length);
            for (int frame = 0; frame < 3; frame++)
            {
                Assert.Equal("frame " + (frame + 1), printed[frame * 9]);
                string[][] draws = printed.Skip(frame * 9 + 1).Take(8).Select(line => line.Split(' ')).ToArray();
                for (int face = 0; face < 6; face++)
                    Assert.Equal(new[] { "draw", cube + ":" + (CubeMapFace)face, @"Shaders\sunshader" }, draws[face].Take(3));
                Assert.Equal(new[] { "draw", "back-buffer", @"Shaders\sunshader" }, draws[6].Take(3));
                Assert.Equal(new[] { "draw", "back-buffer", @"Water\WaterEffect", "393470", "triangles", "196608", "vertices" }, draws[7].Take(7));
                Assert.Equal(cube, GameRun.Parameter(draws[7], "cubeMap"));
                // Both printed parameters and the two component properties must agree, so water
                // and sky share one light direction.
                Assert.Equal(GameRun.Parameter(draws[6], "LightDirection"), GameRun.Parameter(draws[7], "lightDirection"));
            }
            Assert.Equal(game.Component<SkyComponent>().LightDirection, water.LightDirection);
        }
    }
}
