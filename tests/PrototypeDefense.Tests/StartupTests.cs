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
                Assert.IsType<SplashScreen>(Game1.PeekScreen());
                h.Frames(20);
                Assert.IsType<SplashScreen>(Game1.PeekScreen());

                h.Frames(300);
                Assert.IsType<StartScreen>(Game1.PeekScreen());
            }
        }
    }
}
