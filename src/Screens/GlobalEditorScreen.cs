/*
 * Runs one level as a chain of phases. Each phase has a cutscene, enemy manager, rate manager,
 * song and control-start countdown, held in parallel lists and selected by m_iModeIndex. The
 * constructor loads the first phase and links the shared ally manager to it, and AddPhase appends
 * more. Update gates player control on the cutscene and the countdown, moves to the next phase
 * when one completes, and ends the level. A fail screen opens when an enemy escapes or 5 s after
 * the timer runs out, and an award screen opens when the last phase is done. OnRegainFocus acts on
 * the string handed back by those screens.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Renderer;
using Skeleton;
using Cutscene;
using Player;
using ImportData;
using Enemies;
using Rates;

#endregion

namespace Screens { 
    public class GlobalEditorScreen : Screen {
        #region DATA
        /// <summary>
        /// Milliseconds before the player gets control in each phase. Update decrements the current
        /// entry, and a value of 0 or less means controls are live.
        /// </summary>
        private List<int> m_lControlStartTimes;
        private List<EnemyManager> m_lEnemyManagers;
        private List<Cutscene.Cutscene> m_lCutscenes;
        private List<RateManager> m_lRateManagers;
        /// <summary>
        /// Index into every per-phase list; these lists must stay the same length and order.
        /// </summary>
        private int m_iModeIndex;
        private AllyManager m_allyManager;
        private AllyControlManager m_control;
        private RenderSprite m_bg;
        /// <summary>
        /// Set once the level's outcome is decided, so the fail screen and the music fade are
        /// started only once.
        /// </summary>
        private bool m_bEndingLevel;
        private int m_iLevelNum;
        /// <summary>
        /// Makes the level-0 tutorial row destruction happen only once.
        /// </summary>
        private bool m_bTutorialDestroyed;
        #endregion
        private List<String> m_lSongs;
        private int m_iTrophyIndex;
        private bool m_bLatestLevel;
        private int m_iChallengeLevelNum;

        /// <summary>
        /// Milliseconds counted after the rate timer reaches its end; above 5000 the level fails.
        /// </summary>
        private int failTimer;

        public GlobalEditorScreen(int level, int challengeLevel, List<WeaponTypes> weapons, 
                                  String startCutscene, String startEnemy, String startMusic, String startRate, int controlStartTime, 
                                  bool startPlayMusic,int armor, int trophyIndex, bool latestLevel)
            : base(false, false, false) {
            // Clears damage records so NoDamageRegistered, which is passed to the award screen,
            // reflects only this run.
            PrototypeDefense.Game1.ResetDamageRegistry();
            failTimer = 0;
            this.m_iChallengeLevelNum = challengeLevel;
            this.m_bLatestLevel = latestLevel;
            this.m_iTrophyIndex = trophyIndex;
            this.m_bTutorialDestroyed = false;
            this.m_iLevelNum = level;
            this.m_bEndingLevel = false;
            m_iModeIndex = 0;
            m_lControlStartTimes = new List<int>();
            m_lEnemyManagers = new List<EnemyManager>();
            m_lCutscenes = new List<Cutscene.Cutscene>();
            RateManager.ResetScale();
            m_lRateManagers = new List<RateManager>();
            m_lSongs = new List<String>();

            // Loads the start song through the content manager, which caches assets by name. The
            // return value is not kept.
            SceneRenderer.GetContentManager().Load<Song>(startMusic);
            // Must run before the indexing below, since it creates the entries at index 0.
            AddPhase(startCutscene, startEnemy, startMusic, startRate, controlStartTime);
            // Levels 20 and up use the cave backdrop centred on screen; earlier levels use the
            // normal backdrop 100 px above centre.
            if (m_iLevelNum >= 20)
                m_bg = SpriteManager.GetSprite("images/backdrops/bgCave", SceneRenderer.GetScreenDim() / 2, -2000f / PrototypeDefense.Game1.DepthDivisor);
            else
                m_bg = SpriteManager.GetSprite("images/backdrops/bg", SceneRenderer.GetScreenDim() / 2 - new Vector2(0, 100), -2000f / PrototypeDefense.Game1.DepthDivisor);
            m_control = new AllyControlManager();
            m_allyManager = new AllyManager(m_control,false,true);
            // The ally manager and the first enemy manager point at each other and share phase 0's
            // rate manager. Update links later phases when they become current.
            m_lEnemyManagers[m_iModeIndex].SetAllyManager(m_allyManager,null);
            m_allyManager.SetEnemyManager(m_lEnemyManagers[m_iModeIndex]);
            m_allyManager.SetWeapons(weapons,armor);
            m_allyManager.SetRateManager(m_lRateManagers[m_iModeIndex]);
            m_lEnemyManagers[m_iModeIndex].SetRateManager(m_lRateManagers[m_iModeIndex]);

            System.GC.Collect();

            // When startPlayMusic is false the music only fades here; Update starts the phase song
            // once the control countdown reaches zero.
            if (startPlayMusic) {
                MusicPlayer.Mp3MusicPlayer.Initialize(m_lSongs[m_iModeIndex],false,true);
                MusicPlayer.Mp3MusicPlayer.FadeIn();
            }
            else
            {
                MusicPlayer.Mp3MusicPlayer.FadeOut();
            }
        }

        /// <summary>
        /// Appends to all five per-phase lists in one call so the same index always refers to one
        /// phase. A phase added here is reached only after every earlier phase completes.
        /// </summary>
        public void AddPhase(String cutscene, String enemies, String music, String rates, int controlStartTime){
            m_lCutscenes.Add(CharacterResourceManager.LoadCutscene(cutscene));
            m_lEnemyManagers.Add(new EnemyManager(SceneRenderer.GetContentManager().Load<SpawnerImportData>(enemies)));
            m_lRateManagers.Add(new RateManager(SceneRenderer.GetContentManager().Load<RateImportData>(rates)));
            m_lSongs.Add(music);
            m_lControlStartTimes.Add(controlStartTime);
        }

        public override void Draw(TimeTracker gameTime) {
            m_lCutscenes[m_iModeIndex].Draw(gameTime);
            m_bg.Draw(gameTime);
            m_lEnemyManagers[m_iModeIndex].Draw(gameTime);
            m_allyManager.Draw(gameTime);
            m_control.Draw(gameTime);

            // Seconds left on the current phase's rate timer. In the last 10 seconds the whole
            // number is drawn in red above the centre of the screen.
            double difTime = (m_lRateManagers[m_iModeIndex].EndTime - m_lRateManagers[m_iModeIndex].CurTimer) / 1000.0;
            if (difTime < 10 && difTime > 0) {
                // rate moves between 0.2 and 0.8, setting both the alpha and a scale of 3 × rate.
                // For example, at difTime 7.4 it shows "7" with rate ≈ 0.25, alpha 64 and scale ≈
                // 0.76.
                float rate = 0.5f + (float)(0.3f * Math.Sin((10 - difTime) * 4.0));
                Color col = Color.Red;
                col.A = (byte)(rate * 255f);
                SceneRenderer.DrawString(fonts.eurostile, ((int)difTime).ToString(), 
                    SceneRenderer.GetScreenDim() / 2 - new Vector2(SceneRenderer.GetStringWidth(fonts.eurostile,  ((int)difTime).ToString()) / 2 * rate * 3,
                    200 + 15 * rate * 3),
                    col,
                    new Vector2(rate * 3, rate * 3));

            }
        }
        public override void HandleInput(TimeTracker gameTime) {
            // Pauses on Start, on Escape, or when the active controller is disconnected and no
            // keyboard is present.
            if (ControlManager.PressedStart(ControlManager.ActiveMenuIndex)
                || ((ControlManager.ControlConn(ControlManager.ActiveMenuIndex) == false && !ControlManager.HasKeyboard) || ControlManager.KeyPressed(Keys.Escape))) {
                    MusicPlayer.Mp3MusicPlayer.Pause();
                    new PauseScreen();
            }
            m_lCutscenes[m_iModeIndex].HandleInput(gameTime);
            // While the cutscene waits for input, player weapons and allies get no input. Weapon
            // controls also stay locked until this phase's countdown has run out.
            if (!m_lCutscenes[m_iModeIndex].IsWaitingInput()) {

                if (m_lControlStartTimes[m_iModeIndex] <= 0){
                    m_control.HandleInput(gameTime,m_allyManager.Weapons);
                }
                m_allyManager.HandleInput(gameTime);
            }
        }

        public override void Update(TimeTracker gameTime) {
            // Runs on every Update while the last phase is complete. It builds the award list and
            // opens an AwardScreen for the entry at m_iLevelNum + 1.
            if (m_lEnemyManagers[m_iModeIndex].Completed && m_iModeIndex >= m_lEnemyManagers.Count()-1) {
                #region Comic Text Box
                Vector2 textBoxLoc = new Vector2(-390, -50);
                // strings, sprites and outfits are parallel lists, so every entry must add exactly
                // one item to each. In the armor blocks below, strings and sprites are added
                // inside the branches and outfits once after them.
                List<String> strings = new List<String>();
                List<String> sprites = new List<String>();
                List<String> outfits = new List<String>();
                
                // Index 0 is used only when m_iLevelNum is -1, which OnRegainFocus sets after the
                // level-0 award.
                strings.Add("Also you got some delicious OATMEAL COOKIES!\n\nMmm... so delicious!");
                sprites.Add("");
                outfits.Add("outfits/others/cookies/outfit");

                strings.Add("");
                sprites.Add("images/awardScreens/comicMortar");
                outfits.Add("outfits/allies/mortar/outfit");

                strings.Add("");
                sprites.Add("images/awardScreens/comicShock");
                outfits.Add("outfits/allies/electric/outfit");

                strings.Add("");
                sprites.Add("images/awardScreens/comicPsychic");
                outfits.Add("outfits/allies/physcic/outfit");

                // When the list count equals m_iLevelNum + 1, the entry just added is this level's
                // award. If GetLevelsWon reports this level as negative, three of the given item
                // are added. For example, after the first four entries the count is 4, so level 3
                // gets item 3.
                if (m_iLevelNum + 1 == strings.Count && PrototypeDefense.Game1.GetLevelsWon()[m_iLevelNum]<0)
                    PrototypeDefense.Game1.SetItemCount(3, PrototypeDefense.Game1.GetItemCount(3) + 3);

                // Only levels above 0 with a negative GetLevelsWon entry show the real armor
                // comic; all others show the no-armor comic with the same outfit.
                if (m_iLevelNum > 0 && PrototypeDefense.Game1.GetLevelsWon()[m_iLevelNum] < 0) {
                    strings.Add("");
                    sprites.Add("images/awardScreens/comicBull");
                }
                else {
                    strings.Add("");
                    sprites.Add("images/awardScreens/comicNoArmor");
                }
                outfits.Add("outfits/others/bullhelm/outfit");

                strings.Add("");
                sprites.Add("images/awardScreens/comicPyro");
                outfits.Add("outfits/allies/pyro/outfit");

                if (m_iLevelNum + 1 == strings.Count && PrototypeDefense.Game1.GetLevelsWon()[m_iLevelNum] < 0)
                    PrototypeDefense.Game1.SetItemCount(1, PrototypeDefense.Game1.GetItemCount(1) + 3);

                if (m_iLevelNum > 0 && PrototypeDefense.Game1.GetLevelsWon()[m_iLevelNum] < 0) {
                    strings.Add("");
                    sprites.Add("images/awardScreens/comicCardboard");
                }
                else {
                    strings.Add("");
                    sprites.Add("images/awardScreens/comicNoArmor");
                }
                outfits.Add("outfits/enemies/cardboard/outfit");

                strings.Add("");
                sprites.Add("images/awardScreens/comicMuscleBeach");
                outfits.Add("outfits/others/commander/outfit");

                strings.Add("");
                sprites.Add("images/awardScreens/comicAsteroid1");
                outfits.Add("outfits/others/commander/outfit");

                strings.Add("");
                sprites.Add("images/awardScreens/comicEnergyBomb");
                outfits.Add("outfits/allies/rocker/outfit");

                if (m_iLevelNum + 1 == strings.Count && PrototypeDefense.Game1.GetLevelsWon()[m_iLevelNum] < 0)
                    PrototypeDefense.Game1.SetItemCount(2, PrototypeDefense.Game1.GetItemCount(2) + 3);

                if (m_iLevelNum > 0 && PrototypeDefense.Game1.GetLevelsWon()[m_iLevelNum] < 0) {
                    strings.Add("");
                    sprites.Add("images/awardScreens/comicBombRow");
                }
                else {
                    strings.Add("");
                    sprites.Add("images/awardScreens/comicNoArmor");
                }
                outfits.Add("outfits/others/bombrow/outfit");

                strings.Add("");   
                sprites.Add("images/awardScreens/comicRussianSlime");
                outfits.Add("outfits/others/commander/outfit");

                strings.Add("");
                sprites.Add("images/awardScreens/comicPizza");
                outfits.Add("outfits/allies/pizza/outfit");


                if (m_iLevelNum + 1 == strings.Count && PrototypeDefense.Game1.GetLevelsWon()[m_iLevelNum] < 0)
                    PrototypeDefense.Game1.SetItemCount(4, PrototypeDefense.Game1.GetItemCount(4) + 3);

                if (m_iLevelNum > 0 && PrototypeDefense.Game1.GetLevelsWon()[m_iLevelNum] < 0) {
                    strings.Add("");
                    sprites.Add("images/awardScreens/comicArmoredHelm");
                }
                else {
                    strings.Add("");
                    sprites.Add("images/awardScreens/comicNoArmor");
                }
                outfits.Add("outfits/others/armorhelm/outfit");

                strings.Add("");
                sprites.Add("images/awardScreens/comicJetpack1");
                outfits.Add("outfits/others/commander/outfit");

                if (m_iLevelNum + 1 == strings.Count && PrototypeDefense.Game1.GetLevelsWon()[m_iLevelNum] < 0)
                    PrototypeDefense.Game1.SetItemCount(3, PrototypeDefense.Game1.GetItemCount(3) + 3);


                if (m_iLevelNum > 0 && PrototypeDefense.Game1.GetLevelsWon()[m_iLevelNum] < 0) {
                    strings.Add("");
                    sprites.Add("images/awardScreens/comicBull2");
                }
                else {
                    strings.Add("");
                    sprites.Add("images/awardScreens/comicNoArmor");
                }
                outfits.Add("outfits/others/bullhelm/outfit");

                strings.Add("");
                sprites.Add("images/awardScreens/comicMedic");
                outfits.Add("outfits/allies/medic/outfit");

                if (m_iLevelNum + 1 == strings.Count && PrototypeDefense.Game1.GetLevelsWon()[m_iLevelNum] < 0)
                    PrototypeDefense.Game1.SetItemCount(1, PrototypeDefense.Game1.GetItemCount(1) + 3);

                if (m_iLevelNum > 0 && PrototypeDefense.Game1.GetLevelsWon()[m_iLevelNum] < 0) {
                    strings.Add("");
                    sprites.Add("images/awardScreens/comicCardboard2");
                }
                else {
                    strings.Add("");
                    sprites.Add("images/awardScreens/comicNoArmor");
                }
                outfits.Add("outfits/enemies/cardboard/outfit");

                strings.Add("");
                sprites.Add("images/awardScreens/comicDidyouknow");
                outfits.Add("outfits/others/commander/outfit");

                strings.Add("");
                sprites.Add("images/awardScreens/comicRedLaser");
                outfits.Add("outfits/allies/redlaser/outfit");

                strings.Add("");
                sprites.Add("images/awardScreens/comicDestroyPlanet");
                outfits.Add("outfits/others/commander/outfit");

                strings.Add("");
                sprites.Add("images/awardScreens/comicAsteroid2");
                outfits.Add("outfits/others/commander/outfit");

                strings.Add("");
                sprites.Add("images/awardScreens/comicSlimeParade");
                outfits.Add("outfits/others/commander/outfit");

                if (m_iLevelNum + 1 == strings.Count && PrototypeDefense.Game1.GetLevelsWon()[m_iLevelNum] < 0)
                    PrototypeDefense.Game1.SetItemCount(2, PrototypeDefense.Game1.GetItemCount(2) + 3);

                if (m_iLevelNum > 0 && PrototypeDefense.Game1.GetLevelsWon()[m_iLevelNum] < 0) {
                    strings.Add("");
                    sprites.Add("images/awardScreens/comicBombRow2");
                }
                else {
                    strings.Add("");
                    sprites.Add("images/awardScreens/comicNoArmor");
                }
                outfits.Add("outfits/others/bombrow/outfit");


                strings.Add("");
                sprites.Add("images/awardScreens/comicMole");
                outfits.Add("outfits/others/commander/outfit");

                if (m_iLevelNum + 1 == strings.Count && PrototypeDefense.Game1.GetLevelsWon()[m_iLevelNum] < 0)
                    PrototypeDefense.Game1.SetItemCount(4, PrototypeDefense.Game1.GetItemCount(4) + 3);

                if (m_iLevelNum > 0 && PrototypeDefense.Game1.GetLevelsWon()[m_iLevelNum] < 0) {
                    strings.Add("");
                    sprites.Add("images/awardScreens/comicArmoredHelm2");
                }
                else {
                    strings.Add("");
                    sprites.Add("images/awardScreens/comicNoArmor");
                }
                outfits.Add("outfits/others/armorhelm/outfit");

                strings.Add("");
                sprites.Add("images/awardScreens/comicUltimateFighter");
                outfits.Add("outfits/others/commander/outfit");

                // With 29 entries in total, this letter is index 27, shown for level 26.
                strings.Add("You got a note from your former commanding officer\nA long, drawn out letter of congratulations sits in the envelope, along with many\nother proclamations which freak you out a little, and some German that you're afraid to\nget translated. The envelope smells of peppermint...");
                sprites.Add("");
                outfits.Add("outfits/others/commander/outfit");

                strings.Add("");
                sprites.Add("images/awardScreens/comicJetpack2");
                outfits.Add("outfits/others/commander/outfit");


                #endregion            
                    m_allyManager.ResetAnims();
                    // Indexes are clamped to the last entry, so every level from 27 up shows the
                    // final comic. The award screen is told when the chosen outfit is the
                    // commander outfit.
                    new AwardScreen(textBoxLoc, strings[Math.Min(m_iLevelNum+1,strings.Count-1)], sprites[Math.Min(m_iLevelNum + 1, strings.Count - 1)], outfits[Math.Min(m_iLevelNum + 1, strings.Count - 1)],
                                                !(m_iLevelNum == 0), m_iLevelNum, m_iChallengeLevelNum, m_iTrophyIndex, m_bLatestLevel, outfits[Math.Min(m_iLevelNum + 1, strings.Count - 1)].Equals("outfits/others/commander/outfit"),
                                                PrototypeDefense.Game1.NoDamageRegistered(),0,0);
            }
            // Detects the frame on which the cutscene begins waiting, so allies' animations are
            // reset and music paused only on that change.
            bool waitInput = m_lCutscenes[m_iModeIndex].IsWaitingInput();
            m_lCutscenes[m_iModeIndex].Update(gameTime);
            if (!waitInput && m_lCutscenes[m_iModeIndex].IsWaitingInput() != waitInput) {
                m_allyManager.ResetAnims();
                MusicPlayer.Mp3MusicPlayer.Pause();
            }
            if (!m_lCutscenes[m_iModeIndex].IsWaitingInput()) {
                double difTime = (m_lRateManagers[m_iModeIndex].EndTime - m_lRateManagers[m_iModeIndex].CurTimer) / 1000.0;
                // The phase runs only while it is not complete, no enemy has escaped and time
                // remains; otherwise the ending branch below takes over.
                if (!m_lEnemyManagers[m_iModeIndex].Completed && !m_lEnemyManagers[m_iModeIndex].EnemyEscaped && difTime > 0) {
                    if (m_lControlStartTimes[m_iModeIndex] <= 0) {
                        m_control.Update(gameTime);
                    } else {
                        // During the countdown the control manager gets EscapeUpdate instead of
                        // Update.
                        m_lControlStartTimes[m_iModeIndex] -= gameTime.ElapsedMilli;
                        m_control.EscapeUpdate(gameTime);
                        if (m_lControlStartTimes[m_iModeIndex] <= 0) {
                            // When the countdown ends, both managers are re-linked to this phase's
                            // rate manager and the phase song starts.
                            m_allyManager.SetRateManager(m_lRateManagers[m_iModeIndex]);
                            m_lEnemyManagers[m_iModeIndex].SetRateManager(m_lRateManagers[m_iModeIndex]);
                            MusicPlayer.Mp3MusicPlayer.Initialize(m_lSongs[m_iModeIndex], false, true);
                            MusicPlayer.Mp3MusicPlayer.FadeIn();
                            
                        }
                        #region destroy tutorial
                        else if (m_iLevelNum == 0 && m_lControlStartTimes[m_iModeIndex] < 2000 && !m_bTutorialDestroyed && m_iModeIndex == 2) {
                            m_bTutorialDestroyed = true;
                            List<AllyUnit> units = m_allyManager.GetRowUnits(3);
                            SpriteImage particleImg = SpriteManager.GetImage("images/controls/weaponCharge");
                            foreach (AllyUnit unit in units) {
                                unit.Damage(200, null);
                                for (int i = 0; i < 10; i++) {
                                    float magn = SceneRenderer.GetRand(100, 300);
                                    float dir = SceneRenderer.GetRand(0, (float)(2 * Math.PI));
                                    ParticleManager.GetParticle().Initialize(particleImg, unit.Position - new Vector2(0, 50), .8f, 1000, magn * new Vector2((float)Math.Sin(dir), (float)Math.Cos(dir)), true, Color.White, Color.White, 50, 100, false, new Vector2());
                                }
                            }
                        }
                        #endregion
                    }
                } else {
                    if (!m_bEndingLevel) {
                        // failTimer grows only once time has run out, giving a 5 s grace before
                        // failing; an escaped enemy fails at once.
                        if (difTime <= 0)
                            failTimer += gameTime.ElapsedMilli;
                        if (m_lEnemyManagers[m_iModeIndex].EnemyEscaped || failTimer > 5000) {
                            m_bEndingLevel = true;
                            MusicPlayer.Mp3MusicPlayer.FadeOut();
                            m_allyManager.ResetAnims();
                            m_lEnemyManagers[m_iModeIndex].Fail();
                            new FailScreen(m_iLevelNum, m_bLatestLevel);



                        }
                        // Last phase done: only fades the music here, because the award block at
                        // the top of Update opens the award screen.
                        if (m_lEnemyManagers[m_iModeIndex].Completed && m_iModeIndex >= m_lEnemyManagers.Count()-1) {
                            m_bEndingLevel = true;
                            MusicPlayer.Mp3MusicPlayer.FadeOut();
                        }
                    }
                    m_control.EscapeUpdate(gameTime);
                    // Moves to the next phase and re-links the ally and enemy managers. Its rate
                    // manager is linked when its control countdown ends.
                    if (m_lEnemyManagers[m_iModeIndex].Completed && m_iModeIndex < m_lEnemyManagers.Count()-1) {
                        m_iModeIndex++;
                        m_lEnemyManagers[m_iModeIndex].SetAllyManager(m_allyManager, null);
                        m_allyManager.SetEnemyManager(m_lEnemyManagers[m_iModeIndex]);

                    }
                }
                // Runs after any phase change, so the new phase's enemy manager is updated in the
                // same frame.
                m_allyManager.Update(gameTime);
                m_lEnemyManagers[m_iModeIndex].Update(gameTime);
            } else {
                // While a cutscene waits, music fades, and a pending control countdown is paused
                // but its EscapeUpdate keeps running.
                MusicPlayer.Mp3MusicPlayer.FadeOut();
                if (m_lControlStartTimes[m_iModeIndex] > 0) {
                    m_control.EscapeUpdate(gameTime);
                }
            }
            // In trial mode, once trial time is up and the music has played past 5000, the game
            // pauses and the trial-expired screen opens.
            if (PrototypeDefense.Game1.IsTrial() && PrototypeDefense.Game1.TrialTimeUp() && MusicPlayer.Mp3MusicPlayer.PlayPosition()>5000) {
                MusicPlayer.Mp3MusicPlayer.Pause();
                new PauseScreen();
                new TrialExpiredScreen();
            }
        }

        /// <summary>
        /// applicatorInfo is the result string from the screen that returned focus. "GotAward",
        /// "Exit", "Restart" and "LostRestart" close this screen, and any other value is treated as
        /// a resume.
        /// </summary>
        public override void OnRegainFocus(String applicatorInfo) {
            if (applicatorInfo.Equals("GotAward")) {
                if (m_iLevelNum == 0) {
                    // Setting -1 makes the next Update's award lookup pick index 0. The level
                    // checks short-circuit before GetLevelsWon is indexed, so -1 is never used as
                    // an index.
                    this.m_iLevelNum = -1;
                }
                else {
                    // Pops with the result string and then spawns the test-data screen; the other
                    // three exits below follow the same pattern.
                    PrototypeDefense.Game1.PopScreen("WonRoundContinue");
                    PrototypeDefense.Game1.SpawnTestDataScreen();
                }
            }else if(applicatorInfo.Equals("Exit")) {
                PrototypeDefense.Game1.PopScreen("Exit");
                PrototypeDefense.Game1.SpawnTestDataScreen();
            }
            else if(applicatorInfo.Equals("Restart")) {
                PrototypeDefense.Game1.PopScreen("Restart");
                PrototypeDefense.Game1.SpawnTestDataScreen();
            }
            else if (applicatorInfo.Equals("LostRestart")) {
                PrototypeDefense.Game1.PopScreen("LostRestart");

                PrototypeDefense.Game1.SpawnTestDataScreen();
            }
            else {
                // Any other result, such as coming back from the pause screen, resumes the paused
                // music.
                MusicPlayer.Mp3MusicPlayer.Unpause();
            }
        }
    }
} 
