using System;
using Microsoft.Xna.Framework;
using Xunit;

namespace Island.Tests
{
    public class SkyTests
    {
        [Theory]
        // One step of 0.002 rad a frame
        [InlineData(-2.0f, "", -2.002f)]
        // S makes the step ten times larger
        [InlineData(-2.0f, "S", -2.02f)]
        // Space pauses on the press, not while held, and a second press goes on
        [InlineData(-2.0f, "Space|Space||Space", -2.002f)]
        // F1 sets -2.2 even while paused
        [InlineData(-2.0f, "Space|F1", -2.2f)]
        // Below -2π the angle comes back by one turn
        [InlineData(-6.283f, "", -6.285f + 6.2831853f)]
        public void SunAngleFollowsTheKeysAndGivesTheLightDirection(float start, string lines, float expected)
        {
            IslandGame game = new IslandGame();
            SkyComponent sky = game.Component<SkyComponent>();
            sky.SunAngle = start;
            GameRun.Run(game, lines.Split('|'));

            Assert.Equal(expected, sky.SunAngle, 0.0001f);
            Vector4 light = sky.LightDirection;
            Assert.Equal(Math.Sin(sky.SunAngle), light.X, 0.0001);
            Assert.Equal(Math.Cos(sky.SunAngle), light.Y, 0.0001);
            Assert.Equal(0, light.Z);
            Assert.Equal(0, light.W);
        }
    }
}
