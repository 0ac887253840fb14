/*
 * Exercises round rules through the real game types inside a GameHarness. Content files are loaded
 * and checked for matching list lengths, id and row ranges, and timing against the beat tracks.
 * Small spawn schedules and beat tracks are built in memory, and an EnemyManager is advanced by
 * feeding the shared TimeTracker one frame length per Tick. Tests that need key presses and music
 * build a Round screen, which wires enemies, allies, controls and one RateManager together, and
 * then step the harness frame by frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Enemies;
using ImportData;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Player;
using Rates;
using Renderer;
using Screens;
using Weapons;
using Xunit;

namespace PrototypeDefense.Tests
{
    /// <summary>
    /// The rules a round rests on: its data, the beat window, the spawn schedule, damage types,
    /// and winning or losing.
    /// </summary>
    [Collection("Game")]
    public class RoundTests
    {
        /// <summary>
        /// xUnit builds a new instance of this class for each test, so every test starts with a
        /// fresh tracker. Tick and the charger test both update it.
        /// </summary>
        private readonly TimeTracker m_time = new TimeTracker();

        /// <summary>
        /// Entries are (delay ms, unit id, row); SpawnTimes are the running totals, as in the data files.
        /// </summary>
        private static SpawnerImportData Schedule(params (int delay, int unit, int row)[] entries)
        {
            SpawnerImportData data = new SpawnerImportData();
            foreach ((int delay, int unit, int row) in entries)
            {
                data.SpawnDelays.Add(delay);
                // SpawnTimes gets the sum of all delays so far. For example, entries (1000, …)
                // then (500, …) give times 1000 and 1500.
                data.SpawnTimes.Add(data.SpawnDelays.Sum());
                data.UnitIDs.Add(unit);
                data.Rows.Add(row);
            }
            return data;
        }

        private static RateImportData Beats(int endTime, params int[] times)
        {
            RateImportData data = new RateImportData();
            // All beats go into a single pattern with one end time. The content test likewise
            // expects exactly one pattern per track.
            data.Patterns.Add(times.Select(t => new RateBeatImportData { Time = t }).ToList());
            data.EndTimes.Add(endTime);
            return data;
        }

        /// <summary>
        /// Enemies from the schedule facing an ally line with no units, so nothing stops them.
        /// </summary>
        private static EnemyManager Enemies(params (int, int, int)[] entries)
        {
            EnemyManager enemies = new EnemyManager(Schedule(entries));
            // Only the enemy side is linked here. Unlike Round, the allies get no SetEnemyManager
            // call and no weapons.
            enemies.SetAllyManager(new AllyManager(new AllyControlManager(), false, true), null);
            return enemies;
        }

        private void Tick(EnemyManager enemies, int ms)
        {
            // Only the elapsed span is set; total game time stays zero.
            m_time.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(ms)));
            enemies.Update(m_time);
        }

        private static int Count(EnemyManager enemies)
        {
            // Adds up the enemies in lanes 0 to 4. A unit scheduled on row -1 is still found in
            // one of these lanes, as the spawn test checks.
            return Enumerable.Range(0, 5).Sum(i => enemies.AllEnemies(i).Count);
        }

        [Fact]
        public void EveryScheduleAndBeatTrackLoadsAndCanBeWonBeforeTheEnd()
        {
            using (new GameHarness())
            {
                ContentManager content = SceneRenderer.GetContentManager();
                // Holds the smallest end time over the tracks, leaving out the one excluded below.
                // Every schedule must fit inside it.
                int shortestRound = int.MaxValue;
                foreach (string song in new[] { "techtalk", "NipTheSlipple80perc", "Rocket", "GetAMoveOn", "ecstasyX",
                    "vanishinghorizon", "quirkyjerk", "nightrave", "configurer" })
                {
                    RateImportData beats = content.Load<RateImportData>("music/" + song);
                    List<int> times = beats.Patterns.Single().Select(b => b.Time).ToList();
                    // Beat times must already be ascending, and each track's last beat must fall
                    // after its end time.
                    Assert.Equal(times.OrderBy(t => t), times);
                    Assert.True(times.Last() > beats.EndTimes.Last(), song);
                    if (song != "configurer")
                    {
                        shortestRound = Math.Min(shortestRound, beats.EndTimes.Last());
                    }
                }

                HashSet<int> types = new HashSet<int>();
                // Covers schedules 01 to 24 except 14, plus filler and three tutorials.
                IEnumerable<string> names = Enumerable.Range(1, 24).Where(i => i != 14).Select(i => "Normal/enemies" + i.ToString("00"))
                    .Concat(new[] { "Normal/filler", "tutorial1enemies", "tutorial2enemies", "tutorial3enemies" });
                foreach (string name in names)
                {
                    SpawnerImportData s = content.Load<SpawnerImportData>("EnemySpawners/" + name);
                    // The four parallel lists must all have the same length as SpawnDelays.
                    Assert.All(new[] { s.SpawnTimes.Count, s.UnitIDs.Count, s.Rows.Count }, n => Assert.Equal(s.SpawnDelays.Count, n));
                    Assert.All(s.UnitIDs, id => Assert.InRange(id, 0, 13));
                    Assert.All(s.Rows, row => Assert.InRange(row, -1, 4));
                    // A minute left after the last entry for the squad to finish it.
                    Assert.True(s.SpawnDelays.Sum() + 60000 <= shortestRound, name);
                    types.UnionWith(s.UnitIDs);
                }
                // The ids are limited to 0 to 13, so fourteen distinct ids means each one is used
                // by at least one schedule.
                Assert.Equal(14, types.Count);
            }
        }

        /// <summary>
        /// A round's pieces joined and run as GlobalEditorScreen joins and runs them, on Game1's stack:
        /// four lasers against the schedule, to the given beats of the song.
        /// </summary>
        private sealed class Round : Screen
        {
            public readonly EnemyManager Enemies;
            public readonly RateManager Beat;
            private readonly AllyControlManager m_control = new AllyControlManager();
            private readonly AllyManager m_allies;

            /// <summary>
            /// Links the two managers to each other and both to the same RateManager. It then gives
            /// the allies four lasers and starts the music that the tests pause and unpause.
            /// </summary>
            public Round(SpawnerImportData spawns, RateImportData beats) : base(false, false, false)
            {
                Enemies = new EnemyManager(spawns);
                Beat = new RateManager(beats);
                m_allies = new AllyManager(m_control, false, true);
                Enemies.SetAllyManager(m_allies, null);
                m_allies.SetEnemyManager(Enemies);
                m_allies.SetWeapons(Enumerable.Repeat(WeaponTypes.WEAP_LASER, 4).ToList(), 0);
                m_allies.SetRateManager(Beat);
                Enemies.SetRateManager(Beat);
                MusicPlayer.Mp3MusicPlayer.Initialize("music/incompletech/Rocket", false, true);
            }

            public override void HandleInput(TimeTracker gameTime)
            {
                m_control.HandleInput(gameTime, m_allies.Weapons);
                m_allies.HandleInput(gameTime);
            }

            public override void Update(TimeTracker gameTime)
            {
                // Controls update first, then allies, then enemies; Draw goes the other way.
                m_control.Update(gameTime);
                m_allies.Update(gameTime);
                Enemies.Update(gameTime);
            }

            public override void Draw(TimeTracker gameTime)
            {
                Enemies.Draw(gameTime);
                m_allies.Draw(gameTime);
                m_control.Draw(gameTime);
            }
        }

        [Fact]
        public void AColourOffTheBeatGreysTheMarkerAndOnTheBeatFires()
        {
            using (GameHarness h = new GameHarness())
            {
                ControlManager.ActiveMenuIndex = 4;
                // The schedule has one unit of id 6 in lane 2 after 10 ms, and the beats fall at
                // 1000, 2000, 3000 and 4000 ms.
                Round round = new Round(Schedule((10, 6, 2)), Beats(60000, 1000, 2000, 3000, 4000));
                RateManager beat = round.Beat;

                // The music is paused while the key goes down, so the press lands at a known time.
                for (int i = 0; i < 300 && beat.CurTimer < 500; i++)
                {
                    h.Frames(1);
                }
                // The loop stops once CurTimer reaches 500 ms or 300 frames have run. Either way
                // this is well past the 10 ms spawn, so the unit is in lane 2.
                EnemyUnit bomber = round.Enemies.AllEnemies(2).Single();
                MusicPlayer.Mp3MusicPlayer.Pause();
                Assert.False(beat.IsMarked());
                // Around 500 ms, halfway between beats, key 1 marks the beat instead of firing,
                // and the unit lives.
                h.Press("1");
                Assert.True(beat.IsMarked());
                Assert.True(bomber.Alive);

                MusicPlayer.Mp3MusicPlayer.Unpause();
                // Runs until the next transition is the 2000 ms beat and the timer is within 30 ms
                // of it.
                for (int i = 0; i < 300 && (beat.TransitionTime != 2000 || beat.CurTimer < 1970); i++)
                {
                    h.Frames(1);
                }
                MusicPlayer.Mp3MusicPlayer.Pause();
                // Pressed at 1970 to 2100 ms, inside the window around the 2000 ms beat, the mark
                // is gone and the same key fires and kills the unit.
                Assert.InRange(beat.CurTimer, 1970, 2100);
                Assert.False(beat.IsMarked());
                h.Press("1");
                Assert.False(bomber.Alive);
            }
        }

        [Fact]
        public void ABeatTrackRunsOnPastTwiceItsEndTime()
        {
            using (GameHarness h = new GameHarness())
            {
                // The track ends at 100 with beats at 50, 100 and 150. The loop stops once the
                // timer passes 250 ms, or after 60 frames.
                RateManager beat = new RateManager(Beats(100, 50, 100, 150));
                MusicPlayer.Mp3MusicPlayer.Initialize("music/incompletech/Rocket", false, true);
                for (int i = 0; i < 60 && beat.CurTimer <= 2 * beat.EndTime + 50; i++)
                {
                    h.Frames(1);
                    beat.Update(m_time);
                }
                // The timer keeps counting well beyond the end time rather than stopping or
                // wrapping.
                Assert.True(beat.CurTimer > 2 * beat.EndTime + 50);
            }
        }

        [Fact]
        public void EachScheduledEnemyEntersItsLaneAfterItsDelay()
        {
            using (new GameHarness())
            {
                // Unit 2 is due in lane 3 at 1000 ms, and unit 3 on row -1 at 1500 ms.
                EnemyManager enemies = Enemies((1000, 2, 3), (500, 3, -1));
                Tick(enemies, 900);
                // After 900 ms of frames nothing has appeared. By 1100 ms the first unit is in
                // lane 3.
                Assert.Equal(0, Count(enemies));
                Tick(enemies, 200);
                Assert.Equal(2, enemies.AllEnemies(3).Single().Type());
                Tick(enemies, 400);
                // At 1500 ms only one unit is counted; the second shows up by 1700 ms.
                Assert.Equal(1, Count(enemies));
                Tick(enemies, 200);
                Assert.Equal(2, Count(enemies));
                // The row -1 unit is found in some lane between 0 and 4.
                Assert.Contains(Enumerable.Range(0, 5).SelectMany(enemies.AllEnemies), e => e.Type() == 3);
            }
        }

        [Fact]
        public void DamageTypesSlowBlindKnockBackAndKill()
        {
            using (new GameHarness())
            {
                EnemyManager enemies = Enemies((10, 2, 2));
                Tick(enemies, 20);
                EnemyUnit alien = enemies.AllEnemies(2).Single();
                // The unit walks for a first second. Over the next second its x drops by more than
                // 50, so it moves leftward.
                Tick(enemies, 1000);
                float x = alien.Position.X;
                Tick(enemies, 1000);
                float walked = x - alien.Position.X;
                Assert.True(walked > 50);

                x = alien.Position.X;
                // After sticky damage with 3000, the next second's walk shrinks to 5 to 15 percent
                // of the normal one.
                alien.Damage((int)eDamageTypes.DAMAGE_STICKY, 3000);
                Tick(enemies, 1000);
                Assert.InRange(x - alien.Position.X, walked * 0.05f, walked * 0.15f);

                x = alien.Position.X;
                // Damage type 3 with 1000 holds the unit at exactly the same x through 900 ms.
                alien.Damage(3, 1000);
                Tick(enemies, 900);
                Assert.Equal(x, alien.Position.X);

                // Explosion damage is given x + 300 as its value. Within 500 ms the unit is
                // floating and pushed 150 to 250 to the right.
                alien.Damage((int)eDamageTypes.DAMAGE_EXPLOSION, x + 300);
                Tick(enemies, 500);
                Assert.True(alien.IsFloating());
                Assert.InRange(alien.Position.X - x, 150, 250);

                // Normal damage of 1000 kills at once, with no update needed.
                alien.Damage((int)eDamageTypes.DAMAGE_NORMAL, 1000);
                Assert.False(alien.Alive);
            }
        }

        [Fact]
        public void ASpawnerWalksAgainAfterEachRest()
        {
            using (new GameHarness())
            {
                // A single unit of id 7 in lane 2.
                EnemyManager enemies = Enemies((10, 7, 2));
                Tick(enemies, 20);
                EnemyUnit spawner = enemies.AllEnemies(2).Single();
                // With the spawn frame's 20 ms, five 96 ms frames end a 500 ms walk exactly.
                for (int i = 0; i < 20; i++)
                {
                    Tick(enemies, 96);
                }
                float x = spawner.Position.X;
                for (int i = 0; i < 20; i++)
                {
                    Tick(enemies, 100);
                }
                // After twenty more 100 ms frames it has moved left of where that walk ended, so
                // it walked again after resting.
                Assert.True(spawner.Position.X < x);
            }
        }

        [Fact]
        public void AChargerSpendsItsWholeChargeOnOneShot()
        {
            using (new GameHarness())
            {
                // Difficulty is set before the enemies and weapon are built.
                Game1.SetDifficulty(1);
                EnemyManager enemies = Enemies((10, 2, 2));
                Tick(enemies, 20);
                EnemyUnit alien = enemies.AllEnemies(2).Single();
                ChargerWeapon charger = new ChargerWeapon(enemies, 0);
                AllyUnit firer = new AllyUnit(0, 2, 100, "outfits/allies/laser/outfit", 0);
                m_time.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(60)));
                charger.UpdateWeapon(m_time);
                // The weapon charges for one 60 ms update and then fires on lane 2, and the unit
                // survives.
                charger.Fire(firer, firer.Position, 0, 2, 1, 1);
                Assert.True(alien.Alive);
                // Again within the 100 ms cooldown, which its 1 ms recharge allows.
                charger.UpdateWeapon(m_time);
                // The second shot, fired after the first has spent the charge, leaves the unit
                // alive too.
                charger.Fire(firer, firer.Position, 0, 2, 1, 1);
                Assert.True(alien.Alive);
            }
        }

        [Fact]
        public void TheRoundIsWonWhenEveryEnemyIsDeadAndLostWhenOneGetsPast()
        {
            using (new GameHarness())
            {
                // Unit 2 goes in lane 0 and unit 8 in lane 4, 10 ms apart. Two 20 ms ticks bring
                // both in.
                EnemyManager won = Enemies((10, 2, 0), (10, 8, 4));
                Tick(won, 20);
                Tick(won, 20);
                Assert.Equal(2, Count(won));
                won.AllEnemies(0).Single().Damage(0, 1000);
                Tick(won, 200);
                // Damage type 0 with 1000 kills the first unit. With one still alive, the round is
                // not completed.
                Assert.False(won.Completed);
                won.AllEnemies(4).Single().Damage(0, 1000);
                for (int i = 0; i < 10; i++)
                {
                    Tick(won, 200);
                }
                // Ten 200 ms frames after the second one dies, Completed is set and no escape is
                // recorded.
                Assert.True(won.Completed);
                Assert.False(won.EnemyEscaped);

                EnemyManager lost = Enemies((10, 2, 1));
                // With no ally units in the way, a lone unit walks until it escapes. This is
                // checked for up to 300 frames of 100 ms each.
                for (int i = 0; i < 300 && !lost.EnemyEscaped; i++)
                {
                    Tick(lost, 100);
                }
                Assert.True(lost.EnemyEscaped);
                Assert.False(lost.Completed);
            }
        }
    }
}
