/*
 * Checks that stepping frames through the harness replaces the splash screen with the start
 * screen, taking at least two seconds of real time.
 */
using System.Diagnostics;
using Screens;
using Xunit;

namespace PrototypeDefense.Tests
{
    [Collection("Game")]
    public class StartupTests
    {
        [Fact]
        public void FrameLoopCarriesTheSplashOffTheStack()
        {
            using (GameHarness h = new GameHarness())
            {
                Stopwatch clock = Stopwatch.StartNew();
                Assert.IsType<SplashScreen>(Game1.PeekScreen());

                // The 20-second cap ends the loop if the splash never leaves, so the test fails on
                // the assertion below instead of hanging.
                while (Game1.PeekScreen() is SplashScreen && clock.ElapsedMilliseconds < 20000)
                {
                    h.Frames(1);
                }

                Assert.IsType<StartScreen>(Game1.PeekScreen());
                Assert.True(clock.ElapsedMilliseconds >= 2000);
            }
        }
    }
}
