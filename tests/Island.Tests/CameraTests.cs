using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Island.Tests
{
    public class CameraTests
    {
        /// <summary>
        /// One frame's move: 160 units a second for 1/60 s
        /// </summary>
        const float Step = 160.0f / 60.0f;
        static readonly double Pitch = Math.PI / 10;

        static Vector3 PositionAfter(params string[] lines)
        {
            IslandGame game = new IslandGame();
            GameRun.Run(game, lines);
            return game.Component<Camera>().Position;
        }

        static void AssertAt(double x, double y, double z, Vector3 position)
        {
            Assert.Equal(x, position.X, 0.001);
            Assert.Equal(y, position.Y, 0.001);
            Assert.Equal(z, position.Z, 0.001);
        }

        [Theory]
        [InlineData("Up")]
        [InlineData("pad=0,1,0,0")]
        public void MovesAlongTheLookDirectionPitchedDown(string line)
        {
            AssertAt(100, 200 - Step * Math.Sin(Pitch), -Step * Math.Cos(Pitch), PositionAfter(line));
        }

        [Fact]
        public void MouseMovedRightTurnsTheNextMove()
        {
            // 100 pixels right of the centre lower the yaw by 0.1 rad.
            AssertAt(100 + Step * Math.Cos(Pitch) * Math.Sin(0.1), 200 - Step * Math.Sin(Pitch), -Step * Math.Cos(Pitch) * Math.Cos(0.1),
                PositionAfter("mouse=500,300", "Up"));
        }

        [Fact]
        public void PitchedPastStraightDownTheViewKeepsTheCameraRight()
        {
            // 1500 pixels below the centre pitch the camera 1.5 rad further down, past vertical. Right then
            // moves it one step along its own right, so its start lies one step to the view's left.
            IslandGame game = new IslandGame();
            GameRun.Run(game, new[] { "mouse=400,1800", "Right" });
            AssertAt(-Step, 0, 0, Vector3.Transform(new Vector3(100, 200, 0), game.Component<Camera>().View));
        }

        [Fact]
        public void AnInactiveWindowNeitherTurnsTheCameraNorCentresTheMouse()
        {
            AssertAt(100, 200 - Step * Math.Sin(Pitch), -Step * Math.Cos(Pitch), PositionAfter("inactive mouse=500,300", "inactive Up"));
            Assert.Equal(500, Mouse.GetState().X);
        }

        [Fact]
        public void RPutsTheCameraBackAtItsStart()
        {
            AssertAt(100, 200, 0, PositionAfter("Up", "Down Left", "R"));
        }

        [Fact]
        public void HeightNeverPassesTheCap()
        {
            // The mouse 1000 pixels above the centre pitches the camera up by 1 rad.
            Vector3 position = PositionAfter(new[] { "mouse=400,-700" }.Concat(Enumerable.Repeat("Up", 90)).ToArray());
            Assert.Equal(300.0f, position.Y);
        }
    }
}
