/*
 * Shows a notice with three instrument pictures over a backdrop until a controller button is
 * pressed, then fades everything out and removes itself. HandleInput only sets a flag. Update uses
 * that flag to lower the backdrop's alpha, copies the alpha to the pictures and the text colour,
 * and pops the screen once the alpha reaches zero.
 */
using System.Linq;
using Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Screens
{
    public class GuitarWarnScreen : Screen
    {
        RenderSprite m_bg;

        int timer;

        string title;
        string text;

        /// <summary>
        /// Set by HandleInput and never cleared; Update fades the screen while it is true.
        /// </summary>
        bool leaveScreen;

        Color textColor;

        RenderSprite m_guitar;
        RenderSprite m_drums;
        RenderSprite m_controller;

        public GuitarWarnScreen() : base(false, true, false)
        {
            timer = 2000;
            leaveScreen = false;

            m_bg = SpriteManager.GetSprite("images/backdrops/briefingroom", SceneRenderer.GetScreenDim() / 2, 0.99f);
            // Guitar, drums and controller are cut from one sheet by source rectangles and stacked
            // vertically at x = 300.
            m_guitar = SpriteManager.GetSprite("images/controls/musicinstruments", new Rectangle(26,0,222,265), new Vector2(300,170),0.999f);
            m_drums = SpriteManager.GetSprite("images/controls/musicinstruments", new Rectangle(24, 298, 478, 246), new Vector2(300, 388), 0.999f);
            m_controller = SpriteManager.GetSprite("images/controls/musicinstruments", new Rectangle(319,81,266,196), new Vector2(300, 580), 0.999f);

            m_drums.WidthScale = 420;
            m_guitar.WidthScale = 220;
            m_controller.WidthScale = 210;
            m_bg.Position = SceneRenderer.GetScreenDim()/2;
            title = "Precursor";
            text = "This is a rhythm based game, and \nis best played logged in using an\ninstrument controller. Controller timing\nwas configured using Rock Band 2 \ninstruments. If timing issues occur you \ncan tweak timing compensation from the\nin-game pause menu.\nPress A to Continue";

            textColor = new Color(0, 0, 0, 255);
        }

        public override void Update(TimeTracker gameTime)
        {
            if (leaveScreen)
            {
                // Alpha drops by the elapsed milliseconds divided by 1000, so about one unit per
                // second.
                m_bg.Alpha -= gameTime.GameTime.ElapsedGameTime.Milliseconds / 1000f;
                if (m_bg.Alpha <= 0)
                {
                    m_bg.Alpha = 0;
                    // The lines below still run this frame and copy the clamped zero alpha.
                    PrototypeDefense.Game1.PopScreen("");
                }
                m_guitar.Alpha = m_bg.Alpha;
                m_drums.Alpha = m_bg.Alpha;
                m_controller.Alpha = m_bg.Alpha;
                // Text alpha follows the backdrop, scaled to a byte; 0.5 gives 127.
                textColor.A = (byte)(m_bg.Alpha*255);
            }
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_guitar.Draw(gameTime);
            m_drums.Draw(gameTime);
            m_controller.Draw(gameTime);
            m_bg.Draw(gameTime);


            // The title is centred on x = 842 by subtracting half its measured width.
            float width = SceneRenderer.GetStringWidth(fonts.Menu, title);

            SceneRenderer.DrawString(fonts.Menu, title, 
                new Vector2(842,200) - new Vector2(width/2, 0),
                textColor);

            SceneRenderer.DrawString(fonts.MenuSmall, text, new Vector2(600, 240),
                textColor);
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            // Polls controllers 0 to 3. Any of five buttons on any of them starts the fade, and
            // later presses change nothing.
            for (int k = 0; k < 4; ++k)
            {
                if (ControlManager.PressedActivate(k) ||
                    ControlManager.PressedBackButton(k) ||
                    ControlManager.PressedStart(k) ||
                    ControlManager.PressedButton(k, Buttons.B) ||
                    ControlManager.PressedButton(k, Buttons.A))
                {
                    leaveScreen = true;
                }
            }
        }
    }
}
