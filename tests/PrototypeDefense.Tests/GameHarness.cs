using System;
using System.IO;
using PrototypeDefense;
using Xunit;

namespace PrototypeDefense.Tests
{
    /// <summary>
    /// Runs the real Game1 frame by frame in this process (under Xvfb where there is no display),
    /// with its saves in a fresh folder. Games share static state, so the tests that use one run
    /// one at a time.
    /// </summary>
    public sealed class GameHarness : IDisposable
    {
        public Game1 Game { get; private set; }
        public string SaveRoot { get; private set; }

        public GameHarness()
        {
            SaveRoot = Path.Combine(Path.GetTempPath(), "pd-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("PROTOTYPEDEFENSE_SAVE_ROOT", SaveRoot);
            Game = new Game1();
            Game.RunOneFrame();
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Game.RunOneFrame();
            }
        }

        public void Dispose()
        {
            Game.Dispose();
            if (Directory.Exists(SaveRoot))
            {
                Directory.Delete(SaveRoot, true);
            }
        }
    }

    [CollectionDefinition("Game", DisableParallelization = true)]
    public class GameCollection
    {
    }
}
