/*
 * Shows a backdrop with the given text at a fixed spot until the player presses Start on the
 * active menu controller. It also leaves when that controller is disconnected and no keyboard is
 * present. It leaves by popping itself with "WonRoundContinue" as the message to the screen below.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using MathTools;
using System;
using Renderer;
using PrototypeDefense;

namespace Screens
{
    public class MinigamePlaceholder : Screen
    {
        RenderSprite m_bg;
        string m_text;

        public MinigamePlaceholder(string text)
            : base(false, false, false)
        {
            m_text = text;
            m_bg = SpriteManager.GetSprite("images/backdrops/bg", SceneRenderer.GetScreenDim() / 2, -10f);

            System.GC.Collect();
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_bg.Draw(gameTime);

            SceneRenderer.DrawString(Renderer.fonts.small, m_text, new Vector2(100, 400), Color.White);
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            // A disconnected menu controller with no keyboard also closes the screen, so play
            // cannot stall here without an input device.
            if (ControlManager.PressedStart(ControlManager.ActiveMenuIndex) || (!ControlManager.ControlConn(ControlManager.ActiveMenuIndex) && !ControlManager.HasKeyboard))
            {
                Game1.PopScreen("WonRoundContinue");
            }
        }

        public override void Update(TimeTracker gameTime)
        {
            
        }

        public override void OnRegainFocus(string applicatorInfo)
        {
            
        }
    }
}
