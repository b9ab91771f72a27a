// A stand-in for the XNA Framework 3.1 input devices (Microsoft.Xna.Framework.Input), which no
// registry serves and which need Windows. There is no window and no device: each line of standard
// input holds the state of the keyboard, the mouse and the gamepad for one frame.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Microsoft.Xna.Framework.Input
{
    public enum Keys { Up, Down, Left, Right, Space, S, F1, R }

    public struct KeyboardState
    {
        Keys[] pressedKeys;

        public KeyboardState(params Keys[] keys) { pressedKeys = keys; }

        public bool IsKeyDown(Keys key) { return pressedKeys != null && Array.IndexOf(pressedKeys, key) >= 0; }

        public bool IsKeyUp(Keys key) { return !IsKeyDown(key); }
    }

    public static class Keyboard
    {
        internal static KeyboardState State;

        public static KeyboardState GetState() { return State; }
    }

    public struct MouseState
    {
        public int X { get; internal set; }

        public int Y { get; internal set; }
    }

    public static class Mouse
    {
        static MouseState state;

        public static MouseState GetState() { return state; }

        public static void SetPosition(int x, int y) { state = new MouseState { X = x, Y = y }; }
    }

    public struct GamePadThumbSticks
    {
        public Vector2 Left { get; internal set; }

        public Vector2 Right { get; internal set; }
    }

    public struct GamePadState
    {
        public bool IsConnected { get; internal set; }

        public GamePadThumbSticks ThumbSticks { get; internal set; }
    }

    public static class GamePad
    {
        internal static GamePadState State;

        public static GamePadState GetState(PlayerIndex playerIndex) { return State; }
    }

    /// <summary>
    /// Reads one frame's line: the names of the keys held, mouse=X,Y, pad=LX,LY,RX,RY and inactive.
    /// </summary>
    internal static class InputState
    {
        /// <summary>
        /// Set for a frame whose line holds inactive: another application has the focus.
        /// </summary>
        internal static bool Inactive;

        internal static void Read(string line)
        {
            List<Keys> keys = new List<Keys>();
            GamePad.State = new GamePadState();
            Inactive = false;
            foreach (string word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] pair = word.Split('=');
                float[] values = pair.Length == 2 ? Numbers(pair[1]) : null;
                if (pair[0] == "mouse" && values != null && values.Length == 2)
                    Mouse.SetPosition((int)values[0], (int)values[1]);
                else if (pair[0] == "pad" && values != null && values.Length == 4)
                    GamePad.State = new GamePadState
                    {
                        IsConnected = true,
                        ThumbSticks = new GamePadThumbSticks { Left = new Vector2(values[0], values[1]), Right = new Vector2(values[2], values[3]) }
                    };
                else if (word == "inactive")
                    Inactive = true;
                else if (pair.Length == 1 && char.IsLetter(word[0]) && Enum.TryParse(word, true, out Keys key))
                    keys.Add(key);
                else
                    Console.Error.WriteLine("unknown input: " + word);
            }
            Keyboard.State = new KeyboardState(keys.ToArray());
        }

        static float[] Numbers(string text)
        {
            string[] parts = text.Split(',');
            float[] values = new float[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                if (!float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
                    return null;
            return values;
        }
    }
}
