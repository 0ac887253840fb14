/*
 * Checks skeletal characters under a GameHarness. Joints move over time and return to their start,
 * mirroring reflects them across the feet, and a helmet skeleton hangs from a joint. Private
 * fields are read by reflection to reach the CharacterManager inside a screen or unit. Frames are
 * built as TimeTrackers with chosen total and elapsed times, so the results depend on exact
 * timestamps.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Player;
using Renderer;
using Screens;
using Skeleton;
using Xunit;

namespace PrototypeDefense.Tests
{
    [Collection("Game")]
    public class SkeletonTests
    {
        /// <summary>
        /// A frame ending at totalMs that lasted elapsedMs.
        /// </summary>
        private static TimeTracker Frame(int totalMs, int elapsedMs)
        {
            TimeTracker t = new TimeTracker();
            // Both total and elapsed time are set. The animation test shows that two frames with
            // the same total count as one.
            t.Update(new GameTime(TimeSpan.FromMilliseconds(totalMs), TimeSpan.FromMilliseconds(elapsedMs)));
            return t;
        }

        private static T Field<T>(object o, string name)
        {
            // If no private instance field has that name, GetField returns null and the GetValue
            // call throws.
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        [Fact]
        public void TitleScreenShowsTheCommanderAndTheMirroredColonelMoving()
        {
            using (GameHarness h = new GameHarness())
            {
                // After 320 frames the title screen must be on top of the stack.
                h.Frames(320);
                StartScreen title = Assert.IsType<StartScreen>(Game1.PeekScreen());
                CharacterManager commander = Field<CharacterManager>(title, "m_science");
                CharacterManager colonel = Field<CharacterManager>(title, "m_leader");
                Vector2 hand = commander.GetJoint(23).GetPosition();
                Vector2 pointing = colonel.GetJoint(23).GetPosition();

                // Joint 23 on both characters is sampled before and after 20 frames, and it must
                // have moved on each.
                h.Frames(20);

                Assert.NotEqual(hand, commander.GetJoint(23).GetPosition());
                Assert.NotEqual(pointing, colonel.GetJoint(23).GetPosition());
                // The colonel faces left: the hand he points with is left of his feet.
                Assert.True(colonel.GetJoint(23).GetPosition().X < colonel.WorldPosition.X - 20);
            }
        }

        [Fact]
        public void EveryOutfitHasTheAnimationsItsCallersSet()
        {
            // Ally outfits need animations 0 to 4, enemy outfits 0 to 3, and idle ones only 0. The
            // alien and bomber enemies use the ally set.
            int[] ally = { 0, 1, 2, 3, 4 }, enemy = { 0, 1, 2, 3 }, idle = { 0 };
            Dictionary<string, int[]> outfits = new Dictionary<string, int[]>();
            foreach (string n in new[] { "laser", "medic", "electric", "mortar", "rocker", "pyro", "redlaser", "physcic", "pizza", "jetpacker" })
            {
                outfits.Add("outfits/allies/" + n + "/outfit", ally);
            }
            foreach (string n in new[] { "cardboard", "snail", "bull", "armored", "slime", "tank", "bigAlien", "bigSlime", "fastSlime", "electrobyter", "dino", "mole", "bullet" })
            {
                outfits.Add("outfits/enemies/" + n + "/outfit", enemy);
            }
            outfits.Add("outfits/enemies/alien/outfit", ally);
            outfits.Add("outfits/enemies/bomber/outfit", ally);
            outfits.Add("outfits/others/commander/outfit", new[] { 0, 7 });
            outfits.Add("outfits/others/colonel/outfit", new[] { 0, 9 });
            outfits.Add("outfits/others/bombrow/outfit", idle);
            outfits.Add("outfits/others/bullhelm/outfit", idle);
            outfits.Add("outfits/others/armorhelm/outfit", idle);

            using (GameHarness h = new GameHarness())
            {
                foreach (KeyValuePair<string, int[]> outfit in outfits)
                {
                    OutfitData data = SceneRenderer.GetContentManager().Load<OutfitData>(outfit.Key);
                    foreach (int index in outfit.Value)
                    {
                        OutfitAnimation anim = data.Animations.Find(a => a.Index == index);
                        // Each listed animation must exist and have at least two keys.
                        Assert.True(anim != null && anim.Keys.Count >= 2, outfit.Key + " animation " + index);
                    }
                    CharacterManager c = new CharacterManager(outfit.Key);
                    // This compares references, so only outfits given the ally array itself, alien
                    // and bomber included, get the helmet and muzzle checks.
                    if (outfit.Value == ally)
                    {
                        // Allies wear helmets on the head and fire from the muzzle.
                        Assert.NotNull(c.GetFirstCharacterSprite(5));
                        // No assertion is made; the call passes as long as it does not throw.
                        c.GetJoint(23);
                    }
                }
            }
        }

        [Fact]
        public void AnAnimationMovesAJointOverTimeAndLoops()
        {
            using (GameHarness h = new GameHarness())
            {
                CharacterManager c = new CharacterManager("outfits/allies/laser/outfit");
                c.SetAnimation(2);
                // Uses animation 2, with positions computed before the first sample.
                c.RecalcPos();
                Vector2 start = c.GetJoint(23).GetPosition();

                // At 150 ms the joint has moved more than 5 away from its start.
                c.DrawUpdater(Frame(150, 150));
                Vector2 half = c.GetJoint(23).GetPosition();
                // Update in the same frame does not advance the animation again.
                c.Update(Frame(150, 150));
                Assert.Equal(half, c.GetJoint(23).GetPosition());
                Assert.True(Vector2.Distance(start, half) > 5);

                c.Update(Frame(300, 150));
                // At 300 ms the joint is back within 0.01 of where it started.
                Assert.True(Vector2.Distance(start, c.GetJoint(23).GetPosition()) < 0.01f);
            }
        }

        [Fact]
        public void MirrorFlipsAJointAroundTheFeet()
        {
            using (GameHarness h = new GameHarness())
            {
                CharacterManager c = new CharacterManager("outfits/allies/laser/outfit");
                // The feet are at x 500.
                c.WorldPosition = new Vector2(500, 400);
                c.RecalcPos();
                Vector2 facingRight = c.GetJoint(23).GetPosition();

                c.Mirror = true;
                c.RecalcPos();
                Vector2 facingLeft = c.GetJoint(23).GetPosition();

                Assert.True(facingRight.X > 520);
                // The mirrored x must be 1000 minus the unmirrored one, a reflection across 500;
                // for example, 540 becomes 460, and y stays the same.
                Assert.Equal(1000 - facingRight.X, facingLeft.X, 3);
                Assert.Equal(facingRight.Y, facingLeft.Y, 3);
                // The sprite on joint 5 gets a negative horizontal scale.
                Assert.True(c.GetFirstCharacterSprite(5).GetSprite().SurfaceScale.X < 0);
            }
        }

        [Fact]
        public void ABullHelmFollowsItsUnitsHead()
        {
            using (GameHarness h = new GameHarness())
            {
                AllyUnit unit = new AllyUnit(1, 0, 100, "outfits/allies/laser/outfit", 3);
                CharacterManager character = Field<CharacterManager>(unit, "m_character");
                // The unit's character carries a bullhelm skeleton as the first child of joint 5.
                CharacterManager helm = character.GetChildSkeleton(5)[0];
                Assert.Equal("outfits/others/bullhelm/outfit", helm.GetResourceFilename());

                unit.Position = new Vector2(400, 370);
                unit.Action(2);
                character.DrawUpdater(Frame(100, 100));

                // After one 100 ms draw update the helm sits on joint 5 and has a greater depth
                // than sprite 5. Joint 23 has no child.
                Assert.Equal(character.GetJoint(5).GetPosition(), helm.WorldPosition);
                Assert.True(helm.GetFirstCharacterSprite(0).GetSprite().Depth > character.GetFirstCharacterSprite(5).GetSprite().Depth);
                Assert.Null(character.GetChildSkeleton(23));
            }
        }
    }
}
