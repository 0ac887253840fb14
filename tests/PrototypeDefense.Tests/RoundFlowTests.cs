/*
 * Each test starts a fresh game with keyboard controls, starts a round by constructing a
 * RoundManager or a minigame screen, and plays it with real key presses, reading private fields by
 * reflection only where nothing else shows the state. The helpers wait for screens against a
 * real-time limit, let dialog buttons finish sliding in before pressing, shorten rounds by making
 * spawns due and killing enemies, and time key presses against the music's play position.
 * Mp3MusicPlayer.SecondaryOffset is static and shared across tests: the constructor and Dispose
 * reset it around every test, and the minigames are ended by setting it to PastTheEnd.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Enemies;
using MusicPlayer;
using Renderer;
using Screens;
using Skeleton;
using Xunit;

namespace PrototypeDefense.Tests
{
    /// <summary>
    /// The rounds' jobs end to end, played with the keyboard through the screens as Game1 runs
    /// them: the level list, the squad pick, the pause menu, losing, the tutorial, both minigames
    /// and the last level's win.
    /// </summary>
    [Collection("Game")]
    public class RoundFlowTests : IDisposable
    {
        /// <summary>
        /// As the beat offset, puts the music clock past every beat track's end.
        /// </summary>
        private const int PastTheEnd = -1000000;

        public RoundFlowTests()
        {
            // xUnit makes a new instance for each test, so this reset runs before every test and
            // Dispose runs after it, even when the test failed midway with the offset still moved.
            Mp3MusicPlayer.SecondaryOffset = 0;
        }

        public void Dispose()
        {
            Mp3MusicPlayer.SecondaryOffset = 0;
        }

        private static GameHarness Keyboard()
        {
            GameHarness h = new GameHarness();
            ControlManager.SetController(PlayerControllerType.Keyboard);
            // Menu index 4 is the value the title sets for keyboard play.
            ControlManager.ActiveMenuIndex = 4;
            return h;
        }

        /// <summary>
        /// Runs frames until the condition holds or the seconds of real time pass.
        /// </summary>
        private static bool Until(GameHarness h, Func<bool> condition, double seconds = 30)
        {
            Stopwatch clock = Stopwatch.StartNew();
            // The limit is measured in real time rather than frames, and the condition is checked
            // before each frame.
            while (!condition() && clock.Elapsed.TotalSeconds < seconds)
            {
                h.Frames(1);
            }
            return condition();
        }

        /// <summary>
        /// Waits for a screen of that class (by name: some are internal) other than not.
        /// </summary>
        private static Screen Top(GameHarness h, string name, Screen not = null)
        {
            // not lets a caller wait for a new instance of a class already on top, such as the
            // next MeteorGame after a retry; the failure message names the screen that was on top
            // instead.
            Assert.True(Until(h, () => Game1.PeekScreen().GetType().Name == name && Game1.PeekScreen() != not),
                name + " expected, " + Game1.PeekScreen().GetType().Name + " on top");
            return Game1.PeekScreen();
        }

        /// <summary>
        /// Waits until the top screen's buttons, which its input waits for, have slid in (this
        /// outlasts the dialogs' 300 ms input buffer).
        /// </summary>
        private static void Settle(GameHarness h)
        {
            // The button manager is private, so IsMoving is looked up on its runtime type.
            object buttons = Get<object>(Game1.PeekScreen(), "m_ButtonManager");
            MethodInfo moving = buttons.GetType().GetMethod("IsMoving");
            Assert.True(Until(h, () => !(bool)moving.Invoke(buttons, null), 10));
        }

        /// <summary>
        /// Private fields, only for what the game shows no other way.
        /// </summary>
        private static FieldInfo Field(object o, string name)
        {
            // GetType gives the runtime type, and without BindingFlags.FlattenHierarchy or a walk
            // up the type chain, private fields declared on base classes are not found.
            return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
        }

        private static T Get<T>(object o, string name)
        {
            return (T)Field(o, name).GetValue(o);
        }

        /// <summary>
        /// Presses the key with the music held still at [from, to) ms into a beat of the minigames'
        /// steady 500 ms beat (the window is 100 ms either side of a beat).
        /// </summary>
        private static void PressAt(GameHarness h, string key, int from, int to)
        {
            int start = Mp3MusicPlayer.PlayPosition();
            Assert.True(Until(h, () =>
            {
                int p = Mp3MusicPlayer.PlayPosition();
                // Requiring more than 150 ms of play since the call began keeps two back-to-back
                // presses from landing in the same beat. For example, with from 430 and to 500,
                // position 1460 qualifies because 1460 % 500 is 460, which is 40 ms before the
                // beat at 1500.
                return p - start > 150 && p % 500 >= from && p % 500 < to;
            }));
            // Press runs six frames, which would otherwise carry the position out of the chosen
            // range.
            Mp3MusicPlayer.Pause();
            h.Press(key);
            Mp3MusicPlayer.Unpause();
        }

        private static void OnBeat(GameHarness h, string key)
        {
            // 430 to 500 ms is 0 to 70 ms before the next beat, inside the 100 ms window.
            PressAt(h, key, 430, 500);
        }

        private static void OffBeat(GameHarness h, string key)
        {
            // 200 to 300 ms is at least 200 ms from either beat, outside the window.
            PressAt(h, key, 200, 300);
        }

        /// <summary>
        /// From the squad pick: four of the highlighted unit and Yes, to the round.
        /// </summary>
        private static GlobalEditorScreen PickSquad(GameHarness h)
        {
            Top(h, nameof(RoundStartScreen));
            Settle(h);
            // Four units fill the squad, and the confirm dialog appears.
            for (int i = 0; i < 4; i++)
            {
                h.Press("space");
            }
            Top(h, nameof(ConfirmUnitScreen));
            Settle(h);
            // Space on the dialog's first button, Yes.
            h.Press("space");
            return (GlobalEditorScreen)Top(h, nameof(GlobalEditorScreen));
        }

        private static List<EnemyUnit> Living(EnemyManager enemies)
        {
            // AllEnemies is called for each index from 0 to 4 and the results are joined, keeping
            // only living enemies.
            return Enumerable.Range(0, 5).SelectMany(enemies.AllEnemies).Where(e => e.Alive).ToList();
        }

        /// <summary>
        /// Makes the schedule's next enemy due now, to keep rounds short.
        /// </summary>
        private static void Hurry(EnemyManager enemies)
        {
            // A spawn timer far beyond any schedule gap makes the next spawn due on the coming
            // update.
            Field(enemies, "spawnTimer").SetValue(enemies, 1000000);
        }

        private static void KillAll(EnemyManager enemies)
        {
            foreach (EnemyUnit e in Living(enemies))
            {
                // A hit of 100000 normal damage, meant to kill any enemy at once.
                e.Damage((int)eDamageTypes.DAMAGE_NORMAL, 100000);
            }
        }

        [Fact]
        public void LoadGameListsTheLevelsReachedAndEnterCyclesTheDifficulty()
        {
            using (GameHarness h = new GameHarness())
            {
                Top(h, nameof(StartScreen));
                // Level 3 is saved and the options are reloaded, so the level list offers the
                // levels up to it.
                Game1.SetCurrentLevel(3);
                Game1.SaveGlobalOptions();
                h.Game.HandleSaveLoadOptions();
                h.Press("space");
                Top(h, nameof(MenuScreen));
                Settle(h);
                // LOAD GAME, then KEYBOARD. The menu takes input 500 ms after each change, and
                // each frame is at least 1/60 s of game time.
                h.Frames(40);
                h.Press("space");
                h.Frames(40);
                h.Press("space");
                LevelSelector levels = (LevelSelector)Top(h, nameof(LevelSelector));

                // The tutorial and levels 1-3, the last one reached selected.
                Assert.Equal(3, levels.GetIndex());
                // Down from the last entry wraps to the tutorial at 0, and Up wraps back to 3.
                h.Press("Down");
                Assert.Equal(0, levels.GetIndex());
                h.Press("Up");
                Assert.Equal(3, levels.GetIndex());

                // Each Return steps the difficulty on, wrapping from 2 back to 0.
                foreach (int difficulty in new[] { 1, 2, 0 })
                {
                    h.Press("Return");
                    Assert.Equal(difficulty, Game1.GetDifficulty());
                }
                // Space starts the selected level, which opens with its briefing.
                h.Press("space");
                Top(h, "StartupAnimScreen");
            }
        }

        [Fact]
        public void SquadPickAddsUnitsSpendsTheChosenArmorAndConfirmsTheLineup()
        {
            using (GameHarness h = Keyboard())
            {
                Game1.SetCurrentLevel(3);
                // Two of item 3, so spending one leaves 1, as checked at the end.
                Game1.SetItemCount(3, 2);
                RoundManager manager = new RoundManager(3, true);
                // The squad list is read by reference, so the assertions below see it change as
                // units are picked.
                List<WeaponTypes> squad = Get<List<WeaponTypes>>(manager, "m_weapRef");
                // Level 3 offers laser, shocker, mortar and psychic.
                Top(h, nameof(RoundStartScreen));
                Settle(h);
                // Space adds the laser, Down moves to the shocker, and Space adds it.
                h.Press("space");
                h.Press("Down");
                h.Press("space");
                Assert.Equal(new[] { WeaponTypes.WEAP_LASER, WeaponTypes.WEAP_LIGHTNING }, squad);

                // Return opens the armor choice.
                h.Press("Return");
                Top(h, nameof(ItemSelectScreen));
                Settle(h);
                // None, then the bull helm.
                h.Press("Down");
                h.Press("space");
                Top(h, nameof(RoundStartScreen));

                // The shocker's button is now disabled, so the highlight moved on to the mortar.
                h.Press("space");
                // These two presses add the mortar and a fourth unit, and the fourth brings up the
                // confirm dialog.
                h.Press("space");
                Top(h, nameof(ConfirmUnitScreen));
                Settle(h);
                // The second button declines, and the squad drops back to three units.
                h.Press("Down");
                h.Press("space");
                Top(h, nameof(RoundStartScreen));
                Assert.Equal(new[] { WeaponTypes.WEAP_LASER, WeaponTypes.WEAP_LIGHTNING, WeaponTypes.WEAP_MORTAR }, squad);

                h.Press("space");
                Top(h, nameof(ConfirmUnitScreen));
                Settle(h);
                h.Press("space");
                Top(h, nameof(GlobalEditorScreen));
                // Confirming the fourth unit fills the squad and spends one of item 3.
                Assert.Equal(4, squad.Count);
                Assert.Equal(1, Game1.GetItemCount(3));
            }
        }

        [Fact]
        public void PauseMenuUnpausesTweaksTheDelayRestartsAndExits()
        {
            using (GameHarness h = Keyboard())
            {
                // Level 0 opens straight into the round, with no squad pick.
                new RoundManager(0, true);
                Screen round = Top(h, nameof(GlobalEditorScreen));
                h.Press("Escape");
                Top(h, "PauseScreen");
                Settle(h);
                // Escape also closes the pause screen, leaving the same round on top.
                h.Press("Escape");
                Assert.Same(round, Game1.PeekScreen());

                h.Press("Escape");
                Top(h, "PauseScreen");
                Settle(h);
                // The second pause entry opens the beat delay, and the four presses leave it at
                // 20.
                h.Press("Down");
                h.Press("space");
                foreach (string key in new[] { "Up", "Up", "Right", "Left" })
                {
                    h.Press(key);
                }
                Assert.Equal(20, Mp3MusicPlayer.SecondaryOffset);
                h.Press("space");
                // Space keeps the delay, and the options save; the file may take a few frames to
                // appear.
                Assert.True(Until(h, () => h.SaveFiles().Length > 0, 5));
                string save = Assert.Single(h.SaveFiles());
                Assert.Contains("<BeatOffset>20</BeatOffset>", File.ReadAllText(save));

                // Back on the buttons: Restart level.
                h.Press("Down");
                h.Press("space");
                // Passing the old round as not requires the restart to push a new
                // GlobalEditorScreen.
                round = Top(h, nameof(GlobalEditorScreen), round);

                h.Press("Escape");
                Top(h, "PauseScreen");
                Settle(h);
                // Up from the first button wraps to the last one, Exit, which goes to the level
                // list.
                h.Press("Up");
                h.Press("space");
                Top(h, nameof(LevelSelector));
            }
        }

        [Fact]
        public void AnEnemyGettingPastFailsTheRoundAndTwoLossesOfferALowerDifficulty()
        {
            using (GameHarness h = Keyboard())
            {
                Game1.SetCurrentLevel(1);
                Game1.SetDifficulty(1);
                new RoundManager(1, true);
                Action lose = () =>
                {
                    EnemyManager enemies = Get<List<EnemyManager>>(PickSquad(h), "m_lEnemyManagers")[0];
                    // Hurry runs inside the condition, so every frame forces another spawn until
                    // an enemy is alive.
                    Assert.True(Until(h, () => { Hurry(enemies); return Living(enemies).Any(); }));
                    EnemyUnit alien = Living(enemies)[0];
                    // Moving an enemy past the left edge at x -1 fails the round.
                    alien.Position = new Microsoft.Xna.Framework.Vector2(-1, alien.Position.Y);
                    Top(h, nameof(FailScreen));
                    Settle(h);
                };

                lose();
                Assert.Equal(1, Game1.LoseCount);
                // Space picks Retry, which returns to the squad pick.
                h.Press("space");
                Top(h, nameof(RoundStartScreen));

                // Retry, Lower difficulty, Exit.
                lose();
                Assert.Equal(2, Game1.LoseCount);
                h.Press("Down");
                h.Press("space");
                Top(h, nameof(LowerDiffConfirm));
                Settle(h);
                h.Press("space");
                Top(h, nameof(RoundStartScreen));
                // Lowering the difficulty takes it from 1 to 0.
                Assert.Equal(0, Game1.GetDifficulty());

                // At the lowest difficulty: Retry, Exit.
                lose();
                // At difficulty 0 there is no Lower option, so a single Down reaches Exit.
                h.Press("Down");
                h.Press("space");
                Top(h, nameof(LevelSelector));
            }
        }

        [Fact]
        public void TutorialRunsItsThreePhasesWithTheirBoxesAndEndsInTwoAwardScreens()
        {
            using (GameHarness h = Keyboard())
            {
                Game1.SetDifficulty(1);
                new RoundManager(0, true);
                GlobalEditorScreen round = (GlobalEditorScreen)Top(h, nameof(GlobalEditorScreen));
                List<Cutscene.Cutscene> boxes = Get<List<Cutscene.Cutscene>>(round, "m_lCutscenes");
                List<EnemyManager> phases = Get<List<EnemyManager>>(round, "m_lEnemyManagers");
                // The key each of the three boxes waits for, in phase order.
                string[] keys = { "1", "1", "space" };
                bool[] seen = new bool[3];

                Assert.True(Until(h, () =>
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (boxes[i].IsWaitingInput())
                        {
                            seen[i] = true;
                            h.Press(keys[i]);
                        }
                        // A phase is hurried only once its box has shown.
                        if (seen[i])
                        {
                            Hurry(phases[i]);
                        }
                        // Every living enemy in every phase is killed on each frame, so no enemy
                        // can get past and lose the round.
                        KillAll(phases[i]);
                    }
                    return Game1.PeekScreen() is AwardScreen;
                }, 60));
                Assert.Equal(new[] { true, true, true }, seen);

                Screen first = Game1.PeekScreen();
                Settle(h);
                h.Press("space");
                // The first award screen is passed as not, so this waits for the second one.
                Top(h, nameof(AwardScreen), first);
                Settle(h);
                h.Press("space");
                Top(h, "StartupAnimScreen");
                // Winning the tutorial marks entry 0 as won and moves the current level on to 1.
                Assert.Equal(1, Game1.GetLevelsWon()[0]);
                Assert.Equal(1, Game1.GetCurrentLevel());
            }
        }

        [Fact]
        public void MeteorsLoseTheirOuterLayerToTheirColourOnTheBeatAndThirtyDestroyedWin()
        {
            using (GameHarness h = Keyboard())
            {
                Game1.SetCurrentLevel(7);
                Game1.SetDifficulty(0);
                new RoundManager(7, true);
                Screen game = Top(h, nameof(MeteorGame));
                // The first attempt is run out at once to reach the fail screen; Retry with the
                // offset restored starts a fresh MeteorGame.
                Mp3MusicPlayer.SecondaryOffset = PastTheEnd;
                Top(h, nameof(FailScreen));
                Mp3MusicPlayer.SecondaryOffset = 0;
                Settle(h);
                h.Press("space");
                game = Top(h, nameof(MeteorGame), game);

                // Destroyed as it passes the bottom edge, it goes back to the pool once.
                Meteor falling = Get<List<Meteor>>(game, "m_lActiveMeteors").First();
                foreach (RenderSprite layer in Get<List<RenderSprite>>(falling, "layerImages"))
                {
                    // Every layer is moved down to y 2000, below the bottom edge.
                    layer.Position = new Microsoft.Xna.Framework.Vector2(layer.Position.X, 2000);
                }
                // Layers are stripped one at a time until the meteor counts as destroyed.
                while (!falling.IsDestroyed())
                {
                    falling.DestroyOuterLayer();
                }
                h.Frames(1);
                // The meteor must appear exactly once in the queue after a frame, not twice.
                Assert.Single(Get<List<Meteor>>(game, "m_lMeteorQueue"), m => m == falling);

                // A score of 29 means the next destroyed meteor makes 30.
                Field(game, "m_iScore").SetValue(game, 29);
                Meteor meteor = Get<List<Meteor>>(game, "m_lActiveMeteors").OrderBy(m => m.Position.Y).First();
                // The colour is read again before each press, because each stripped layer reveals
                // a new one; the key is the colour index plus 1.
                Func<string> colour = () => (meteor.VisibleColorIndex() + 1).ToString();
                OnBeat(h, colour());
                OnBeat(h, colour());
                // The off-beat press strips nothing, so after two on-beat hits the third layer is
                // still there.
                OffBeat(h, colour());
                Assert.False(meteor.IsDestroyed());
                // Three layers.
                OnBeat(h, colour());
                Assert.True(meteor.IsDestroyed());

                // With 30 destroyed, running past the end of the music wins the round.
                Mp3MusicPlayer.SecondaryOffset = PastTheEnd;
                Top(h, nameof(AwardScreen));
            }
        }

        [Fact]
        public void JetpackBoostsAndChangesLaneOnTheBeatAndTheDistanceDecides()
        {
            using (GameHarness h = Keyboard())
            {
                // The campaign as written ends at level 9 (Game1 keeps 10 levels won), so the
                // program never reaches the jetpack level 13: its RoundManager is started directly.
                Game1.SetDifficulty(0);
                new RoundManager(13, false);
                Screen game = Top(h, nameof(JetpackGame));
                // The flyer is held in a private field.
                CharacterManager flyer = Get<CharacterManager>(game, "m_character");

                OnBeat(h, "1");
                // An on-beat 1 sets the speed to 30, and an off-beat 1 leaves it unchanged.
                Assert.Equal(30f, Get<float>(game, "m_speed"));
                OffBeat(h, "1");
                Assert.Equal(30f, Get<float>(game, "m_speed"));
                OnBeat(h, "2");
                // Key 2 moves the flyer to y 180 and key 4 to y 540; it moves over several frames,
                // so each check waits.
                Assert.True(Until(h, () => flyer.WorldPosition.Y == 180f, 5));
                OnBeat(h, "4");
                Assert.True(Until(h, () => flyer.WorldPosition.Y == 540f, 5));

                // Easy needs a distance of 150 (100 pixels each).
                Field(game, "dist").SetValue(game, 14900f);
                Mp3MusicPlayer.SecondaryOffset = PastTheEnd;
                Top(h, nameof(FailScreen));
                Mp3MusicPlayer.SecondaryOffset = 0;
                Settle(h);
                h.Press("space");
                game = Top(h, nameof(JetpackGame), game);
                Field(game, "dist").SetValue(game, 15000f);
                Mp3MusicPlayer.SecondaryOffset = PastTheEnd;
                Top(h, nameof(AwardScreen));
            }
        }

        [Fact]
        public void TheOtherTwoMinigamesShowOnlyTheFailScreenWhenTimeRunsOutShortOfTheScore()
        {
            using (GameHarness h = Keyboard())
            {
                // Constructed directly with the blank cutscene, so the minigame itself runs
                // straight away.
                new MineFieldGame(1, "cutscenes/blank", "music/audionaughtix/techtalk", "music/techtalk", 0, true, false, 5);
                Mp3MusicPlayer.SecondaryOffset = PastTheEnd;
                Screen fail = Top(h, nameof(FailScreen));
                // Five more frames leave the same fail screen on top, so no award screen follows
                // it.
                h.Frames(5);
                Assert.Same(fail, Game1.PeekScreen());
                // Removes the fail screen before the next minigame starts.
                Game1.PopScreen("Exit");

                // The offset is still PastTheEnd, so this minigame also runs out at once.
                new OrbitLaserGame(1, "cutscenes/blank", "music/audionaughtix/techtalk", "music/techtalk", 0, true, false, 5);
                fail = Top(h, nameof(FailScreen), fail);
                h.Frames(5);
                Assert.Same(fail, Game1.PeekScreen());
            }
        }

        [Fact]
        public void WinningLevelNineShowsTheFinalWinScreen()
        {
            using (GameHarness h = Keyboard())
            {
                Game1.SetCurrentLevel(9);
                new RoundManager(9, true);
                EnemyManager enemies = Get<List<EnemyManager>>(PickSquad(h), "m_lEnemyManagers")[0];
                Assert.True(Until(h, () =>
                {
                    Hurry(enemies);
                    KillAll(enemies);
                    return Game1.PeekScreen() is AwardScreen;
                }));
                // On the award screen, entry 9 of the levels won still reads 0.
                Assert.Equal(0, Game1.GetLevelsWon()[9]);
                Settle(h);
                // Leaving the award screen for level 9 leads to the final win screen.
                h.Press("space");
                Top(h, nameof(FinalWinScreen));
            }
        }
    }
}
