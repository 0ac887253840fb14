/*
 * Shows the loss dialog: a "You lost!" heading, one of nine messages chosen at random, and a
 * column of buttons. Retry and Exit pop the screen with a result string. The optional Difficulty
 * button opens a confirmation screen, and a "Confirm" result on regaining focus lowers difficulty
 * by one and pops with the same result as Retry.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Renderer;
using Console = System.Console;
using PrototypeDefense;

namespace Screens
{
    public class FailScreen : Screen
    {
        RenderSprite m_spr;

        string text;
        string m_text2;

        ButtonManager m_ButtonManager;

        int m_iCurrentLevel;

        public FailScreen(int currentLevel, bool canSkip) : base(true, true, false)
        {
            // Losses are counted only when the failed level is the game's current level. Repeated
            // failures on that level build up LoseCount for the difficulty offer below.
            if (currentLevel == PrototypeDefense.Game1.GetCurrentLevel())
            {
                PrototypeDefense.Game1.LoseCount++;
            }

            m_iCurrentLevel = currentLevel;
            m_spr = SpriteManager.GetSprite("images/menus/textback", (SceneRenderer.GetScreenDim() / 2), .9f);

            text = "You lost!";
																				
            // The floor of a random value from 0 to 9 picks the message. Values 0 to 7 have their
            // own branches, and every other value falls to the last one.
            int iRnd = (int)Math.Floor(SceneRenderer.GetRand(0, 9));

            if (iRnd == 0)
            {
                m_text2 = "Better luck next time. Don't worry, it happens to the best of us";
            }
            else if (iRnd == 1)
            {
                m_text2 = "Random Tip: Some units are more expendible, and are better suited\nto front-line defense";
            }
            else if (iRnd == 2)
            {
                m_text2 = "Random Tip: Some weapons are more effective than others against\nspecific enemies or enemy patterns";
            }
            else if (iRnd == 3)
            {
                m_text2 = "Random Tip: Keep an eye on those recharge meters. Trying to attack\nwith a non-recharged weapon is a waste of a good beat";
            }
            else if (iRnd == 4)
            {
                m_text2 = "Random Tip: When you shift units using the whammy bar, base pedal,\nor shoulder buttons your units will move to the rows with the\nclosest enemies";
            }
            else if (iRnd == 5)
            {
                m_text2 = "You've only doomed the planet. No big deal! Just walk it off...";
            }
            else if (iRnd == 6)
            {
                m_text2 = "Random Tip: Every unit has a different recharge time, if you learn\nthem, you can make an attack pattern to never waste a beat";
            }
            else if (iRnd == 7)
            {
                m_text2 = "Random Tip: Some levels are particularly challenging. Feel free to\nlower your set difficulty and return to it later if you want\nthe challenge";
            }
            else
            {
                m_text2 = "Random Tip: Every setup is different, use the PAUSE menu to tweak\nand compensate for the time the controller takes to communicate\n with the XBox360.";
            }

            m_ButtonManager = new ButtonManager();
            m_ButtonManager.AddButton(new BouncyButton(SceneRenderer.GetScreenDim() / 2 + new Vector2(0, 90), SpriteManager.GetSprite("images/menus/blankbutton"), "Retry", this.Retry));

            // The Difficulty button appears only outside challenges (level above -100), when
            // skipping is allowed, when difficulty is above 0, and after at least two counted
            // losses.
            if (currentLevel > -100)
            {
                if (canSkip && PrototypeDefense.Game1.GetDifficulty() > 0 && PrototypeDefense.Game1.LoseCount >= 2)
                {
                    m_ButtonManager.AddButton(new BouncyButton(new Vector2(0, 0), SpriteManager.GetSprite("images/menus/blankbutton"), "Difficulty", "Lower", this.LowerDiff));
                }
            }
            m_ButtonManager.AddButton(new BouncyButton(new Vector2(0, 0), SpriteManager.GetSprite("images/menus/blankbutton"), "Exit to menu", this.Exit));
            m_ButtonManager.Enter();
        }

        public override void Draw(TimeTracker gameTime)
        {
            // The dialog is drawn only while it is the top screen, so it is hidden while a screen
            // such as the confirmation sits over it.
            if (PrototypeDefense.Game1.PeekScreen() == this)
            {
                m_spr.Draw(gameTime);
                SceneRenderer.DrawString(fonts.georgia42, text, m_spr.Position + new Vector2(-50, -80), Color.Black);
               
                SceneRenderer.DrawString(fonts.georgia24, m_text2, m_spr.Position + new Vector2(-290, -30), Color.Black);

                m_ButtonManager.Draw(gameTime);
            }
        }


        public override void Update(TimeTracker gameTime)
        {
            m_ButtonManager.Update(gameTime);
        }

        public void Retry()
        {
            PrototypeDefense.Game1.PopScreen("LostRestart");
        }
        public void Exit()
        {
            PrototypeDefense.Game1.PopScreen("Exit");
        }

        /// <summary>
        /// Pops with "GotAward", then sets the current level to one past the failed level and saves
        /// the global options.
        /// </summary>
        public void Skip()
        {
            PrototypeDefense.Game1.PopScreen("GotAward");
            PrototypeDefense.Game1.SetCurrentLevel(m_iCurrentLevel+1);
            PrototypeDefense.Game1.SaveGlobalOptions();
        }
        public void LowerDiff()
        {
            new LowerDiffConfirm();
        }
        public override void HandleInput(TimeTracker gameTime)
        {
            // Input is ignored while the buttons are still moving, so a press cannot land
            // mid-transition.
            if (m_ButtonManager.IsMoving())
                return;
            m_ButtonManager.HandleInput(gameTime);
        }

        public override void OnRegainFocus(string applicatorInfo)
        {
            // Any other result leaves difficulty unchanged and the dialog open.
            if (applicatorInfo.Equals("Confirm"))
            {
                PrototypeDefense.Game1.SetDifficulty(PrototypeDefense.Game1.GetDifficulty() - 1);
                PrototypeDefense.Game1.PopScreen("LostRestart");
            }
        }
    }
}
