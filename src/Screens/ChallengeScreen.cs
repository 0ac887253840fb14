/*
 * Builds and runs the challenge selection menu with five challenge buttons. A button is grey and
 * does nothing unless the first 100 entries of the won-levels list are all at least 1, and it
 * turns lime once that challenge is won. Buttons are grouped nine per ButtonManager column, and
 * GetIndex turns the current column and selected slot into the challenge index that Draw and
 * StartRound use. Four columns of falling translucent streaks move behind the background and
 * return to the top once they pass the bottom. Initialize runs again when the screen regains
 * focus, so colours and access are recomputed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Renderer;
using Console = System.Console;
using PrototypeDefense;
namespace Screens
{
    public class ChallengeScreen : Screen
    {
        /// <summary>
        /// Number of challenges after the first. It is set to 4 here to size the column list, then
        /// recomputed from iIndex before the remaining buttons are built.
        /// </summary>
        int m_iLevelNum;

        List<ButtonManager> m_ButtonManager;
        /// <summary>
        /// Which ButtonManager, a group of up to nine buttons, currently receives input.
        /// HandleInput wraps it at both ends, so it stays a valid index.
        /// </summary>
        int m_iColumnIndex;
        RenderSprite m_bg;

        /// <summary>
        /// Four columns of background streak sprites, twenty per column, drawn before m_bg.
        /// </summary>
        List<RenderSprite>[] m_lBlocks;

        /// <summary>
        /// For each challenge, how many leading entries of the won-levels list must be at least 1
        /// to unlock it. Initialize reads indices 0 to 4.
        /// </summary>
        List<int> m_challengeLevelUnlock;

        /// <summary>
        /// For each challenge index, whether its button was unlocked. Draw reads it through
        /// GetIndex.
        /// </summary>
        List<bool> m_accessibleLevels;

        RenderSprite m_backButton;
        string m_backButtonText;

        public ChallengeScreen() : base(false,false,false) {
            Initialize();
        }

        public void Initialize()
        {
            m_backButton = SpriteManager.GetSprite("images/Buttons-Small/small_face_b", new Vector2(1000, 620), 1);
            m_backButtonText = "Go Back";


            m_challengeLevelUnlock = new List<int>();
            m_lBlocks = new List<RenderSprite>[4];

            // The initially selected challenge. With 0, the first column and its first button
            // start selected.
            int iIndex = 0;
            m_iLevelNum = 4;
            for (int i = 0; i < 4; i++)
            {
                m_lBlocks[i] = new List<RenderSprite>();
                for (int j = 0; j < 20; j++)
                {
                    m_lBlocks[i].Add(SpriteManager.GetSprite("images/menus/particleblur", SceneRenderer.GetScreenDim() / 2, -9));

                    m_lBlocks[i].Last().SurfaceScale = new Vector2(10, SceneRenderer.GetRand(150, 300));
                    // Each streak gets a random height of 150 to 300, an X from GetXParticlePos
                    // for its column, and a Y spread over -150 to 870, so the streaks start
                    // already scattered down the screen.
                    m_lBlocks[i].Last().Position = new Vector2(GetXParticlePos(i), SceneRenderer.GetRand(-150, 870));

                    m_lBlocks[i].Last().Alpha = SceneRenderer.GetRand(.3f, .9f);
                }
            }

            m_bg = SpriteManager.GetSprite("images/menus/levelselectbg", SceneRenderer.GetScreenDim() / 2, -10);

            m_challengeLevelUnlock.Add(100);
            m_challengeLevelUnlock.Add(100);
            m_challengeLevelUnlock.Add(100);
            m_challengeLevelUnlock.Add(100);
            m_challengeLevelUnlock.Add(100);

            m_iColumnIndex = iIndex / 9;

            m_ButtonManager = new List<ButtonManager>();
            m_accessibleLevels = new List<bool>();
            // With m_iLevelNum at 4, 4 / 9 is 0, so this loop creates a single ButtonManager.
            for (int i = 0; i <= m_iLevelNum / 9; i++)
                m_ButtonManager.Add(new ButtonManager());

            BouncyButton.SelectFunc selectFuncTemp = StartRound;
            RenderSprite spriteToUse = SpriteManager.GetSprite("images/menus/blankbutton");
            // Any missing or unwon level among the first 100 greys the button and swaps its action
            // for the empty None, so selecting it does nothing.
            for (int i = 0; i < m_challengeLevelUnlock[0]; i++)
            {
                if (PrototypeDefense.Game1.GetLevelsWon().Count() <= i || (PrototypeDefense.Game1.GetLevelsWon()[i] < 1))
                {
                    spriteToUse.Color = Color.Gray;
                    selectFuncTemp = None;
                }
            }
            if (PrototypeDefense.Game1.GetChallengesWon()[0] && spriteToUse.Color != Color.Gray)
            {
                spriteToUse.Color = Color.Lime;
            }
            if (spriteToUse.Color == Color.Gray)
                m_accessibleLevels.Add(false);
            else
                m_accessibleLevels.Add(true);
            m_ButtonManager[0].AddButton(new BouncyButton(new Vector2(150, 150), spriteToUse, "CHALLENGE " + 1, selectFuncTemp));


            // Integer division makes this 0 / 9 * 9 + 4 = 4. The loop below therefore adds
            // challenges 2 to 5 (indices 1 to 4), which matches the five unlock entries and reads
            // GetChallengesWon up to index 4.
            m_iLevelNum = iIndex/ 9*9 + 4;
           
           
            for (int i = 1; i <= m_iLevelNum; i++)
            {
                selectFuncTemp = StartRound;

                spriteToUse = SpriteManager.GetSprite("images/menus/blankbutton");
                for (int j = 0; j < m_challengeLevelUnlock[i]; j++)
                {
                    if (PrototypeDefense.Game1.GetLevelsWon().Count() <= j || (PrototypeDefense.Game1.GetLevelsWon()[j] < 1))
                    {
                        spriteToUse.Color = Color.Gray;
                        selectFuncTemp = None;
                    }
                }
                if (PrototypeDefense.Game1.GetChallengesWon()[i] && spriteToUse.Color != Color.Gray)
                {
                    spriteToUse.Color = Color.Lime;
                }
                if (spriteToUse.Color == Color.Gray)
                    m_accessibleLevels.Add(false);
                else
                    m_accessibleLevels.Add(true);
                // Only the first button of each group of nine gets an explicit position, 260 units
                // further right per column. The others are given (0, 0).
                if (i % 9 == 0)
                {
                    m_ButtonManager[i / 9].AddButton(new BouncyButton(new Vector2(150 + 260 * (i / 9), 150), spriteToUse, "CHALLENGE " + (i+1), selectFuncTemp));
                    m_ButtonManager[i / 9].Deselect();
                }
                else
                {
                    m_ButtonManager[i / 9].AddButton(new BouncyButton(new Vector2(0, 0), spriteToUse, "CHALLENGE " + (i + 1), selectFuncTemp));
                }

            }

            for (int i = 0; i < m_ButtonManager.Count; i++)
            {
                m_ButtonManager[i].Enter();
            }
            // Selection is first cleared in the first column and then placed on iIndex, which here
            // is the first button.
            m_ButtonManager[0].Deselect();
            m_ButtonManager[iIndex / 9].SelectIndex(iIndex % 9);
        }
        public void None()
        {

        }

        public override void Draw(TimeTracker gameTime)
        {
            for (int i = 0; i < 4; i++)
            {
                foreach (var sprite in m_lBlocks[i])
                {
                    sprite.Draw(gameTime);
                }
            }
            m_bg.Draw(gameTime);


            m_backButton.Draw(gameTime);
            SceneRenderer.DrawString(fonts.georgia42, m_backButtonText, m_backButton.Position + new Vector2(20, -15), Color.White);
            {
                for (int i = 0; i < m_ButtonManager.Count; i++)
                {
                    m_ButtonManager[i].Draw(gameTime);
                }

                // When the challenge is inaccessible, the disabled message replaces "Completed".
                string sCompleted = "";
                if (PrototypeDefense.Game1.GetChallengesWon()[GetIndex()])
                {
                    sCompleted = "Completed";
                }
                if (!m_accessibleLevels[GetIndex()])
                {
                    sCompleted = "Challenge levels \ncurrently disabled\nfor this build...";
                }
                SceneRenderer.DrawString(fonts.georgia42, "Challenge " + (GetIndex() + 1) + "\n" + sCompleted, new Vector2(880, 150), Color.Black);
            }
        }

        public int GetIndex()
        {
            // Example: column 1 with slot 2 selected gives 1 * 9 + 2 = 11.
            return m_iColumnIndex * 9 + m_ButtonManager[m_iColumnIndex].SelectedIndex;
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            int index = m_ButtonManager[m_iColumnIndex].SelectedIndex;

            m_ButtonManager[m_iColumnIndex].HandleInput(gameTime);

            // Flipping past an end of a column moves to the next or previous ButtonManager,
            // wrapping around. Moving forward lands on the first button and moving back lands on
            // the last (MaxIndex). With a single column, the same manager is selected again.
            if (m_ButtonManager[m_iColumnIndex].JustFlippedUp())
            {
                m_ButtonManager[m_iColumnIndex].Deselect();

                m_iColumnIndex++;                

                if (m_iColumnIndex >= m_ButtonManager.Count())
                {
                    m_iColumnIndex = 0;
                }

                m_ButtonManager[m_iColumnIndex].SelectIndex(0);
            }
            else if (m_ButtonManager[m_iColumnIndex].JustFlippedDown())
            {
                m_ButtonManager[m_iColumnIndex].Deselect();

                m_iColumnIndex--;
                if (m_iColumnIndex < 0)
                {
                    m_iColumnIndex = m_ButtonManager.Count() - 1;
                }

                m_ButtonManager[m_iColumnIndex].SelectIndex(m_ButtonManager[m_iColumnIndex].MaxIndex);
            }

            // Back or B leaves the menu: this screen is popped first, and a MenuScreen is
            // constructed after that.
            if (ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex) || ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B))
            {
                PrototypeDefense.Game1.PopScreen("");
                new MenuScreen();
            }
        }

        public override void Update(TimeTracker gameTime)
        {
            for (int i = 0; i < m_ButtonManager.Count(); i++)
            {
                m_ButtonManager[i].Update(gameTime);
            }
            for (int j = 0; j < 4; j++) {
                for (int i = 0; i < m_lBlocks[j].Count(); i++)
                {
                    // Streaks fall by 300 times the frame's FractionOfSecond. Once one passes Y
                    // 850, it is reset to Y -150 with a new height, X and alpha.
                    m_lBlocks[j][i].Position += new Vector2(0, gameTime.FractionOfSecond * 300);
                    if (m_lBlocks[j][i].Position.Y > 850)
                    {
                        m_lBlocks[j][i].SurfaceScale = new Vector2(10, SceneRenderer.GetRand(150, 300));
                        m_lBlocks[j][i].Position = new Vector2(GetXParticlePos(j), -150);

                        m_lBlocks[j][i].Alpha = SceneRenderer.GetRand(.3f, .9f);
                    }
                }
            }
            
        }
        public void StartRound()
        {
            // Goes to game screen
            List<WeaponTypes> weaponTypes = new List<WeaponTypes>();
            weaponTypes.Add(WeaponTypes.WEAP_LASER);
            weaponTypes.Add(WeaponTypes.WEAP_LASER);
            weaponTypes.Add(WeaponTypes.WEAP_LASER);
            weaponTypes.Add(WeaponTypes.WEAP_LASER);

            // -100 is passed in place of a level number for challenges. FailScreen withholds its
            // Difficulty button for any level not above -100. The challenge index is computed the
            // same way as in GetIndex.
            new GlobalEditorScreen(-100 /* challenge */, (m_ButtonManager[m_iColumnIndex].SelectedIndex + m_iColumnIndex*9), weaponTypes, "cutscenes/blank", "EnemySpawners/Normal/enemies20", "music/incompletech/Rocket", "music/Rocket", 0, true, 0, -100, false);
        }

        public float GetXParticlePos(int col)
        {
            // X is 75 plus 200 per column plus 0 to 50, shifted a further 100 when the random roll
            // exceeds .5. For column 2 that gives 475 to 525 or 575 to 625.
            float fX = 75 + (200*col) + SceneRenderer.GetRand(0, 50);
            if (SceneRenderer.GetRand(0, 1) > .5f)
                fX += 100;
            return fX;
        }


        public override void OnRegainFocus(string applicatorInfo)
        {
            // Rebuilding everything refreshes the grey, lime and access state from the latest won
            // levels and challenges. It also re-randomises the streaks and resets selection to the
            // first button.
            Initialize();
        }
    }
}
