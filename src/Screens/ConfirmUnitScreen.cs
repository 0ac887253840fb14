/*
 * Shows a yes/no dialog asking whether to use the current lineup, and closes itself by popping the
 * screen with the result "Confirm" or "Cancel". Input is ignored until Update has accumulated 300
 * ms. After that the button manager handles navigation, and the back or B button cancels.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Renderer;

using WorldAction;
using PrototypeDefense;

namespace Screens
{
    public class ConfirmUnitScreen : Screen
    {
        RenderSprite m_spr;
        string text;

        ButtonManager m_ButtonManager;

        /// <summary>
        /// Milliseconds of updates that must pass before HandleInput responds at all.
        /// </summary>
        const int bufferTime = 300;
        int quickTimer;

        public ConfirmUnitScreen() :
            base(false, true, false)
        {
            quickTimer = 0;
            m_spr = SpriteManager.GetSprite("images/menus/blankbutton",
                SceneRenderer.GetScreenDim() / 2f - new Vector2(0f, 100f), .9f);
            m_spr.SurfaceScale = new Vector2(500, 200);
            text = "Are you sure you wish\n   to use this lineup?";

            m_ButtonManager = new ButtonManager();
            m_ButtonManager.AddButton(new BouncyButton(
                SceneRenderer.GetScreenDim() / 2f + new Vector2(0, 0),
                SpriteManager.GetSprite("images/menus/blankbutton", Vector2.Zero, 0.999f),
                "Yes",
                new BouncyButton.SelectFunc(Confirm),
                new Vector2(1,0)));
            m_ButtonManager.AddButton(new BouncyButton(
                new Vector2(0, 0),
                SpriteManager.GetSprite("images/menus/blankbutton", Vector2.Zero, 0.999f),
                "No",
                new BouncyButton.SelectFunc(Cancel),
                new Vector2(1, 0)));
            // Enter runs after both buttons are added, so each one receives its list index.
            m_ButtonManager.Enter();
        }


        public void Confirm()
        {
            Game1.PopScreen("Confirm");
        }
        public void Cancel()
        {
            Game1.PopScreen("Cancel");
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_spr.Draw(gameTime);
            // Centers the text horizontally on the panel by shifting it left by half the measured
            // string width, and raises it 35 units.
            SceneRenderer.DrawString(fonts.arialLarge, 
                text, 
                m_spr.Position - new Vector2(SceneRenderer.GetStringWidth(fonts.arialLarge, text) / 2f, 35), 
                Color.Black);

            m_ButtonManager.Draw(gameTime);

        }


        public override void HandleInput(TimeTracker gameTime)
        {
            if (quickTimer >= bufferTime)
            {
                m_ButtonManager.HandleInput(gameTime);
                if (ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex) ||
                   ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B))
                {
                    Cancel();
                }
            }
        }
        public override void Update(TimeTracker gameTime)
        {
            // The timer stops counting at the buffer, so it does not keep growing while the dialog
            // stays open.
            if (quickTimer < bufferTime)
            {
                quickTimer += gameTime.ElapsedMilli;
            }
            m_ButtonManager.Update(gameTime);
        }
    }
}
