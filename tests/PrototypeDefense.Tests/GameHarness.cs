using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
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

        /// <summary>
        /// The options files saved anywhere under the save root, none while it isn't made.
        /// </summary>
        public string[] SaveFiles()
        {
            return Directory.Exists(SaveRoot) ? Directory.GetFiles(SaveRoot, "GameOptions.sav", SearchOption.AllDirectories) : new string[0];
        }

        private readonly object m_platform;
        private readonly MethodInfo m_pumpEvents;

        /// <summary>
        /// saveRoot replaces the fresh save folder, e.g. with a path that can't be made.
        /// </summary>
        public GameHarness(string saveRoot = null)
        {
            SaveRoot = saveRoot ?? Path.Combine(Path.GetTempPath(), "pd-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("PROTOTYPEDEFENSE_SAVE_ROOT", SaveRoot);
            Game = new Game1();
            Game.RunOneFrame();
            // RunOneFrame neither shows the window nor reads its events (Game.Run's loop does), so
            // without these no key reaches the game.
            Type sdlWindow = typeof(Microsoft.Xna.Framework.Game).Assembly.GetType("Sdl+Window");
            ((Delegate)sdlWindow.GetField("Show", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).DynamicInvoke(Game.Window.Handle);
            m_platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
            m_pumpEvents = m_platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance);
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                m_pumpEvents.Invoke(m_platform, null);
                Game.RunOneFrame();
            }
        }

        /// <summary>
        /// Presses and releases a key as a player would, through the X server (xdotool key
        /// names: "space", "Return", "Escape", "Up", "1"), running frames while it is held and after.
        /// </summary>
        public void Press(string key)
        {
            Xdotool("keydown " + key);
            Frames(3);
            Xdotool("keyup " + key);
            Frames(3);
        }

        private static void Xdotool(string args)
        {
            using (Process p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false }))
            {
                p.WaitForExit();
            }
        }

        public void Dispose()
        {
            Game.Dispose();
            // Disposing the game shuts OpenAL down but leaves the sound system marked as set up, so
            // the next game in this process could play no sound.
            FieldInfo soundState = typeof(Microsoft.Xna.Framework.Audio.SoundEffect).GetField("_systemState", BindingFlags.NonPublic | BindingFlags.Static);
            soundState.SetValue(null, Enum.ToObject(soundState.FieldType, 0));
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
