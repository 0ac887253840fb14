/*
 * A pause menu with two modes chosen by m_bIsSettingOffset: a button list (unpause, offset tweak,
 * restart, exit, plus purchase during a trial) and a music offset editor. Draw and HandleInput
 * switch wholly on that flag, while Update always updates the buttons. The screen is left by
 * popping it with a string for the screen below; RoundManager.OnRegainFocus checks for "Exit" and
 * "Restart". If the trial ends while the game is paused, Update rebuilds everything through
 * Initialize.
 */
using PrototypeDefense;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Renderer;

namespace Screens
{
    class PauseScreen : Screen
    {
        ButtonManager m_ButtonManager;

        //Variables(for offset & those automatically connected):
        private int m_secondaryOffset;
        /// <summary>
        /// True while the music offset editor replaces the button list.
        /// </summary>
        private bool m_bIsSettingOffset;
        private RenderSprite offsetBackdrop;

        private float stringWidth;
        private string val;
        private string text;
        private float textWidth;

        public PauseScreen()
            : base(false, true, false)
        {
            Initialize();
        }


        /// <summary>
        /// Also called from Update when the trial ends, so it must create a new button manager and
        /// reset the editor state rather than add to the old ones.
        /// </summary>
        public void Initialize()
        { 
            m_ButtonManager = new ButtonManager();          
            m_ButtonManager.AddButton(new BouncyButton(SceneRenderer.GetScreenDim() / 2 - new Vector2(0, 50),
                SpriteManager.GetSprite("images/menus/blankbutton", Vector2.Zero, .999f),
                "Unpause", Unpause, new Vector2(1, 0)));
            m_ButtonManager.AddButton(new BouncyButton(new Vector2(0, 0),
                SpriteManager.GetSprite("images/menus/blankbutton", Vector2.Zero, .999f),
            "delay", "Tweak control", TweakControls, new Vector2(1, 0)));

            m_ButtonManager.AddButton(new BouncyButton(new Vector2(0, 0),
                SpriteManager.GetSprite("images/menus/blankbutton", Vector2.Zero, .999f),
                "Restart level", Restart, new Vector2(1, 0)));
            m_ButtonManager.AddButton(new BouncyButton(new Vector2(0, 0),
                SpriteManager.GetSprite("images/menus/blankbutton", Vector2.Zero, .999f),
                "Exit to menu", Exit, new Vector2(1, 0)));


            // isInTrial records whether a purchase button was added, so Update can remove it by
            // rebuilding once the trial is over.
            isInTrial = false;

            if (Game1.IsTrial())
            {
                RenderSprite spr = SpriteManager.GetSprite("images/menus/blankbutton",
                    Vector2.Zero, .999f);
                spr.Color = Color.Lime;
                m_ButtonManager.AddButton(new BouncyButton(new Vector2(0, 0),
                    spr,
                    "Game", "Purchase", Purchase, new Vector2(1, 0)));

                isInTrial = true;
            }

            m_ButtonManager.Enter();

            offsetBackdrop = SpriteManager.GetSprite("images/menus/blankbutton", SceneRenderer.GetScreenDim() / 2, .999f);
            m_bIsSettingOffset = false;
            // The editor works on a copy taken here, and each step writes it straight back to the
            // music player.
            m_secondaryOffset = MusicPlayer.Mp3MusicPlayer.SecondaryOffset;
            

            text = "Music offset in\nmilliseconds";
            textWidth = SceneRenderer.GetStringWidth(fonts.game, text);

            // val and stringWidth are cached so Draw can centre the number; every offset step
            // refreshes them.
            val = MusicPlayer.Mp3MusicPlayer.SecondaryOffset.ToString();
            stringWidth = SceneRenderer.GetStringWidth(fonts.game, val);
        }

        public void TweakControls()
        {
            m_bIsSettingOffset = true;
        }

        public override void Draw(TimeTracker gameTime)
        {
            if (!m_bIsSettingOffset)
            {
                m_ButtonManager.Draw(gameTime);
            }
            else
            { 
                offsetBackdrop.Draw(gameTime);

                // The number is drawn at centre Y + 18 and the label at centre Y - 50, each
                // centred by half its measured width.
                SceneRenderer.DrawString(fonts.game, val,
                                        SceneRenderer.GetScreenDim() / 2 - new Vector2(stringWidth / 2, -18),
                                        Color.Black);
                SceneRenderer.DrawString(fonts.game, text,
                                        SceneRenderer.GetScreenDim() / 2 - new Vector2(textWidth / 2, 50),
                                        Color.Black);
                return;
            }
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            if (!m_bIsSettingOffset)
            {
                // Button input is ignored while the buttons are still scrolling.
                if (!m_ButtonManager.IsMoving())
                {
                    m_ButtonManager.HandleInput(gameTime);
                }

                // Back, B and Start all resume the game, just like the Unpause button.
                if (ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex) ||
                    ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B) ||
                    ControlManager.PressedStart(ControlManager.ActiveMenuIndex))
                {
                    Unpause();
                }
            }

            else
            {
                if (ControlManager.PressedUp(ControlManager.ActiveMenuIndex) ||
                    ControlManager.PressedRight(ControlManager.ActiveMenuIndex))
                {
                    // Each up or right press adds 10 ms and applies it to the player at once; down
                    // or left subtracts the same amount.
                    m_secondaryOffset += 10;
                    MusicPlayer.Mp3MusicPlayer.SecondaryOffset = m_secondaryOffset;
                    val = MusicPlayer.Mp3MusicPlayer.SecondaryOffset.ToString();
                    stringWidth = SceneRenderer.GetStringWidth(fonts.game, val);
                }

                else if (ControlManager.PressedDown(ControlManager.ActiveMenuIndex) ||
                         ControlManager.PressedLeft(ControlManager.ActiveMenuIndex))
                {
                    m_secondaryOffset -= 10;
                    MusicPlayer.Mp3MusicPlayer.SecondaryOffset = m_secondaryOffset;
                    val = MusicPlayer.Mp3MusicPlayer.SecondaryOffset.ToString();
                    stringWidth = SceneRenderer.GetStringWidth(fonts.game, val);
                }

                else if (ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex) ||
                    ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B) ||
                    ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.A) ||
                    ControlManager.PressedStart(ControlManager.ActiveMenuIndex))
                {
                    // Only A and Start save the options; Back and B close the editor with the new
                    // offset still applied to the player but not saved.
                    if(ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.A) ||
                        ControlManager.PressedStart(ControlManager.ActiveMenuIndex))
                    {
                        Game1.SaveGlobalOptions();
                    }
                    System.GC.Collect();
                    m_bIsSettingOffset = false;
                }
            }
        }

        public void Unpause()
        {
            Game1.PopScreen("");
        }

        public void Exit()
        {
            // "Exit" and "Restart" match branches in RoundManager.OnRegainFocus, which open the
            // level selector or go back to unit selection.
            Game1.PopScreen("Exit");
        }

        public void Restart()
        {
            Game1.PopScreen("Restart");
        }

        public void Purchase()
        {
            Game1.ShowPurchaseScreen(ControlManager.ActiveMenuIndex);
        }

        private bool isInTrial;

        public override void Update(TimeTracker gameTime)
        {
            // Catches a purchase made while paused. Initialize then rebuilds without the purchase
            // button and clears isInTrial, so this runs only once.
            if (isInTrial && !Game1.IsTrial())
            {
                Initialize();
            }

            m_ButtonManager.Update(gameTime);
        }
    }
}
