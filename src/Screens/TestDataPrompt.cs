/*
 * A playtest screen that draws a page of questions, with the current play time, difficulty, level
 * and controller type, over a backdrop, and closes itself when A or Space is pressed. Update
 * counts elapsed milliseconds, and HandleInput ignores those presses until more than 5 seconds
 * have passed.
 */
using System.Linq;
using Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Screens
{
    public class TestDataPrompt : Screen
    {
        int time;

        RenderSprite m_bg;

        public TestDataPrompt()
            : base(false, false, false)
        {
            time = 0;
            // The backdrop is placed at the screen's centre with depth 0.
            m_bg = SpriteManager.GetSprite("images/backdrops/jetpackLevel",
                SceneRenderer.GetScreenDim() / 2, 0);
        }

        public override void Draw(TimeTracker gameTime)
        {
            // The statistics are read again each frame, so the values shown follow any change
            // while the screen is open.
            SceneRenderer.DrawPixelSpaceString(fonts.menuFont, "Before you continue on, if you choose to do so,\n" +
                "it would help me greatly if you could record the\n" +
                "following information to assist in analysing various\n" +
                "aspects of my game. Thanks for your cooperation.\n" +
                "Time Played: " + PrototypeDefense.Game1.GetTimePlayed() +
                "\nCurrent difficulty: " + PrototypeDefense.Game1.GetDifficulty() +
                "\nLatest Level: " + PrototypeDefense.Game1.GetCurrentLevel() +
                "\nInstrument ID: " + ControlManager.ControllerType() +

                "\nHow you would rate this experience so far, from 1 to 5?\n\n" +
                "Is there any other information you can think of at this stage\n" +
                "that could help us? Anything particularly dull, interesting, confusing, etc?\n" +
                "How did you find the cutscenes in the briefing room?\n\n" +
                "Thanks for Playtesting and your assistance in\n" +
                "improving Battle Beat\n\n" +
                "Press A to continue\n",
                new Vector2(200, 100), Color.White);

            m_bg.Draw(gameTime);
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            // time only grows in Update, so once the 5000 ms gate opens it stays open.
            if (time > 5000)
            {
                if (ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.A) ||
                    ControlManager.KeyPressed(Keys.Space))
                {
                    PrototypeDefense.Game1.PopScreen("");
                }
            }
        }

        public override void Update(TimeTracker gameTime)
        {
            time += gameTime.ElapsedMilli;
        }
    }
}
