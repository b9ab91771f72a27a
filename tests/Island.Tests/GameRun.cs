using System;
using System.IO;
using System.Linq;
using Xunit;

// The game reads standard input and the working directory, which belong to the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Island.Tests
{
    /// <summary>
    /// Runs the game as Program starts it, with input lines on standard input, in a temporary folder
    /// whose Content\Water holds the key heightmaps given, and blank ones for the rest.
    /// </summary>
    static class GameRun
    {
        public static string Run(IslandGame game, string[] lines, params byte[][] keyImages)
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            string water = Directory.CreateDirectory(Path.Combine(folder, "Content", "Water")).FullName;
            for (int n = 0; n < 16; n++)
                File.WriteAllBytes(Path.Combine(water, "WaterH" + n + ".raw"), n < keyImages.Length ? keyImages[n] : new byte[0]);

            string directory = Directory.GetCurrentDirectory();
            TextReader input = Console.In;
            TextWriter output = Console.Out;
            StringWriter printed = new StringWriter();
            try
            {
                Directory.SetCurrentDirectory(folder);
                Console.SetIn(new StringReader(string.Join("\n", lines) + "\n"));
                Console.SetOut(printed);
                game.Run();
            }
            finally
            {
                Console.SetIn(input);
                Console.SetOut(output);
                Directory.SetCurrentDirectory(directory);
                Directory.Delete(folder, true);
            }
            return printed.ToString();
        }

        public static T Component<T>(this IslandGame game)
        {
            return game.Components.OfType<T>().Single();
        }

        /// <summary>
        /// The value of a parameter in a printed draw line, split at its spaces.
        /// </summary>
        public static string Parameter(string[] draw, string name)
        {
            return draw.Single(word => word.StartsWith(name + "=")).Substring(name.Length + 1);
        }
    }
}
