/*
 * Checks how cutscenes hold or release a round, both inside a running game and by updating loaded
 * cutscene files directly. A level's briefing plays on a StartupAnimScreen and then hands over to
 * the squad pick. A tutorial box stops its scene's clock until the key it names is pressed. A
 * sweep over every cutscene file checks that only the tutorials ever wait for input.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Renderer;
using Screens;
using Skeleton;
using Xunit;

namespace PrototypeDefense.Tests
{
    [Collection("Game")]
    public class CutsceneTests
    {
        [Fact]
        public void BriefingPlaysForThreeSecondsThenTheSquadPickFollows()
        {
            using (GameHarness h = new GameHarness())
            {
                // Constructing the RoundManager starts level 1's screens on Game1's stack; the
                // object itself is not kept.
                new RoundManager(1, false);
                h.Frames(30);
                // Compared by type name because the test does not refer to the briefing screen's
                // type.
                Assert.Equal("StartupAnimScreen", Game1.PeekScreen().GetType().Name);

                // Each frame is at least 1/60 s of game time; past 3000 ms "CutsceneEnded" reaches
                // the RoundManager, which opens the squad pick.
                h.Frames(160);
                Assert.IsType<RoundStartScreen>(Game1.PeekScreen());
            }
        }

        [Fact]
        public void TutorialBoxHoldsTheRoundUntilItsKeyIsPressed()
        {
            using (GameHarness h = new GameHarness())
            {
                // The keyboard controller makes the round load the keyboard version of the
                // tutorial box.
                ControlManager.SetController(PlayerControllerType.Keyboard);
                new RoundManager(0, false);
                GlobalEditorScreen round = Assert.IsType<GlobalEditorScreen>(Game1.PeekScreen());
                // The cutscene list is private and is read by reflection; entry 0 is the box the
                // round opens with.
                FieldInfo field = typeof(GlobalEditorScreen).GetField("m_lCutscenes", BindingFlags.NonPublic | BindingFlags.Instance);
                Cutscene.Cutscene scene = ((List<Cutscene.Cutscene>)field.GetValue(round))[0];

                h.Frames(30);
                Assert.True(scene.IsWaitingInput());
                // A key other than the one the box names leaves it waiting and its time still at
                // 0.
                h.Press("2");
                Assert.True(scene.IsWaitingInput());
                Assert.Equal(0, scene.GetTime());

                // The keyboard box names key 1.
                h.Press("1");
                Assert.False(scene.IsWaitingInput());
                Assert.True(scene.GetTime() > 0);
            }
        }

        [Fact]
        public void BlankAndBriefingsNeverWaitAndTutorialsDo()
        {
            using (GameHarness h = new GameHarness())
            {
                // 1 blank, 27 briefings, 8 controller-specific tutorials and tutorial2 make 37
                // files.
                List<string> names = new List<string> { "cutscenes/blank" };
                for (int i = 1; i <= 27; i++)
                {
                    names.Add("cutscenes/cutscene" + i);
                }
                foreach (string tag in new[] { "controller", "guitar", "drum", "keyboard" })
                {
                    names.Add("cutscenes/tutorial1" + tag);
                    names.Add("cutscenes/tutorial3" + tag);
                }
                names.Add("cutscenes/tutorial2");

                // One tracker updated once with 20 ms elapsed is reused for every Update, so each
                // call moves a scene on by 20 ms.
                TimeTracker frame = new TimeTracker();
                frame.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(20)));
                foreach (string name in names)
                {
                    Cutscene.Cutscene scene = CharacterResourceManager.LoadCutscene(name);
                    bool waited = false;
                    for (int i = 0; i < 200; i++)
                    {
                        scene.Update(frame);
                        // Once set, waited stays true: no input is ever given here, so a waiting
                        // scene stays waiting.
                        waited |= scene.IsWaitingInput();
                    }
                    // The name is passed as the failure message, so the report names the file that
                    // broke the rule.
                    Assert.True(waited == name.Contains("tutorial"), name);
                    // A scene that never waits must read exactly 4000 ms, which is 200 updates ×
                    // 20 ms, so it can neither stop early nor skip time.
                    Assert.True(waited || scene.GetTime() == 4000, name);
                }
            }
        }
    }
}
