#region Using Statements
using System;
#endregion

namespace Island
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            IslandGame game = new IslandGame();
            game.Run();
        }
    }
}
