/*
 * Shows the end-of-level reward screen and applies its side effects as soon as it is built. The
 * constructor grants trophies, records the won level or challenge and picks the backdrop;
 * InitializeButtons then adds the Continue, Exit and Purchase buttons and moves the saved level
 * forward. Newly earned trophies appear as rows that fade in, and the button callbacks pop the
 * screen with a result string and save options. Update rebuilds the buttons if the trial ends
 * while the screen is up, which drops the Purchase button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrototypeDefense;

namespace Screens
{
    public class AwardScreen : Screen
    {
        RenderSprite m_spr;
        string text;
        ButtonManager m_ButtonManager;
        Vector2 m_vTextOffset;
        bool m_bHasChoices;
        string scoreString;
        int m_iCurLevel;
        /// <summary>
        /// When false, Continue is not offered and the current level is not advanced.
        /// </summary>
        bool m_bIterateSaveLevel;
        /// <summary>
        /// Two sprites per newly earned trophy: a backdrop, then its text.
        /// </summary>
        List<RenderSprite> trophyGfx;
        /// <summary>
        /// True while a Purchase button is shown.
        /// </summary>
        bool isInTrial;
        /// <summary>
        /// Minigame scores, used only to choose the Brag message.
        /// </summary>
        int m_iAsteroidScore;
        int m_iJetPackScore;

        /// <summary>
        /// A negative curLevel marks a win outside the level list, and a negative challengeLevel
        /// means no challenge. An empty comicImage selects the default text backdrop.
        /// </summary>
        public AwardScreen(Vector2 textOffset, string rewardtext, string comicImage,
            string rewardModel, bool hasChoices,
            int curLevel, int challengeLevel, int trophyIndex, bool iterateSaveLevel, bool superShrink, bool strongSurvival, int asteroidScore, int jetpackScore)
            : base(false, true, false)
        {
            m_iAsteroidScore = asteroidScore;
            m_iJetPackScore = jetpackScore;
            trophyGfx = new List<RenderSprite>();
            m_bIterateSaveLevel = iterateSaveLevel;
            // Trophies 0 to 12 are granted only on difficulty 2, which Brag names Hard; higher
            // indices are granted on any difficulty, and a negative index grants nothing here.
            if (trophyIndex >= 0 && trophyIndex <= 12 && Game1.GetDifficulty() == 2)
            {
                ActivateTrophy(trophyIndex);
            }
            else if (trophyIndex > 12)
            {
                ActivateTrophy(trophyIndex);
            }
            // Trophy 15 is for reaching the last level, and trophy 16 is for level 8 or later with
            // strongSurvival set.
            if (curLevel >= Game1.GetLevelsWon().Count() - 1)
            {
                ActivateTrophy(15);
            }
            if (curLevel >= 8)
            {
                if (strongSurvival)
                {
                    ActivateTrophy(16);
                }
            }
            // The win is recorded before the big-award check below, so this level already counts
            // with the current difficulty.
            if (curLevel >= 0)
            {
                Game1.SetWonLevel(curLevel, Game1.GetDifficulty());
            }
            if (challengeLevel >= 0)
            {
                Game1.SetWonChallenge(challengeLevel);
            }

            bool[] trophies = Game1.GetTrophies();
            // If we've gotten all the other trophies and every level is won on hard, give the big award!
            bool allOtherTrophies = true;
            // The loop skips the last entry, the big award itself; trophies 15 and 16 granted
            // above already count.
            for (int i = 0; i < trophies.Count() - 1; ++i)
            {
                if (!trophies[i])
                {
                    allOtherTrophies = false;
                }
            }
            if (allOtherTrophies)
            {
                int[] amountsWon = Game1.GetLevelsWon();
                bool allWonOnHard = true;
                // Each entry is compared with 2, the difficulty Brag names Hard.
                for (int j = 0; j < amountsWon.Count(); ++j)
                {
                    if (amountsWon[j] < 2)
                    {
                        allWonOnHard = false;
                    }
                }
                if (allWonOnHard)
                {
                    ActivateTrophy(trophies.Count() - 1);
                }
            }



            m_iCurLevel = curLevel;
            m_bHasChoices = hasChoices;
            m_vTextOffset = textOffset;
            if (comicImage.Equals(""))
            {
                m_spr = SpriteManager.GetSprite("images/menus/textback",SceneRenderer.GetScreenDim() / 2, 0.9f);
            }
            else
            {
                m_spr = SpriteManager.GetSprite(comicImage, SceneRenderer.GetScreenDim() / 2, 0.9f);
            }

            scoreString = "You won!";
            text = rewardtext;

            isInTrial = false;
            InitializeButtons();
        }

        /// <summary>
        /// Builds a fresh ButtonManager on each call, so Update can run it again.
        /// </summary>
        private void InitializeButtons()
        {
            m_ButtonManager = new ButtonManager();

            // Levels above -100 with iterateSaveLevel show Continue. Exit and Purchase join it
            // only when hasChoices is set and this is not the last level.
            if (m_iCurLevel > -100 && m_bIterateSaveLevel)
            {
                m_ButtonManager.AddButton(new BouncyButton(SceneRenderer.GetScreenDim() / 2 + new Vector2(0, 90), 
                    SpriteManager.GetSprite("images/menus/blankbutton", new Vector2(), 0.999f), "Continue",
                    Continue, new Vector2(1, 0)));
                if (m_bHasChoices && m_iCurLevel < Game1.GetLevelsWon().Count()-1)
                {
                    m_ButtonManager.AddButton(new BouncyButton(new Vector2(0, 0),
                        SpriteManager.GetSprite("images/menus/blankbutton", new Vector2(), 0.999f), "Exit to menu",
                        Exit, new Vector2(1, 0)));

                    if (Game1.IsTrial())
                    {
                        RenderSprite realSpr = SpriteManager.GetSprite("images/menus/blankbutton", new Vector2(), 0.999f);
                        realSpr.Color = Color.Lime;
                        m_ButtonManager.AddButton(new BouncyButton(new Vector2(0, 0),
                            realSpr, "Game","Purchase",
                            Purchase, new Vector2(1, 0)));
                        isInTrial = true;
                    }
                }
            }
            else
            {
                // Otherwise Exit takes Continue's place, 90 pixels below the screen center.
                m_ButtonManager.AddButton(new BouncyButton(SceneRenderer.GetScreenDim() / 2 + new Vector2(0, 90),
                        SpriteManager.GetSprite("images/menus/blankbutton", new Vector2(), 0.999f), "Exit to menu",
                        Exit, new Vector2(1, 0)));
                if (Game1.IsTrial())
                {
                    RenderSprite realSpr = SpriteManager.GetSprite("images/menus/blankbutton", new Vector2(), 0.999f);
                    realSpr.Color = Color.Lime;
                    m_ButtonManager.AddButton(new BouncyButton(new Vector2(0, 0),
                        realSpr, "Game", "Purchase",
                        Purchase, new Vector2(1, 0)));
                    isInTrial = true;
                }
            }
            // Moves the save to the next level unless this was the last one; a rerun from Update
            // sets the same value again.
            if (m_iCurLevel >= 0 && m_iCurLevel < Game1.GetLevelsWon().Count()-1 && m_bIterateSaveLevel)
            {
                Game1.SetCurrentLevel(m_iCurLevel + 1);
            }
            m_ButtonManager.Enter();
        }

        /// <summary>
        /// Graphics are added only for a trophy not already held, but SetTrophy runs either way.
        /// Each pair shares a row 60 pixels below the previous one: (count - 1) / 2 and (count - 2)
        /// / 2 both give the pair's row, so the first trophy lands at y 130 and the second at y
        /// 190.
        /// </summary>
        private void ActivateTrophy(int i)
        {
            if (!Game1.GetTrophies()[i])
            {
                trophyGfx.Add(SpriteManager.GetSprite("images/trophyroom/trophyBackdrop", new Vector2(), 0f));
                trophyGfx.Last().Position = new Vector2(SceneRenderer.GetScreenDim().X/2 - 200,130 + ((trophyGfx.Count - 1) / 2) * 60);
                trophyGfx.Last().Alpha = 0;
                trophyGfx.Add(SpriteManager.GetSprite("images/trophyroom/trophyText" + i,new Vector2(),0.1f));
                trophyGfx.Last().Position = new Vector2(SceneRenderer.GetScreenDim().X / 2 - 200, 130 + ((trophyGfx.Count - 2) / 2) * 60);
                trophyGfx.Last().Alpha = 0;
            }
            Game1.SetTrophy(i);
        }

        /// <summary>
        /// Each trophy sprite's alpha rises by the frame's fraction of a second, reaching full
        /// after about one second, and is clamped at 1.
        /// </summary>
        public override void Draw(TimeTracker gameTime)
        {
            foreach (RenderSprite spr in trophyGfx)
            {
                spr.Alpha += gameTime.FractionOfSecond;
                if (spr.Alpha > 1)
                {
                    spr.Alpha = 1;
                }
                spr.Draw(gameTime);
            }
             m_ButtonManager.Draw(gameTime);

             m_spr.Draw(gameTime);
             // The fixed heading and the reward text are both drawn only when the reward text is
             // not empty.
             if (!text.Equals(""))
             {
                 SceneRenderer.DrawString(fonts.File, scoreString, m_spr.Position + new Vector2(-50, -80), Color.Black);
                 SceneRenderer.DrawString(fonts.Clean, text, m_spr.Position + m_vTextOffset, Color.Black);
             }
        }

        /// <summary>
        /// Input waits until the buttons stop moving.
        /// </summary>
        public override void HandleInput(TimeTracker gameTime)
        {
            if (!m_ButtonManager.IsMoving())
            {
                m_ButtonManager.HandleInput(gameTime);
            }
        }

        /// <summary>
        /// A non-final level pops with GotAward and saves, and -1 pops with GotAward without
        /// saving. The last level or beyond pops with Exit, saves, and creates the final win
        /// screen. Other negative levels match no branch, so the press does nothing.
        /// </summary>
        public void Continue()
        {
            if (m_iCurLevel >= 0 && m_iCurLevel < PrototypeDefense.Game1.GetLevelsWon().Count() - 1)
            {
                PrototypeDefense.Game1.PopScreen("GotAward");
                PrototypeDefense.Game1.SaveGlobalOptions();
                
            }
            else if (m_iCurLevel == -1)
            {
                PrototypeDefense.Game1.PopScreen("GotAward");
            }
            else if (m_iCurLevel >= PrototypeDefense.Game1.GetLevelsWon().Count() - 1)
            {
                PrototypeDefense.Game1.PopScreen("Exit");
                PrototypeDefense.Game1.SaveGlobalOptions();
                new FinalWinScreen();
                
            }
        }

        /// <summary>
        /// Options are saved only for a level index of 0 or more.
        /// </summary>
        public void Exit()
        {
            if (m_iCurLevel >= 0)
            {
                PrototypeDefense.Game1.SaveGlobalOptions();
            }
            PrototypeDefense.Game1.PopScreen("Exit");
        }

        /// <summary>
        /// The asteroid score takes precedence over the jetpack score, and with neither above 0 the
        /// message names the won level. Difficulty 0 reads Easy, 2 reads Hard and anything else
        /// Normal. The instrument note stays empty for controller types other than the three
        /// listed.
        /// </summary>
        public void Brag()
        {
            String difStr = "Normal";
            if (PrototypeDefense.Game1.GetDifficulty() == 0)
            {
                difStr = "Easy";
            }
            else if (PrototypeDefense.Game1.GetDifficulty() == 2)
            {
                difStr = "Hard";
            }
            string instrumentText = "";
            if (ControlManager.ControllerType() == ControllerTypes.CONT_XBOX || ControlManager.ControllerType() == ControllerTypes.CONT_XBOXOMNI)
            {
                instrumentText = " I'm playing using a guitar!";
            }
            else if (ControlManager.ControllerType() == ControllerTypes.CONT_XBOXDRUM)
            {
                instrumentText = " I'm playing using my drum kit!";
            }
            if (m_iAsteroidScore > 0)
            {
                Game1.SendMessageToFriend("I just got a score of " + m_iAsteroidScore + " in the asteroid minigame on " + difStr + " mode in Battle Beat on XBox Live Indie Games!" + instrumentText);
            }
            else if (m_iJetPackScore > 0)
            {
                Game1.SendMessageToFriend("I just got a score of " + m_iJetPackScore + " in the jetpack minigame in Battle Beat on XBox Live Indie Games!" + instrumentText);
            }
            else
            {
                Game1.SendMessageToFriend("I just won level " + m_iCurLevel + " in Battle Beat on " + difStr + " mode on XBox Live Indie Games!" + instrumentText);
            }
        }

        public void Purchase()
        {
            Game1.ShowPurchaseScreen(ControlManager.ActiveMenuIndex);
        }

        /// <summary>
        /// Once the game leaves trial mode, the buttons are rebuilt without Purchase before they
        /// update.
        /// </summary>
        public override void Update(TimeTracker gameTime)
        {
            if (isInTrial && !Game1.IsTrial())
            {
                isInTrial = false;
                InitializeButtons();
            }
            m_ButtonManager.Update(gameTime);
        }
    }
}
