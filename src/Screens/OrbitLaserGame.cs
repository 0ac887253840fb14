/*
 * Runs a timed minigame screen in which a laser fires every 3000 ms at four randomly placed
 * TargetSpot markers and scores a hit for each front enemy that is close enough to a marker.
 * Per-phase data (cutscene, enemy manager, rate manager, song, control freeze time) sits in
 * parallel lists that AddPhase fills together and m_iModeIndex reads. The constructor wires the
 * first phase's managers to one AllyManager and places the markers. Update drives the laser cycle,
 * counts down the control freeze and moves through the phases. When the rate manager's time runs
 * out, it compares hits to the needed score and opens a FailScreen or an AwardScreen.
 * OnRegainFocus turns the result that a covering screen returns into a pop of this screen, or into
 * unpausing the music.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ImportData;
using Enemies;
using Cutscene;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Player;
using MusicPlayer;
using PrototypeDefense;
using Renderer;
using Rates;
using Skeleton;


namespace Screens
{
    /// <summary>
    /// Weapon kinds passed to AllyManager.SetWeapons; this screen fills all four weapon slots with
    /// WEAP_PUSH.
    /// </summary>
    public enum WeaponTypes
    {
        WEAP_LASER,
        WEAP_MEDIC,
        WEAP_LIGHTNING,
        WEAP_MORTAR,
        WEAP_EXPLOSIVE,

        WEAP_FIRE,
        WEAP_PUNCTURE,
        WEAP_PUSH,
        WEAP_STICKY,
        WEAP_CHARGER,

        WEAP_BLIND,
    };

    public class OrbitLaserGame : Screen
    {
        /// <summary>
        /// Milliseconds per phase before the player's controls go live; Update counts the current
        /// entry down, and while it is positive the control manager only gets EscapeUpdate.
        /// </summary>
        List<int> m_lControlStartTimes;
        /// <summary>
        /// These lists and m_lSongs stay index-aligned because AddPhase appends to all of them at
        /// once, so m_iModeIndex selects matching entries.
        /// </summary>
        List<EnemyManager> m_lEnemyManagers;
        List<Cutscene.Cutscene> m_lCutscenes;
        List<RateManager> m_lRateManagers;
        /// <summary>
        /// Current phase; it only advances when that phase's enemy manager reports Completed and a
        /// later phase exists.
        /// </summary>
        int m_iModeIndex;
        AllyManager m_allyManager;
        AllyControlManager m_control;
        RenderSprite m_bg;

        /// <summary>
        /// Set once a result is decided, so the escape and completion branch in Update cannot open
        /// a second FailScreen on later frames.
        /// </summary>
        bool m_bEndingLevel;

        /// <summary>
        /// Level 0 enables the tutorial event in Update; after an award, OnRegainFocus changes it
        /// to -1.
        /// </summary>
        int m_iLevelNum;
        bool m_bTutorialDestroyed;

        List<String> m_lSongs;

        /// <summary>
        /// The four markers, shared with each enemy manager through SetAllyManager; Update empties
        /// and refills this same list instance, so holders of the reference see the new markers.
        /// </summary>
        List<Enemies.EnemyUnit> m_targets;
        /// <summary>
        /// Milliseconds until the markers are rerolled; the laser is live during the last 500 ms of
        /// each cycle.
        /// </summary>
        int laserTimer;
        /// <summary>
        /// Hit count as text, rebuilt only when a hit lands, so Draw does not format it every
        /// frame.
        /// </summary>
        String numDestroyed;
        int m_iTargetsHit;
        SpriteImage particleImg;

        bool m_bLatestLevel;
        /// <summary>
        /// Hits needed when time runs out to earn the AwardScreen instead of the FailScreen; Draw
        /// shows it under the hit count.
        /// </summary>
        int m_iNeededScore;

        //start cutscene, enemy manager, allies, music, control freeze time
        public OrbitLaserGame(int level, String startCutscene, String startMusic,
            String startRate, int controlStartTime, bool startPlayMusic, bool latestLevel,
            int neededScore)
            : base(false, false, false)
        {
            m_iNeededScore = neededScore;
            m_bLatestLevel = latestLevel;
            m_iTargetsHit = 0;
            numDestroyed = "0";
            m_targets = new List<EnemyUnit>();
            m_bTutorialDestroyed = false;
            m_iLevelNum = level;
            m_bEndingLevel = false;
            m_iModeIndex = 0;
            m_lControlStartTimes = new List<int>();
            m_lEnemyManagers = new List<EnemyManager>();
            m_lCutscenes = new List<Cutscene.Cutscene>();
            m_lRateManagers = new List<RateManager>();
            m_lSongs = new List<string>();


            // The returned Song is not kept; the music player later gets the asset name from
            // m_lSongs.
            SceneRenderer.GetContentManager().Load<Song>(startMusic);
            
            // Must come before any list is indexed with m_iModeIndex (0), otherwise those lists
            // would be empty and indexing would throw.
            AddPhase(startCutscene, startMusic, startRate, controlStartTime);

            m_bg = SpriteManager.GetSprite("images/backdrops/bg", SceneRenderer.GetScreenDim() / 2, -10);
            
            m_control = new AllyControlManager();
            m_allyManager = new AllyManager(m_control, true, false);
            // The ally and enemy managers are given references to each other, and the enemy
            // manager also receives the shared marker list.
            m_lEnemyManagers[m_iModeIndex].SetAllyManager(m_allyManager, m_targets);
            m_allyManager.SetEnemyManager(m_lEnemyManagers[m_iModeIndex]);

            List<WeaponTypes> weapons = new List<WeaponTypes>();

            weapons.Add(WeaponTypes.WEAP_PUSH);
            weapons.Add(WeaponTypes.WEAP_PUSH);
            weapons.Add(WeaponTypes.WEAP_PUSH);
            weapons.Add(WeaponTypes.WEAP_PUSH);

            m_allyManager.SetWeapons(weapons, 0);

            // Both managers use the same phase rate manager; Update sets them again when the
            // control freeze ends.
            m_allyManager.SetRateManager(m_lRateManagers[m_iModeIndex]);
            m_lEnemyManagers[m_iModeIndex].SetRateManager(m_lRateManagers[m_iModeIndex]);

            GC.Collect();

            // With startPlayMusic false, whatever is playing fades out; the phase song then starts
            // in Update when the freeze reaches zero.
            if (startPlayMusic)
            {
                Mp3MusicPlayer.Initialize(m_lSongs[m_iModeIndex], false, true);
                Mp3MusicPlayer.FadeIn();
            }
            else
            {
                Mp3MusicPlayer.FadeOut();
            }

            // Markers 0 to 3 each get a random X between 300 and the screen width; Update indexes
            // m_targets[0..3], so exactly four must exist.
            m_targets.Add(new TargetSpot(0, m_lEnemyManagers[m_iModeIndex], SceneRenderer.GetRand(300, SceneRenderer.GetScreenDim().X)));
            m_targets.Last().Initialize();
            m_targets.Add(new TargetSpot(1, m_lEnemyManagers[m_iModeIndex], SceneRenderer.GetRand(300, SceneRenderer.GetScreenDim().X)));
            m_targets.Last().Initialize();
            m_targets.Add(new TargetSpot(2, m_lEnemyManagers[m_iModeIndex], SceneRenderer.GetRand(300, SceneRenderer.GetScreenDim().X)));
            m_targets.Last().Initialize();
            m_targets.Add(new TargetSpot(3, m_lEnemyManagers[m_iModeIndex], SceneRenderer.GetRand(300, SceneRenderer.GetScreenDim().X)));
            m_targets.Last().Initialize();

            laserTimer = 3000;
            particleImg = SpriteManager.GetImage("images/other/fireparticle");
        }

        /// <summary>
        /// Appends one phase: it loads the cutscene and the rate data from content and records the
        /// song name and the freeze time; call it before Update advances past the last existing
        /// phase.
        /// </summary>
        public void AddPhase(string cutscene, string music, string rates, int controlStartTime)
        {
            m_lCutscenes.Add(
                CharacterResourceManager.LoadCutscene(cutscene));
            m_lEnemyManagers.Add(new EnemyManager());
            m_lRateManagers.Add(new RateManager(SceneRenderer.GetContentManager().Load<RateImportData>(rates)));
            m_lSongs.Add(music);
            m_lControlStartTimes.Add(controlStartTime);
        }

        /// <summary>
        /// Drawn in order: cutscene, backdrop, enemies, allies, control overlay, score text,
        /// countdown, markers.
        /// </summary>
        public override void Draw(TimeTracker gameTime)
        {
            m_lCutscenes[m_iModeIndex].Draw(gameTime);

            m_bg.Draw(gameTime);

            m_lEnemyManagers[m_iModeIndex].Draw(gameTime);
            m_allyManager.Draw(gameTime);
            m_control.Draw(gameTime);
            // The hit count sits 150 px above screen centre, and the needed score 100 px above it.
            SceneRenderer.DrawString(fonts.MODESTO, numDestroyed, SceneRenderer.GetScreenDim() / 2 - new Vector2(10, 150), Color.White);
            SceneRenderer.DrawString(fonts.MODESTO, m_iNeededScore.ToString(), SceneRenderer.GetScreenDim() / 2 - new Vector2(10, 100), Color.White);
            
            // Rate manager times are in milliseconds; for example, EndTime 60000 and CurTimer
            // 52500 give 7.5 seconds left.
            float timeLeft = (m_lRateManagers[m_iModeIndex].EndTime - m_lRateManagers[m_iModeIndex].CurTimer) / 1000f;
            if (timeLeft < 10 && timeLeft > 0)
            {
                // Alpha swings between 0.2 and 0.8; at 7.5 s left, sin(10) ≈ -0.544, so alpha ≈
                // 0.337 and A ≈ 85, and the digit shown is the truncated 7.
                float alpha = .5f + .3f * (float)(Math.Sin((10 - timeLeft) * 4));
                Color col = Color.Red;
                col.A = (byte)(alpha * 255);
                SceneRenderer.DrawString(fonts.MODESTO, ((int)timeLeft).ToString(), SceneRenderer.GetScreenDim() / 2 - new Vector2(10, 200), col);
            }
            foreach (EnemyUnit targ in m_targets)
            {
                targ.Draw(gameTime);
            }
        }
        public override void HandleInput(TimeTracker gameTime)
        {
            // Pauses when Start is pressed, or when the active controller is disconnected and no
            // keyboard is present; music is paused first, and OnRegainFocus unpauses it.
            if (ControlManager.PressedStart(ControlManager.ActiveMenuIndex) ||
                (!ControlManager.ControlConn(ControlManager.ActiveMenuIndex) && !ControlManager.HasKeyboard))
            {
                Mp3MusicPlayer.Pause();
                new PauseScreen();
            }

            // The cutscene always takes input; the allies take input only when the cutscene is not
            // waiting, and the controls only after the freeze.
            m_lCutscenes[m_iModeIndex].HandleInput(gameTime);
            if (!m_lCutscenes[m_iModeIndex].IsWaitingInput())
            {
                if (m_lControlStartTimes[m_iModeIndex] <= 0)
                {
                    m_control.HandleInput(gameTime, m_allyManager.Weapons);
                }
                m_allyManager.HandleInput(gameTime);
            }
        }
        public override void Update(TimeTracker gameTime)
        {
            float timeLeft = (m_lRateManagers[m_iModeIndex].EndTime - m_lRateManagers[m_iModeIndex].CurTimer) / 1000f;
            
            
            

            //if beaten
            if (m_lEnemyManagers[m_iModeIndex].Completed || timeLeft <= 0)
            {
                if (m_iModeIndex >= m_lEnemyManagers.Count() - 1 || timeLeft <= 0)
                {
                    m_allyManager.ResetAnims();
                    // Only while this is the top screen: a FailScreen above keeps updating it, and
                    // no second result may be pushed over that one.
                    if (timeLeft <= 0 && PrototypeDefense.Game1.PeekScreen() == this)
                    {
                        // Reaching the needed score leads to the award instead.
                        if (m_iNeededScore > m_iTargetsHit)
                        {
                            m_bEndingLevel = true;
                            new FailScreen(m_iLevelNum, m_bLatestLevel);
                        }
                        else
                        {
                            new AwardScreen(new Vector2(-390, -50), "You fought back the evil menace of aliens, freaks who blew themselves up, bull-men,\nand small yet surprisingly frustrating blobs. The earth is safe again thanks to you!\nBut for how long? Can peace truly last? Only time will tell.\n\nTo be continued...", "",
                                "outfits/others/commander/outfit", true,
                                m_iLevelNum, -1, 3, m_bLatestLevel, true, false, 0, 0);
                        }
                    }

                }
            }
            


            // The waiting state is captured before the cutscene updates, so that the switch into
            // waiting can be detected.
            bool cutsceneWaiting = m_lCutscenes[m_iModeIndex].IsWaitingInput();
            //update the cutscene
            m_lCutscenes[m_iModeIndex].Update(gameTime);
            //if the cutscene went from not waiting to waiting, stop the allies and pause the music
            if (!cutsceneWaiting && m_lCutscenes[m_iModeIndex].IsWaitingInput() != cutsceneWaiting)
            {
                m_allyManager.ResetAnims();
                Mp3MusicPlayer.Pause();
            }

            laserTimer -= gameTime.ElapsedMilli;
            // True only on the frame the timer crosses 500 from above: with 520 and 30 ms elapsed,
            // the timer becomes 490, and 490+30 > 500 while 490 < 500. Each marker then emits a
            // cyan particle moving upward.
            if (laserTimer + gameTime.ElapsedMilli > 500 && laserTimer < 500)
            {
                for (int j = 0; j < 4; j++)
                {
                    ParticleManager.GetParticle().Initialize(particleImg, m_targets[j].Position, -1, 500, new Vector2(0, -500), true,
                    Color.Cyan, Color.Cyan, 50, 200, true, new Vector2(0, 0));
                }
            }
            // Runs on every frame of the 500 ms window, so an enemy that stays in range takes 200
            // damage and adds one hit on each of those frames.
            if (laserTimer < 500)
            {
                for (int i = 0; i < 4; i++)
                {
                    EnemyUnit targ = m_lEnemyManagers[m_iModeIndex].GetFrontEnemy(i, 0, true);
                    if (targ != null)
                    {
                        // Only horizontal distance counts: an enemy at X 640 against a marker at
                        // 670 is 30 px away and is hit.
                        if (Math.Abs(targ.Position.X - m_targets[i].Position.X) < 50)
                        {
                            targ.Damage(0, 200);
                            m_iTargetsHit++;
                            numDestroyed = m_iTargetsHit.ToString();
                        }
                    }
                }
            }
            // Adding 3000 keeps the overshoot: a timer at -20 becomes 2980.
            if (laserTimer < 0)
            {
                m_targets.Clear();
                m_targets.Add(new TargetSpot(0, m_lEnemyManagers[m_iModeIndex], SceneRenderer.GetRand(300, SceneRenderer.GetScreenDim().X)));
                m_targets.Last().Initialize();
                m_targets.Add(new TargetSpot(1, m_lEnemyManagers[m_iModeIndex], SceneRenderer.GetRand(300, SceneRenderer.GetScreenDim().X)));
                m_targets.Last().Initialize();
                m_targets.Add(new TargetSpot(2, m_lEnemyManagers[m_iModeIndex], SceneRenderer.GetRand(300, SceneRenderer.GetScreenDim().X)));
                m_targets.Last().Initialize();
                m_targets.Add(new TargetSpot(3, m_lEnemyManagers[m_iModeIndex], SceneRenderer.GetRand(300, SceneRenderer.GetScreenDim().X)));
                m_targets.Last().Initialize();

                laserTimer += 3000;
            }

            //if we shouldn't be paused
            if (!m_lCutscenes[m_iModeIndex].IsWaitingInput())
            {
                // Normal play goes on while the phase is neither completed nor escaped.
                if (!m_lEnemyManagers[m_iModeIndex].Completed && !m_lEnemyManagers[m_iModeIndex].EnemyEscaped)
                {
                    if (m_lControlStartTimes[m_iModeIndex] <= 0)
                    {
                        m_control.Update(gameTime);
                    }
                    else
                    {
                        // The freeze counts down; the control manager gets only EscapeUpdate until
                        // the freeze ends.
                        m_lControlStartTimes[m_iModeIndex] -= gameTime.ElapsedMilli;
                        m_control.EscapeUpdate(gameTime);
                        // When the freeze ends, both managers get the phase rate manager again and
                        // the phase song starts with a fade-in.
                        if (m_lControlStartTimes[m_iModeIndex] <= 0)
                        {
                            m_allyManager.SetRateManager(m_lRateManagers[m_iModeIndex]);
                            m_lEnemyManagers[m_iModeIndex].SetRateManager(m_lRateManagers[m_iModeIndex]);
                            Mp3MusicPlayer.Initialize(m_lSongs[m_iModeIndex], false, true);
                            Mp3MusicPlayer.FadeIn();
                        }
                        else if (m_iLevelNum == 0 && m_lControlStartTimes[m_iModeIndex] < 2000 
                            && !m_bTutorialDestroyed && m_iModeIndex == 2)
                        {
                            m_bTutorialDestroyed = true;
                            List<AllyUnit> units = m_allyManager.GetRowUnits(3);
                            SpriteImage img = SpriteManager.GetImage("images/controls/weaponCharge");
                            foreach (AllyUnit unit in units)
                            {
                                unit.Damage(200, null);
                                for (int p = 0; p < 10; p++)
                                {
                                    float magn = SceneRenderer.GetRand(100, 300);
                                    float dir = SceneRenderer.GetRand(0, 2 * (float)Math.PI);
                                    ParticleManager.GetParticle().Initialize(img, unit.Position - new Vector2(0, 50),
                                        .8f, 1000, magn * new Vector2((float)(Math.Sin(dir)), (float)(Math.Cos(dir))), true,
                                        Color.White, Color.White, 50, 100, false, new Vector2());
                                }
                            }
                        }
                    }
                }
                else
                {
                    // An escape opens a FailScreen; completing the last phase only fades the
                    // music, and the flag stops both from repeating.
                    if (!m_bEndingLevel)
                    {
                        if (m_lEnemyManagers[m_iModeIndex].EnemyEscaped)
                        {
                            m_bEndingLevel = true;
                            Mp3MusicPlayer.FadeOut();
                            m_allyManager.ResetAnims();
                            new FailScreen(m_iLevelNum, m_bLatestLevel);
                        }
                        if (m_lEnemyManagers[m_iModeIndex].Completed && m_iModeIndex >= m_lEnemyManagers.Count() - 1)
                        {
                            m_bEndingLevel = true;
                            Mp3MusicPlayer.FadeOut();
                        }
                    }
                    m_control.EscapeUpdate(gameTime);
                    // Moves to the next phase and wires its enemy manager to the ally manager and
                    // the shared marker list.
                    if (m_lEnemyManagers[m_iModeIndex].Completed && m_iModeIndex < m_lEnemyManagers.Count() - 1)
                    {
                        m_iModeIndex++;
                        m_lEnemyManagers[m_iModeIndex].SetAllyManager(m_allyManager, m_targets);
                        m_allyManager.SetEnemyManager(m_lEnemyManagers[m_iModeIndex]);
                    }
                }
                // Allies and enemies update whenever the cutscene is not waiting, whether play is
                // active or ending.
                m_allyManager.Update(gameTime);
                m_lEnemyManagers[m_iModeIndex].Update(gameTime);
            }
            else
            {
                // While a cutscene waits, the music fades, and during a freeze the controls still
                // get EscapeUpdate.
                Mp3MusicPlayer.FadeOut();
                if (m_lControlStartTimes[m_iModeIndex] > 0)
                {
                    m_control.EscapeUpdate(gameTime);
                }
            }
        }
        /// <summary>
        /// Reacts to the info string left by a covering screen: on level 0, "GotAward" only sets
        /// the level to -1, while on other levels it pops with "WonRoundContinue"; "Exit",
        /// "Restart" and "LostRestart" are passed on unchanged, and any other string, such as the
        /// return from the pause screen, unpauses the music.
        /// </summary>
        public override void OnRegainFocus(String applicatorInfo)
        {
            if (applicatorInfo.Equals("GotAward"))
            {
                if (m_iLevelNum == 0)
                {
                    m_iLevelNum = -1;
                }
                else
                {
                    PrototypeDefense.Game1.PopScreen("WonRoundContinue");
                }
            }
            else if (applicatorInfo.Equals("Exit"))
            {
                PrototypeDefense.Game1.PopScreen("Exit");
            }
            else if (applicatorInfo.Equals("Restart"))
            {
                PrototypeDefense.Game1.PopScreen("Restart");
            }
            else if (applicatorInfo.Equals("LostRestart"))
            {
                PrototypeDefense.Game1.PopScreen("LostRestart");
            }
            else
            {
                Mp3MusicPlayer.Unpause();
            }
        }
    }
}
