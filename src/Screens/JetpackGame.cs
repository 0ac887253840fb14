/*
 * Runs a side-scrolling jetpack minigame: the flyer stays at a fixed X and switches among three
 * heights while stars and satellite obstacles scroll left at the current speed. A RateManager
 * supplies timed input windows, and in each window HandleInput accepts one key that either boosts
 * speed or picks a height. Update turns speed into distance and score and zeroes the speed on
 * collisions. When the rate timer runs out, Update compares the score with the needed score and
 * opens a fail or award screen once. OnRegainFocus then passes the result down the screen stack or
 * resumes after a pause.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Renderer;
using Cutscene;
using Skeleton;
using PrototypeDefense;
using Player;
using Rates;
using ImportData;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using MusicPlayer;

namespace Screens
{
    public class JetpackGame : Screen
    {
        /// <summary>
        /// Score is the whole hundreds of distance travelled.
        /// </summary>
        int m_iScore;
        string scoreString;
        RenderSprite m_bg;
        Cutscene.Cutscene m_cutscene;
        string m_StartMusic;
        int m_iLevel;
        string m_CutsceneFile;
        string m_RateFile;
        bool m_bLatestLevel;
        bool m_bEndingLevel;
        RateManager m_RateManager;
        int m_iNeededScore;
        CharacterManager m_character;
        /// <summary>
        /// goalHeight is the Y the flyer is moving toward; the other three are the selectable
        /// lanes.
        /// </summary>
        float goalHeight, topHeight, midHeight, lowHeight;
        float m_speed;
        /// <summary>
        /// Four satellite sprites are pooled: block holds the two in play and blockQueue holds the
        /// rest.
        /// </summary>
        List<RenderSprite> m_stars, block, blockQueue;
        SpriteImage particleImg;
        /// <summary>
        /// Unrounded distance; Update derives the score from it each frame.
        /// </summary>
        float dist;
        int m_iChallengeLevelNum;

        SoundEffect[] jetEffect, thumps;

        /// <summary>
        /// Milliseconds gathered toward the next exhaust particle.
        /// </summary>
        int particleTimer;

        public JetpackGame(int level, int challengeLevel, string startCutscene, string startMusic, string startRate, bool latestLevel, int neededScore)
            : base(false, false, false)
        {
            m_iChallengeLevelNum = challengeLevel;
            particleImg = SpriteManager.GetImage("images/other/fireparticle");

            // The lanes mirror around the middle; on a 720-high screen they are 180, 360 and 540.
            topHeight = 180f;
            midHeight = SceneRenderer.GetScreenDim().Y / 2f;
            lowHeight = SceneRenderer.GetScreenDim().Y - topHeight;

            m_speed = 0f;

            m_character = new CharacterManager("outfits/allies/jetpacker/outfit");
            m_character.WorldPosition = new Vector2(100, midHeight);
            goalHeight = m_character.WorldPosition.Y;

            m_iNeededScore = neededScore;
            m_bEndingLevel = false;
            m_StartMusic = startMusic;
            m_iLevel = level;
            m_RateFile = startRate;
            m_bLatestLevel = latestLevel;

            m_cutscene = CharacterResourceManager.LoadCutscene(startCutscene);

            m_RateManager = new RateManager(SceneRenderer.GetContentManager().Load<RateImportData>(startRate));

            SceneRenderer.GetContentManager().Load<Song>(startMusic);
            m_iScore = 0;
            scoreString = m_iScore.ToString();

            m_bg = SpriteManager.GetSprite("images/backdrops/jetpacklevel", SceneRenderer.GetScreenDim() / 2f, -10f);

            // Two of the four satellites are drawn at random to start, one just past the right
            // edge and one mid-screen. Positions given to queued sprites here are overwritten
            // whenever they are taken.
            block = new List<RenderSprite>();
            blockQueue = new List<RenderSprite>();
            blockQueue.Add(SpriteManager.GetSprite("images/jetpack/satellite1", SceneRenderer.GetScreenDim() / 2f, -7f));
            blockQueue.Last().Position = new Vector2(SceneRenderer.GetScreenDim().X + 50, SceneRenderer.GetRand(0f, SceneRenderer.GetScreenDim().Y));
            blockQueue.Add(SpriteManager.GetSprite("images/jetpack/satellite2", SceneRenderer.GetScreenDim() / 2f, -7f));
            blockQueue.Last().Position = new Vector2(SceneRenderer.GetScreenDim().X / 2, SceneRenderer.GetRand(0f, SceneRenderer.GetScreenDim().Y));
            blockQueue.Add(SpriteManager.GetSprite("images/jetpack/satellite3", SceneRenderer.GetScreenDim() / 2f, -7f));
            blockQueue.Last().Position = new Vector2(SceneRenderer.GetScreenDim().X / 2, SceneRenderer.GetRand(0f, SceneRenderer.GetScreenDim().Y));
            blockQueue.Add(SpriteManager.GetSprite("images/jetpack/satellite4", SceneRenderer.GetScreenDim() / 2f, -7f));
            blockQueue.Last().Position = new Vector2(SceneRenderer.GetScreenDim().X / 2, SceneRenderer.GetRand(0f, SceneRenderer.GetScreenDim().Y));
            // Subtracting a tiny amount keeps the truncated index below Count.
            block.Add(blockQueue[(int)SceneRenderer.GetRand(0, blockQueue.Count - 0.000001f)]);
            blockQueue.Remove(block.Last());
            block.Last().Position = new Vector2(SceneRenderer.GetScreenDim().X + 50, SceneRenderer.GetRand(0f, SceneRenderer.GetScreenDim().Y));
            block.Add(blockQueue[(int)SceneRenderer.GetRand(0, blockQueue.Count - 0.000001f)]);
            blockQueue.Remove(block.Last());
            block.Last().Position = new Vector2(SceneRenderer.GetScreenDim().X / 2, SceneRenderer.GetRand(0f, SceneRenderer.GetScreenDim().Y));

            // The flyer is turned a quarter turn and shown at half scale.
            m_character.SetAnimation(2);
            m_character.WorldRotation = (float)Math.PI / 2f;
            m_character.SetWorldScale(0.5f);

            m_character.Depth = -5f;

            m_stars = new List<RenderSprite>();
            // 200 stars; brighter ones are wider (4 to 10) and, in Update, scroll faster, which
            // gives parallax.
            for (int i = 0; i < 200; i++)
            {
                m_stars.Add(SpriteManager.GetSprite("images/controls/weaponCharge", new Vector2(SceneRenderer.GetRand(-50, SceneRenderer.GetScreenDim().X + 50), SceneRenderer.GetRand(-50, SceneRenderer.GetScreenDim().Y + 50)), -9));
                m_stars.Last().Alpha = SceneRenderer.GetRand(.3f, 1f);
                m_stars.Last().WidthScale = 4 + 6 * m_stars.Last().Alpha;
            }

            // Three jet sounds for boosts and lane changes, and four thumps for collisions.
            jetEffect = new SoundEffect[3];
            for (int i = 0; i < 3; i++)
            {
                jetEffect[i] = SoundManager.GetSoundEffect("sounds/jetpack/jet" + (i + 1));
            }
            thumps = new SoundEffect[4];
            for (int i = 0; i < 4; i++)
            {
                thumps[i] = SoundManager.GetSoundEffect("sounds/jetpack/thump" + (i + 1));
            }

            System.GC.Collect();

            Mp3MusicPlayer.Initialize(startMusic, false, true);
            Mp3MusicPlayer.FadeIn();
        }

        /// <summary>
        /// Moves a random queued satellite into play just past the right edge at a random height.
        /// Update calls it right after ReturnQueue, so two satellites stay in play and two stay
        /// queued.
        /// </summary>
        public void GrabQueue()
        {
            block.Add(blockQueue[(int)SceneRenderer.GetRand(0, blockQueue.Count - 0.000001f)]);
            blockQueue.Remove(block.Last());
            block.Last().Position = new Vector2(SceneRenderer.GetScreenDim().X + 50, SceneRenderer.GetRand(0f, SceneRenderer.GetScreenDim().Y));
        }

        /// <summary>
        /// Takes a satellite that has left the screen out of play and back into the pool.
        /// </summary>
        public void ReturnQueue(RenderSprite spr)
        {
            blockQueue.Add(spr);
            block.Remove(spr);
        }

        public override void Draw(TimeTracker gameTime)
        {
            foreach (RenderSprite s in m_stars)
                s.Draw(gameTime);
            foreach (RenderSprite s in block)
                s.Draw(gameTime);
            m_character.DrawUpdater(gameTime);
            m_character.Draw(gameTime);
            m_RateManager.Draw(gameTime);
            m_bg.Draw(gameTime);

            SceneRenderer.DrawString(fonts.Font16px, "Current Distance: " + m_iScore, SceneRenderer.GetScreenDim() / 2f - new Vector2(-150f, 250f), Color.White);
            SceneRenderer.DrawString(fonts.Font16px, "Needed Distance: " + m_iNeededScore, SceneRenderer.GetScreenDim() / 2f - new Vector2(-150f, 200f), Color.White);
        }

        public override void Update(TimeTracker gameTime)
        {
            // Runs only while this screen is on top, so pause and result screens freeze the game.
            if (Game1.PeekScreen() is JetpackGame)
            {
                RenderSprite retSprite = null;

                foreach (RenderSprite s in block)
                {
                    // Hit test: a point 140 units ahead of the flyer is checked against the
                    // satellite's half extents. A hit stops the flyer and plays a random thump if
                    // it was moving faster than 50.
                    if (Math.Abs(m_character.WorldPosition.X + 140 - s.Position.X) < s.SurfaceScale.X / 2f && Math.Abs(m_character.WorldPosition.Y - s.Position.Y) < s.SurfaceScale.Y / 2f)
                    {
                        if (m_speed > 50)
                        {
                            SoundManager.AddSoundToPlay(thumps[(int)SceneRenderer.GetRand(0, 4)], 1f);
                        }
                        m_speed = 0;
                    }

                    s.Position -= new Vector2(m_speed * gameTime.FractionOfSecond, 0);
                    // Only the last satellite found past the left edge is recycled this frame.
                    if (s.Position.X < -50)
                    {
                        retSprite = s;
                    }
                }

                if (retSprite != null)
                {
                    ReturnQueue(retSprite);
                    GrabQueue();
                }

                // Distance grows by speed per second; for example, speed 300 held for 2 s adds
                // 600, raising the score by 6.
                dist += m_speed * gameTime.FractionOfSecond;
                m_iScore = (int)dist / 100;

                foreach (RenderSprite s in m_stars)
                {
                    // Each star moves at speed times its alpha, so dim stars lag behind, and it
                    // wraps to the right edge at a random height.
                    s.Position -= s.Alpha * new Vector2(m_speed * gameTime.FractionOfSecond, 0);
                    if (s.Position.X < -50f)
                    {
                        s.Position = new Vector2(SceneRenderer.GetScreenDim().X + 50, SceneRenderer.GetRand(-50, SceneRenderer.GetScreenDim().Y + 50));
                    }
                }

                m_RateManager.Update(gameTime);

                // Seconds left before the rate sequence ends.
                float timer = (m_RateManager.EndTime - m_RateManager.CurTimer) / 1000f;

                // game end conditions
                if (timer <= 0.0f && !m_bEndingLevel)
                {
                    // failing
                    if (m_iScore < m_iNeededScore && !m_bEndingLevel)
                    {
                        // The flag is set before the result screen is created so later frames
                        // never create a second one.
                        m_bEndingLevel = true;
                        new FailScreen(m_iLevel, m_bLatestLevel);
                        return;
                    }
                    // winning
                    if (!m_bEndingLevel)
                    {
                        m_bEndingLevel = true;
                        // Level 27 shows the second comic; every other level shows the first.
                        if (m_iLevel != 27)
                        {
                            new AwardScreen(new Vector2(-390, -50), "", "images/awardScreens/comicJetpack1",
                                "outfits/others/commander/outfit", true, m_iLevel, m_iChallengeLevelNum, 13, m_bLatestLevel, true, false, 0, m_iScore);

                        }
                        else
                        {
                            new AwardScreen(new Vector2(-390, -50), "", "images/awardScreens/comicJetpack2",
                                "outfits/others/commander/outfit", true, m_iLevel, m_iChallengeLevelNum, 13, m_bLatestLevel, true, false, 0, m_iScore);

                        }
                        return;
                    }
                }

                // Flies toward goalHeight at 800 units per second and snaps on overshoot. addY
                // keeps the direction (-1, 0 or 1) to angle the exhaust.
                float addY = 0;
                if (Math.Abs(m_character.WorldPosition.Y - goalHeight) > 1f)
                {
                    float sign = Math.Sign(goalHeight - m_character.WorldPosition.Y);
                    m_character.WorldPosition += new Vector2(0, gameTime.FractionOfSecond * sign * 800);
                    addY = sign;

                    if (sign > 0 && m_character.WorldPosition.Y > goalHeight)
                    {
                        m_character.WorldPosition = new Vector2(m_character.WorldPosition.X, goalHeight);
                    }
                    else if (sign < 0 && m_character.WorldPosition.Y < goalHeight)
                    {
                        m_character.WorldPosition = new Vector2(m_character.WorldPosition.X, goalHeight);
                    }
                }
                m_character.Update(gameTime);

                // One exhaust particle per 20 ms; subtracting 20 keeps the remainder, so 33 ms
                // elapsed emits one and carries 13. At most one is emitted per frame.
                particleTimer += gameTime.ElapsedMilli;
                if (particleTimer > 20)
                {
                    ParticleManager.GetParticle().Initialize(particleImg, m_character.WorldPosition + new Vector2(70, -20),
                        m_character.Depth - 0.4f, 500, new Vector2(-m_speed / 5f, addY * 300f + SceneRenderer.GetRand(-10, 10)), true, Color.White, Color.White, 30, 50, true, new Vector2(0, 0));
                    particleTimer -= 20;
                }
            }
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            // Pauses on start, on Escape, or when the active controller is disconnected and no
            // keyboard is present. Music is paused here and resumed in OnRegainFocus.
            if ((ControlManager.PressedStart(ControlManager.ActiveMenuIndex)) || ((!ControlManager.ControlConn(ControlManager.ActiveMenuIndex) && !ControlManager.HasKeyboard) || ControlManager.KeyPressed(Keys.Escape)))
            {
                Mp3MusicPlayer.Pause();
                new PauseScreen();
            }

            m_cutscene.HandleInput(gameTime);

            // Input counts only inside an open rate window, and Mark closes that window so each
            // window takes a single key.
            if (m_RateManager.InRange() && !m_RateManager.IsMarked())
            {
                int keyIndex = ControlManager.GetControlKeyIndex(ControlManager.ActiveMenuIndex);

                if (keyIndex >= 0 && keyIndex < 4)
                {
                    m_RateManager.Mark();
                    // For controller type 2, keys 2 and 3 are swapped, so they select the low and
                    // mid lanes respectively.
                    if (ControlManager.ControllerType() == 2)
                    {
                        if (keyIndex == 2)
                            keyIndex = 3;
                        else if (keyIndex == 3)
                            keyIndex = 2;
                    }

                    // Key 0 adds 30 speed with a burst of 10 exhaust particles and a randomly
                    // pitched jet sound. Keys 1 to 3 pick the top, mid or low lane, each with its
                    // own pitch.
                    if (keyIndex == 0)
                    {
                        m_speed += 30;
                        for (int i = 0; i < 10; i++)
                        {
                            ParticleManager.GetParticle().Initialize(particleImg, m_character.WorldPosition + new Vector2(70, -20),
                                m_character.Depth - 0.4f, (int)SceneRenderer.GetRand(300, 600), new Vector2(-m_speed / 10 + SceneRenderer.GetRand(-20, -300), SceneRenderer.GetRand(-50, 50)), true, Color.White, Color.White, 30, 50, true, new Vector2(0, 0));
                        }

                        SoundManager.AddSoundToPlay(jetEffect[1], 0.3f, SceneRenderer.GetRand(-1f, 0f));
                    }
                    else if (keyIndex == 1)
                    {
                        goalHeight = topHeight;
                        SoundManager.AddSoundToPlay(jetEffect[0], 0.3f, -1f);
                    }
                    else if (keyIndex == 2)
                    {
                        goalHeight = midHeight;
                        SoundManager.AddSoundToPlay(jetEffect[0], 0.3f, -.5f);
                    }
                    else if (keyIndex == 3)
                    {
                        goalHeight = lowHeight;
                        SoundManager.AddSoundToPlay(jetEffect[0], 0.3f, 0f);
                    }
                }
            }
        }

        public override void OnRegainFocus(string applicatorInfo)
        {
            // GotAward on level 0 leaves this screen in place and sets the level to -1; on other
            // levels the win is passed down. Exit and restart results are forwarded as they are.
            // Any other info, such as returning from pause, resumes the music.
            if (applicatorInfo.Equals("GotAward"))
            {
                if (m_iLevel == 0)
                    m_iLevel = -1;
                else
                    Game1.PopScreen("WonRoundContinue");
            }
            else if (applicatorInfo.Equals("Exit"))
            {
                Game1.PopScreen("Exit");
            }
            else if (applicatorInfo.Equals("Restart"))
            {
                Game1.PopScreen("Restart");
            }
            else if (applicatorInfo.Equals("LostRestart"))
            {
                Game1.PopScreen("LostRestart");
            }
            else
                MusicPlayer.Mp3MusicPlayer.Unpause();
        }
    }
}
