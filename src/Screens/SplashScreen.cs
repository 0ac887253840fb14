/*
 * Shows a centered logo for a given number of milliseconds, then fades it out and pops itself once
 * it is fully transparent.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Renderer;
using PrototypeDefense;

namespace Screens
{
    public class SplashScreen : Screen
    {
        RenderSprite m_bg;
        int timer;

        public SplashScreen(int timeShown)
            : base(false, true, false)
        {

            m_bg = SpriteManager.GetSprite("images/backdrops/belronexLogo", SceneRenderer.GetScreenDim() / 2f , 1f);
            m_bg.Position = SceneRenderer.GetScreenDim() / 2f;

            timer = timeShown;
        }

        public override void Draw(TimeTracker gameTime)
        {
           
                SceneRenderer.DrawRenderSprite(m_bg);
           
        }
       

        public override void Update(TimeTracker gameTime)
        {
            if (timer > 0)
            {
                timer -= gameTime.GameTime.ElapsedGameTime.Milliseconds;
            }
            else
            {
                // Each frame removes the elapsed fraction of a second from alpha, so alpha falls
                // by 1 per second of fading.
                m_bg.Alpha -= gameTime.FractionOfSecond;

                if (m_bg.Alpha <= 0) { Game1.PopScreen(""); }
            }
        }
        
        /// <summary>
        /// Input is ignored, so the splash cannot be skipped.
        /// </summary>
        public override void HandleInput(TimeTracker gameTime)
        {
      
        }


    }
}
