/*
 * Meteors built from up to three coloured layers fall from random points at the top of the screen.
 * Each time the rate manager opens an input window, the player presses one of four keys, and every
 * active meteor whose largest remaining layer has that colour loses the layer, with beam, spark
 * and laser effects. MeteorGame moves a fixed pool of 20 Meteor objects between a queue and the
 * active list, spawning one every 500 to 1500 ms. When the rate manager's time runs out, an award
 * screen appears if enough meteors were destroyed and a fail screen if not; OnRegainFocus passes
 * on what that screen returns.
 */
using System;
using System.Collections.Generic;
using Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Skeleton;

namespace Screens
{
    public class Meteor
    {
        /// <summary>
        /// One colour index per layer, 0 to 3; index 0 is the smallest layer.
        /// </summary>
        List<int> layerColors;
        List<RenderSprite> layerImages;
        /// <summary>
        /// Layers 0 to layersActive - 1 are still shown; the highest of them is removed first.
        /// </summary>
        int layersActive;
        /// <summary>
        /// A field initialiser runs before the constructor body, so every layer's depth is based on
        /// this one random value.
        /// </summary>
        float startDepth = SceneRenderer.GetRand(-5, -4);

        SpriteImage particleImg;
        Vector2 direction;
        /// <summary>
        /// Milliseconds built up toward the next trail particle.
        /// </summary>
        int timeGo;

        public Meteor(int numLayers)
        {
            particleImg = SpriteManager.GetImage("images/other/fireparticle");
            layerColors = new List<int>();
            layerImages = new List<RenderSprite>();
            //smallest
            for (int i = 0; i < numLayers; i++)
            {
                // A placeholder only; Initialize picks the real colour.
                layerColors.Add(0);

                //0 small
                //1 mid
                //2 big
                string imgName = "images/Meteor/meteorLarge";
                // Layer 0 uses the small image, layer 1 the mid one and every later layer the
                // large one, so the layers grow outward with the index.
                if (i == 1)
                {
                    imgName = "images/Meteor/meteorMid";
                }
                else if (i == 0)
                {
                    imgName = "images/Meteor/meteorSmall";
                }

                // Each layer sits 0.001 below the one before; with three layers and a start depth
                // of -4.5 the depths are -4.497, -4.498 and -4.499.
                layerImages.Add(SpriteManager.GetSprite(imgName, new Vector2(), startDepth + (numLayers) * .001f - i * .001f));
                layerImages.Last().WidthScale = 100;
            }
        }
        /// <summary>
        /// Resets a meteor for reuse from the pool: new start, speed, direction and colours, and
        /// all layers active again.
        /// </summary>
        public void Initialize()
        {
            //set start pos
            Vector2 start = new Vector2(SceneRenderer.GetRand(SceneRenderer.GetScreenDim().X * .1f, SceneRenderer.GetScreenDim().X * .9f), -layerImages[0].WidthScale / 2);

            //set active layers
            layersActive = layerColors.Count();

            int diff = PrototypeDefense.Game1.GetDifficulty();
            float speed = 100;
            // Speed range by difficulty: 0 gives 70 to 250, 1 gives 100 to 400, 2 gives 250 to
            // 450, and any other value a fixed 100 per second.
            if (diff == 0)
            {
                speed = SceneRenderer.GetRand(70, 250);
            }
            else if (diff == 1)
            {
                speed = SceneRenderer.GetRand(100, 400);
            }
            else if (diff == 2)
            {
                speed = SceneRenderer.GetRand(250, 450);
            }

            //set direction
            Vector2 end = new Vector2(SceneRenderer.GetRand(SceneRenderer.GetScreenDim().X * .1f, SceneRenderer.GetScreenDim().X * .9f), 768);
            // The start Y is negative and the end Y is 768, so the vector is never zero when
            // normalised; scaling it afterwards gives the same speed on any path.
            direction = end - start;
            direction.Normalize();

            direction *= speed;

            //init sprites
            for (int i = 0; i < layerColors.Count; i++)
            {
                // The random value is floored to a colour index: 0 lime, 1 red, 2 yellow, 3 blue,
                // the same indices HandleInput compares key presses against.
                int colorI = (int)Math.Floor(SceneRenderer.GetRand(0,4));
                layerColors[i] = colorI;
                if(colorI == 0)
                {
                    layerImages[i].Color = Color.Lime;
                }
                else if(colorI == 1)
                {
                    layerImages[i].Color = Color.Red;
                }
                else if(colorI == 2)
                {
                    layerImages[i].Color = new Color(250,250,50);
                }
                else if(colorI == 3)
                {
                    layerImages[i].Color = new Color(50,90,255);
                }
                // Every layer starts at the same point, so the layers stay centred on one another.
                layerImages[i].Position = start;
            }
        }
        public void Draw(TimeTracker gameTime)
        {
            for (int i = 0; i < layersActive; i++)
            {
                layerImages[i].Draw(gameTime);
            }
        }
        public void Update(TimeTracker gameTime)
        {
            // Destroyed layers keep moving too, so layer 0, which Position and Size read, stays
            // current.
            for (int i = 0, c = layerImages.Count; i < c; i++)
            {
                layerImages[i].Position += direction * gameTime.FractionOfSecond;
            }

            timeGo += gameTime.ElapsedMilli;
            // One trail particle for each full 20 ms, with the remainder kept; the size of 30 *
            // layersActive shrinks the trail from 90 to 60 to 30 as layers are lost.
            while (timeGo > 20)
            {
                ParticleManager.GetParticle().Initialize(particleImg, layerImages[0].Position, -7, 500, new Vector2(), true, Color.White, Color.White, 30 * layersActive, 50f, true, new Vector2());
                timeGo -= 20;
            }


        }
        /// <summary>
        /// HandleInput calls this only when VisibleColorIndex matched a key from 0 to 3, which
        /// requires at least one active layer.
        /// </summary>
        public void DestroyOuterLayer()
        {
            layersActive--;
        }
        public bool IsDestroyed()
        {
            return layersActive == 0;
        }
        public int VisibleColorIndex()
        {
            if (layersActive > 0)
            {
                return layerColors[layersActive - 1];
            }
            else
            {
                // 100 matches no key index, so a meteor with no layers left can't be hit again.
                return 100;
            }
        }
        public Vector2 Position
        {
            get
            {
                return layerImages[0].Position;
            }
        }
        public float Size
        {
            get
            {
                return layerImages[0].WidthScale;
            }
        }
    }
    public class MeteorGame : Screen
    {
        /// <summary>
        /// The idle pool: meteors move to the active list when they spawn and come back when
        /// destroyed or gone below the screen.
        /// </summary>
        List<Meteor> m_lMeteorQueue;
        List<Meteor> m_lActiveMeteors;
        int m_iNextSpawnTime;
        /// <summary>
        /// The number of fully destroyed meteors; scoreString is rebuilt only when this changes.
        /// </summary>
        int m_iScore;

        string scoreString;

        RenderSprite m_bg;

        //system
        Cutscene.Cutscene m_cutscene;
        String m_StartMusic;

        int m_iLevel;
        string m_CutsceneFile;
        string m_RateFile;
        bool m_bLatestLevel;

        /// <summary>
        /// Set once the result screen has been created, so it is not created again.
        /// </summary>
        bool m_bEndingLevel;

        Rates.RateManager m_RateManager;
        int m_iNeededScore;

        //beams
        SpriteImage m_beam1;
        SpriteImage m_beam2;
        SpriteImage m_beam3;
        SoundEffect laser;

        int m_iChallengeLevelNum;

        public MeteorGame(int level, int challengeLevel, string startCutscene, string startMusic,string startRate, bool latestLevel, int neededScore) :
            base(false,false,false)
        {
            m_iChallengeLevelNum = challengeLevel;
            laser = SoundManager.GetSoundEffect("sounds/units/laser1");
            m_beam1 = SpriteManager.GetImage("images/weapons/bluebeambodylong");
            m_beam2 = SpriteManager.GetImage("images/weapons/redbeambody");
            m_beam3 = SpriteManager.GetImage("images/controls/weaponCharge");
            m_iNeededScore = neededScore;
            m_bEndingLevel = false;
            m_StartMusic = startMusic;
            m_iLevel = level;
            m_RateFile = startRate;
            m_bLatestLevel = latestLevel;

            // Loads the cutscene, the rate data that sets the input timing and the song that the
            // music player then starts by the same name.
            m_cutscene = CharacterResourceManager.LoadCutscene(startCutscene);
            m_RateManager = new Rates.RateManager(SceneRenderer.GetContentManager().Load<ImportData.RateImportData>(startRate));
            SceneRenderer.GetContentManager().Load<Song>(startMusic);
            m_iScore = 0;
            scoreString = m_iScore.ToString();
            m_lMeteorQueue = new List<Meteor>();
            // Twenty three-layer meteors are built up front; spawning takes from this pool and
            // does not allocate.
            for (int i = 0; i < 20; i++)
            {
                m_lMeteorQueue.Add(new Meteor(3));
            }
            m_lActiveMeteors = new List<Meteor>();
            // Three meteors are active from the start.
            for (int i = 0; i < 3; i++)
            {
                m_lActiveMeteors.Add(m_lMeteorQueue[0]);
                m_lMeteorQueue.RemoveAt(0);
                m_lActiveMeteors.Last().Initialize();
            }
            // The first extra meteor comes after 100 to 2000 ms.
            m_iNextSpawnTime = (int)SceneRenderer.GetRand(100, 2000);
            m_bg = SpriteManager.GetSprite("images/backdrops/meteorlevel", SceneRenderer.GetScreenDim() / 2, -10);
            System.GC.Collect();
 
            MusicPlayer.Mp3MusicPlayer.Initialize(startMusic, false,true);
            MusicPlayer.Mp3MusicPlayer.FadeIn();

        }
        public override void Draw(TimeTracker gameTime)
        {
            m_RateManager.Draw(gameTime);
            m_bg.Draw(gameTime);
            foreach (Meteor m in m_lActiveMeteors)
            {
                m.Draw(gameTime);
            }
            // Both lines sit 140 to the right of screen centre, 250 and 200 above it.
            SceneRenderer.DrawString(fonts.Microsoft_Sans_Serif_20, "Destroyed: " + scoreString,
                SceneRenderer.GetScreenDim() / 2 - new Vector2(-140, 250), Color.White);
            SceneRenderer.DrawString(fonts.Microsoft_Sans_Serif_20, "Need to Destroy: " + m_iNeededScore.ToString(),
                SceneRenderer.GetScreenDim() / 2 - new Vector2(-140, 200), Color.White);
        }
        /// <summary>
        /// Reused every frame; meteors are gathered here and removed after the loop, because the
        /// active list can't change inside its own foreach.
        /// </summary>
        List<Meteor> removeList = new List<Meteor>();
        public override void Update(TimeTracker gameTime)
        {
            removeList.Clear();
            m_RateManager.Update(gameTime);
            // Time left in milliseconds, turned into seconds for the check below.
            int timeLeft = m_RateManager.EndTime - m_RateManager.CurTimer;
            float timeLeftF = timeLeft / 1000f;
            if (timeLeftF <= 0f && !m_bEndingLevel)
            {
                if (m_iScore >= m_iNeededScore || m_bEndingLevel)
                {
                    m_bEndingLevel = true;
                   
                    // Level 20 gets a different comic image; the other arguments are the same.
                    if(m_iLevel != 20)
                        new AwardScreen(new Vector2(-390, -50), "", "images/awardScreens/comicAsteroid1", "outfits/others/commander/outfit", true, m_iLevel, m_iChallengeLevelNum, 14, m_bLatestLevel, true, false, m_iScore, 0);
                    else
                        new AwardScreen(new Vector2(-390, -50), "", "images/awardScreens/comicAsteroid2", "outfits/others/commander/outfit", true, m_iLevel, m_iChallengeLevelNum, 14, m_bLatestLevel, true, false, m_iScore, 0);
                }
                else
                {
                    m_bEndingLevel = true;
                    new FailScreen(m_iLevel, m_bLatestLevel);
                }
                // On later frames m_bEndingLevel skips this block, so meteors keep updating behind
                // the result screen.
                return;
            }
            foreach (Meteor m in m_lActiveMeteors)
            {
                m.Update(gameTime);
                if (m.IsDestroyed())
                {
                    removeList.Add(m);
                    m_iScore++;
                    scoreString = m_iScore.ToString();
                }
                // A destroyed meteor is already on removeList, so passing the bottom edge in the
                // same frame does not add it twice.
                else if (m.Position.Y > SceneRenderer.GetScreenDim().Y + m.Size / 2)
                {
                    removeList.Add(m);
                }
            }
            // The finished meteors go back to the end of the pool for later reuse.
            foreach (Meteor m in removeList)
            {
                m_lActiveMeteors.Remove(m);
                m_lMeteorQueue.Add(m);
            }
            m_iNextSpawnTime -= gameTime.ElapsedMilli;
            if (m_iNextSpawnTime <= 0)
            {
                // Adding the new interval to the leftover time carries any overshoot: at -30 ms
                // with a roll of 800, the next spawn comes in 770 ms.
                m_iNextSpawnTime += (int)SceneRenderer.GetRand(500, 1500);
                m_lActiveMeteors.Add(m_lMeteorQueue[0]);
                m_lMeteorQueue.RemoveAt(0);
                m_lActiveMeteors.Last().Initialize();
            }

        }

        public override void HandleInput(TimeTracker gameTime)
        {
            // Pauses on Start, on Escape, or when the controller is disconnected and there is no
            // keyboard.
            if (ControlManager.PressedStart(ControlManager.ActiveMenuIndex) || ((!ControlManager.ControlConn(ControlManager.ActiveMenuIndex) && !ControlManager.HasKeyboard) || ControlManager.KeyPressed(Keys.Escape)))
            {
                MusicPlayer.Mp3MusicPlayer.Pause();
                new PauseScreen();
            }
            {
                m_cutscene.HandleInput(gameTime);
            }
            // Keys count only while the rate manager reports InRange and not IsMarked; Mark is
            // called as soon as a valid key arrives.
            if (m_RateManager.InRange() && !m_RateManager.IsMarked())
            {
                int keyIndex = ControlManager.GetControlKeyIndex(ControlManager.ActiveMenuIndex);
                
                //switch
                if(ControlManager.ControllerType() == 1)
                {
                    if (keyIndex == 0)
                    {
                        keyIndex = 1;
                    }
                    else if (keyIndex == 1)
                    {
                        keyIndex = 2;
                    }
                    else if (keyIndex == 2)
                    {
                        keyIndex = 3;
                    }
                    else if (keyIndex == 3)
                    {
                        keyIndex = 0;
                    }
                }
                else if(ControlManager.ControllerType() == 2)
                {
                    if (keyIndex == 0)
                    {
                        keyIndex = 3;
                    }
                    else if (keyIndex == 1)
                    {
                        keyIndex = 2;
                    }
                    else if (keyIndex == 2)
                    {
                        keyIndex = 0;
                    }
                    else if (keyIndex == 3)
                    {
                        keyIndex = 1;
                    }
                }
                else if(ControlManager.ControllerType() == 3)
                {
                    if (keyIndex == 0)
                    {
                        keyIndex = 3;
                    }
                    else if (keyIndex == 1)
                    {
                        keyIndex = 2;
                    }
                    else if (keyIndex == 2)
                    {
                        keyIndex = 1;
                    }
                    else if (keyIndex == 3)
                    {
                        keyIndex = 0;
                    }
                }

                // Only 0 to 3 are colours; any other index leaves the window unmarked.
                if (keyIndex >= 0 && keyIndex < 4)
                {
                    m_RateManager.Mark();
                    // Staggers the laser sound by 50 for each meteor hit in the same press.
                    int offset = 0;
                    for (int i = 0; i < m_lActiveMeteors.Count; i++)
                    {
                        // Every matching meteor is hit, so one press can strip layers from several
                        // meteors.
                        if (m_lActiveMeteors[i].VisibleColorIndex() == keyIndex)
                        {
                            Color c = Color.White;
                            //create damaging beam
                            if (keyIndex == 0)
                            {
                                // A 1280-wide beam turned by a quarter circle so it runs
                                // vertically, moved down by half the beam image's width.
                                ParticleManager.GetParticle().Initialize(m_beam1, m_lActiveMeteors[i].Position + new Vector2(0, m_beam1.Width / 2), -7, 400, new Vector2(), true, Color.Lime, Color.Lime, 1280, 1280, true, new Vector2(), (float)Math.PI / 2f, 0f);
                                c = Color.Lime;
                            }
                            else
                            if (keyIndex == 1)
                            {
                                ParticleManager.GetParticle().Initialize(m_beam2, m_lActiveMeteors[i].Position + new Vector2(0, m_beam1.Width / 2), -7, 400, new Vector2(), true, Color.White, Color.White, 1280, 1280, true, new Vector2(), (float)Math.PI / 2f, 0f);
                                c = Color.Red;
                            }
                            else if (keyIndex == 2)
                            {
                                bool back = false;
                                // The yellow effect stacks particles every 20 units from Y 760 up
                                // to the meteor, alternating sideways drift of +100 and -100.
                                for (int y = 760; y > m_lActiveMeteors[i].Position.Y; y -= 20)
                                {
                                    ParticleManager.GetParticle().Initialize(m_beam3, new Vector2(m_lActiveMeteors[i].Position.X, y), -7, 400, (back ? 1 : -1) * new Vector2(100, 0), true, Color.Yellow, Color.Yellow, 40, 40, true, new Vector2());
                                    back = !back;
                                }
                                c = Color.Yellow;
                            }
                            else if (keyIndex == 3)
                            {
                                ParticleManager.GetParticle().Initialize(m_beam1, m_lActiveMeteors[i].Position + new Vector2(0, m_beam1.Width / 2), -7, 400, new Vector2(), true, Color.White, Color.White, 1280, 1280, true, new Vector2(), (float)Math.PI / 2f, 0f);
                                c = Color.Blue;
                            }
                            //add sparks based on color
                            for (int j = 0; j < 30; j++)
                            {
                                // Thirty sparks in the hit colour, moving outward at 100 to 300 in
                                // random directions.
                                float rad = SceneRenderer.GetRand(100, 300);
                                float angle = SceneRenderer.GetRand(0, (float)Math.PI * 2);
                                ParticleManager.GetParticle().Initialize(m_beam3, new Vector2(m_lActiveMeteors[i].Position.X, m_lActiveMeteors[i].Position.Y), -7, 1000, rad * new Vector2((float)Math.Sin(angle), (float)Math.Cos(angle)), true, c, c, 20f, 40f, false, new Vector2(0, SceneRenderer.GetRand(50, 400)));
                            }
                            //sfx
                            SoundManager.AddSoundToPlay(laser, .5f, 1, offset * 50);
                            offset++;
                            // If this was the last layer, the next Update counts the meteor and
                            // returns it to the pool.
                            m_lActiveMeteors[i].DestroyOuterLayer();
                        }
                    }
                }
            }
        }
        public override void OnRegainFocus(string applicatorInfo)
        {
            // On level 0 an award only sets the level to -1 and leaves the screen open; other
            // levels pop with WonRoundContinue.
            if (applicatorInfo.Equals("GotAward"))
            {
                if (m_iLevel == 0)
                {
                    this.m_iLevel = -1;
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
            else if(applicatorInfo.Equals("LostRestart"))
            {
                PrototypeDefense.Game1.PopScreen("LostRestart");
            }
            else
                MusicPlayer.Mp3MusicPlayer.Unpause();
        }

    }
}
