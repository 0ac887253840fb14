/*
 * Shows a text message on a panel near the screen center, shifted up 100. It closes the panel when
 * the controller that opened it presses activate or start, popping with an empty result.
 */
using Renderer;
using PrototypeDefense;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Screens
{
    class GenericErrScreen : Screen
    {
        RenderSprite m_bg;
        string text;
        int index;
        public GenericErrScreen(int controllerIndex, string s) :
            base(true, true, false)
        {
            index = controllerIndex;
            text = s;

            m_bg = SpriteManager.GetSprite("images/menus/blankbutton", SceneRenderer.GetScreenDim() / 2f - new Vector2(0, 100), 100);
            m_bg.SurfaceScale = new Vector2(750f, 300f);
            m_bg.Alpha = .95f;
            m_bg.BlendAdditive = true;
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_bg.Draw(gameTime);
            // The text is centered horizontally on the panel, 70 units above its center.
            SceneRenderer.DrawString(fonts.Font12px, text, m_bg.Position - new Vector2(SceneRenderer.GetStringWidth(fonts.Font12px, text) / 2f, 70), Color.Black);
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            // Only the controller index given at construction can dismiss it.
            if (ControlManager.PressedActivate(index) || ControlManager.PressedStart(index))
            {
                Game1.PopScreen("");
            }
        }

        public override void Update(TimeTracker gameTime)
        {
        }
    }
}
