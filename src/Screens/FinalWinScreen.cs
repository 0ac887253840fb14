/*
 * Shows the closing victory scene: a full-screen black backdrop, a win image and ten character
 * figures, with fireworks launched at random intervals. Update spawns each firework as 100
 * ParticleManager particles and plays a sound. Draw advances and draws every character each frame,
 * and the back or start button pops the screen with "Exit".
 */
using System;
using Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PrototypeDefense;
using Microsoft.Xna.Framework.Audio;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Storage;
using Skeleton;

namespace Screens
{
    public class FinalWinScreen : Screen
    {
        RenderSprite m_spr;
        RenderSprite m_win;
        SpriteImage m_particleImg;
        SoundEffect expl;

        double timer = 0;
        double nextTime;

        CharacterManager[] m_characters;

        public FinalWinScreen() : base(false, false, false)
        {
            m_spr = SpriteManager.GetSprite("blackzone", new Rectangle(0, 0, 2, 2), SceneRenderer.GetScreenDim() / 2, .93f);
            // The 2 by 2 source region is stretched to the full screen dimensions, which gives a
            // solid backdrop.
            m_spr.SurfaceScale = SceneRenderer.GetScreenDim();

            m_particleImg = SpriteManager.GetImage("images/controls/weaponCharge");
            m_win = SpriteManager.GetSprite("images/other/youwin", SceneRenderer.GetScreenDim() / 2, .94f);

            // The first firework waits .1 to .4 seconds, and later ones wait .1 to .6 seconds.
            nextTime = SceneRenderer.GetRand(.1f, .4f);
            expl = SoundManager.GetSoundEffect("sounds/menus/firework");

            m_characters = new CharacterManager[10];

            m_characters[0] = new CharacterManager("outfits/allies/laser/outfit");
            m_characters[1] = new CharacterManager("outfits/allies/medic/outfit");
            m_characters[2] = new CharacterManager("outfits/allies/electric/outfit");
            m_characters[3] = new CharacterManager("outfits/allies/mortar/outfit");
            m_characters[4] = new CharacterManager("outfits/allies/rocker/outfit");
            m_characters[5] = new CharacterManager("outfits/allies/pyro/outfit");
            m_characters[6] = new CharacterManager("outfits/allies/redlaser/outfit");
            m_characters[7] = new CharacterManager("outfits/allies/physcic/outfit");
            m_characters[8] = new CharacterManager("outfits/allies/pizza/outfit");
            m_characters[9] = new CharacterManager("outfits/others/commander/outfit");

            for (int i = 0; i < 10; i++)
            {
                m_characters[i].SetAnimation(0, 0);
                m_characters[i].SetWorldScale(.7f);
                // The figures form two rows of five: X is 120 plus 250 per column, and Y is 300 or
                // 700. For example, i = 7 lands at (620, 700).
                m_characters[i].WorldPosition = new Vector2(120 + (i % 5) * 250, (float)Math.Floor(i / 5f) * 400 + 300);
            }

            // The last figure is set to half the scale of the others.
            m_characters[9].SetWorldScale(.35f);
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_spr.Draw(gameTime);
            
            m_win.Draw(gameTime);

            for (int i = 0; i < 10; i++)
            {
                // Characters are advanced from Draw via DrawUpdater rather than from Update.
                m_characters[i].DrawUpdater(gameTime);
                m_characters[i].Draw(gameTime);
            }            
        }

        public override void Update(TimeTracker gameTime)
        {
            timer += gameTime.FractionOfSecond;

            // nextTime is subtracted instead of zeroing the timer, so any overshoot carries into
            // the next wait.
            if (timer > nextTime)
            {
                SoundManager.AddSoundToPlay(expl, .3f, SceneRenderer.GetRand(0f, 1f));
                timer -= nextTime;

                nextTime = SceneRenderer.GetRand(.1f, .6f);
                Vector2 pos = new Vector2(SceneRenderer.GetRand(0, SceneRenderer.GetScreenDim().X), SceneRenderer.GetRand(0, SceneRenderer.GetScreenDim().Y));
                int time = (int)SceneRenderer.GetRand(1000, 3000);

                Color col = new Color(SceneRenderer.GetRand(0,1), SceneRenderer.GetRand(0,1), SceneRenderer.GetRand(0,1));

                for (int i = 0; i < 100; i++)
                {
                    float dir = SceneRenderer.GetRand(0, MathHelper.TwoPi);
                    Vector2 direc = new Vector2((float)Math.Cos(dir), (float)Math.Sin(dir));
                    float speed = SceneRenderer.GetRand(10, 250);
                    // Lifetime shrinks with speed as time * (.5 + .5 * (1 - speed / 200)). Speed
                    // 10 keeps 97.5% of time, while speed 250 keeps only 37.5%. Each velocity has
                    // 200 subtracted from its Y, which pushes the burst upward.
                    ParticleManager.GetParticle().Initialize(m_particleImg, pos, 1, (int)(time * (.5f + .5f * (1 - speed / 50 / 4))), direc * speed - new Vector2(0, 200), true, col, col, 10, 35, true, new Vector2(0, 500));
                }
            }
        }

        public void Exit()
        {
            PrototypeDefense.Game1.PopScreen("Exit");
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            if (ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex) || ControlManager.PressedStart(ControlManager.ActiveMenuIndex))
            {
                Exit();
            }
        }
    }
}
