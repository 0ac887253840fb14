/*
 * Starts the game, follows its splash to the main menu with real key presses, and then follows
 * each menu entry to the screen it opens and back again. The helpers poll the top of Game1's
 * screen stack one frame at a time up to a frame limit, and AtMenu gives most tests a game that is
 * already on the menu and ready for input. One test points the saves at a folder that cannot be
 * created, to walk through the screens shown when there is no storage.
 */
using System;
using System.IO;
using Renderer;
using Screens;
using Xunit;

namespace PrototypeDefense.Tests
{
    /// <summary>
    /// The title and main menu flows, driven by the keyboard through Game1 as it runs.
    /// </summary>
    [Collection("Game")]
    public class MenuFlowTests
    {
        /// <summary>
        /// Runs frames until the condition holds, at most max of them.
        /// </summary>
        private static bool Until(GameHarness h, Func<bool> condition, int max = 400)
        {
            // The condition is checked before each frame, so one that already holds runs no
            // frames; after max frames the final call reports the state as it stands.
            for (int i = 0; i < max && !condition(); i++)
            {
                h.Frames(1);
            }
            return condition();
        }

        private static bool Top<T>(GameHarness h)
        {
            // The is test also accepts subclasses of T.
            return Until(h, () => Game1.PeekScreen() is T);
        }

        /// <summary>
        /// From the splash to the main menu with Space, ready for input.
        /// </summary>
        private static GameHarness AtMenu()
        {
            GameHarness h = new GameHarness();
            // A failed assertion here fails whichever test called AtMenu.
            Assert.True(Top<StartScreen>(h));
            h.Press("space");
            Assert.True(Top<MenuScreen>(h));
            // Sixty frames, at least a second of game time, let the menu get past its input delay
            // after appearing.
            h.Frames(60);
            return h;
        }

        [Fact]
        public void SpaceOnTheTitleOpensTheMenuWithTheKeyboard()
        {
            using (GameHarness h = AtMenu())
            {
                // Space on the title gives menu index 4, the same value the round tests set for
                // keyboard play.
                Assert.Equal(4, ControlManager.ActiveMenuIndex);
                Assert.True(Game1.CanSave());
            }
        }

        [Fact]
        public void WithoutStorageCancelGoesBackToTheTitleAndContinueReachesTheMenu()
        {
            // Nothing can be created under /proc, so StorageDevice.IsConnected catches the failure
            // and answers false, and the title asks whether to go on without saving.
            using (GameHarness h = new GameHarness("/proc/no-such-save-root"))
            {
                Assert.True(Top<StartScreen>(h));
                h.Press("space");
                Assert.True(Top<ConfirmNoSaveScreen>(h));

                // The second option, Cancel, returns to the title.
                h.Press("Down");
                h.Press("space");
                Assert.True(Top<StartScreen>(h));

                h.Frames(30);
                // Return leaves the title just as Space does.
                h.Press("Return");
                Assert.True(Top<ConfirmNoSaveScreen>(h));
                // The first option continues without storage, and CanSave then stays false.
                h.Press("space");
                Assert.True(Top<MenuScreen>(h));
                Assert.False(Game1.CanSave());
            }
        }

        [Fact]
        public void CreditsFadeInOverTheMenuAndEscapeLeavesThem()
        {
            using (GameHarness h = AtMenu())
            {
                // Two Downs from the top entry reach the credits.
                h.Press("Down");
                h.Press("Down");
                h.Press("space");
                Assert.True(Top<CreditScreen>(h));

                h.Frames(30);
                h.Press("Escape");
                Assert.True(Top<MenuScreen>(h));
            }
        }

        [Fact]
        public void TrophyRoomArrowsMoveTheHighlightAndEscapeReturns()
        {
            using (GameHarness h = AtMenu())
            {
                h.Press("Down");
                h.Press("space");
                Assert.True(Top<TrophyRoom>(h));
                h.Frames(30);

                // Right, Right, Left leaves highlight 1, so the highlight starts at 0 and moves
                // one step for each press.
                h.Press("Right");
                h.Press("Right");
                h.Press("Left");
                Assert.Equal(1, Highlighted(Game1.PeekScreen()));
                // Two Ups take highlight 1 to 18, so Up wraps around past the top.
                h.Press("Up");
                h.Press("Up");
                Assert.Equal(18, Highlighted(Game1.PeekScreen()));

                h.Press("Escape");
                Assert.True(Top<MenuScreen>(h));
            }
        }

        private static int Highlighted(Screen trophyRoom)
        {
            // The highlight is a private field, read by reflection.
            return (int)typeof(TrophyRoom).GetField("m_iHighlightedIndex",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(trophyRoom);
        }

        [Fact]
        public void NewGameAsksDifficultyAndControllerThenSavesAndStartsTheRounds()
        {
            using (GameHarness h = AtMenu())
            {
                // Space opens the new-game choices; the 40-frame pauses let the menu accept input
                // again after each change.
                h.Press("space");
                h.Frames(40);
                // Down and Space pick the second difficulty, which the assertion below expects to
                // be 2.
                h.Press("Down");
                h.Press("space");
                h.Frames(40);
                // Down and Space pick the second controller, which the assertion below expects to
                // be CONT_XBOX.
                h.Press("Down");
                h.Press("space");
                // Waits up to 400 frames for the menu to leave the top of the stack.
                Assert.True(Until(h, () => !(Game1.PeekScreen() is MenuScreen)));
                h.Frames(5);

                Assert.Equal(2, Game1.GetDifficulty());
                Assert.Equal(ControllerTypes.CONT_XBOX, ControlManager.ControllerType());
                // Exactly one options file is written under this game's fresh save root.
                Assert.Single(h.SaveFiles());
            }
        }

        [Fact]
        public void ALockedChallengeDoesNotStart()
        {
            using (GameHarness h = AtMenu())
            {
                // Constructing the screen puts it on top of the stack, as the Same check below
                // relies on.
                ChallengeScreen challenges = new ChallengeScreen();
                h.Frames(60);
                // Space on the first challenge, which a fresh save has not unlocked, leaves the
                // same screen on top.
                h.Press("space");
                h.Frames(30);
                Assert.Same(challenges, Game1.PeekScreen());
            }
        }

        [Fact]
        public void ChangeControllerReturnsToTheTitle()
        {
            using (GameHarness h = AtMenu())
            {
                h.Press("Down");
                h.Press("Down");
                h.Press("Down");
                h.Press("space");
                Assert.True(Top<StartScreen>(h));
            }
        }

        [Fact]
        public void QuitGameEndsTheProgram()
        {
            using (GameHarness h = AtMenu())
            {
                bool exiting = false;
                h.Game.Exiting += (s, e) => exiting = true;
                // Up from the first entry wraps to Quit Game.
                h.Press("Up");
                h.Press("space");
                // Ten frames at most, so the exit must follow the press almost at once.
                Assert.True(Until(h, () => exiting, 10));
            }
        }
    }
}
