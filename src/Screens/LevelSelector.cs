/*
 * A level select screen that lays out level 0 (labelled TUTORIAL) through levelNum in columns of
 * nine, with one ButtonManager per column. Each button's colour comes from Game1.GetLevelsWon for
 * that level. HandleInput passes input to the active column, moves between columns with
 * wrap-around, cycles the difficulty and goes back to the menu. Draw shows a panel for the level
 * picked by GetIndex. Update scrolls falling blur streaks in four lanes, and StartRound launches
 * the chosen level.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PrototypeDefense;
using Renderer;
using Skeleton;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Screens
{
    public class LevelSelector : Screen
    {
        private int m_iLevelNum;
        /// <summary>
        /// One ButtonManager per column. Column c holds levels 9c to 9c+8.
        /// </summary>
        private List<ButtonManager> m_ButtonManager;
        private int m_iColumnIndex;
        private RenderSprite m_bg;
        /// <summary>
        /// Four lanes of 20 falling streak sprites, drawn behind the background image.
        /// </summary>
        private List<RenderSprite>[] m_lBlocks;

        private RenderSprite m_backButton;
        private string m_backButtonText;

        private RenderSprite m_DifficultyButton;
        private string m_DifficultyButtonText;
        /// <summary>
        /// Level titles looked up by level number. There are 30 entries (0 to 29), and Draw reads
        /// them with GetIndex, so levelNum can be at most 29.
        /// </summary>
        private List<String> m_levelNames;

        public LevelSelector(int levelNum, int selectedIndex)
            : base(false, false, false)
        {
            // A keyboard controller type gets the Esc and Enter key icons. Any other type gets the
            // gamepad B and X face button icons.
            if (ControlManager.ControllerType() != ControllerTypes.CONT_XBOXKEYBOARD)
            {
                m_backButton = SpriteManager.GetSprite("images/Buttons-Small/small_face_b", new Vector2(1000f, 620f), 1f);
            }
            else
            {
                m_backButton = SpriteManager.GetSprite("images/keyboardButtons/esc", new Vector2(1000f, 620f), 1f);
            }
            m_backButtonText = "Go Back";

            if (ControlManager.ControllerType() != ControllerTypes.CONT_XBOXKEYBOARD)
            {
                m_DifficultyButton = SpriteManager.GetSprite("images/Buttons-Small/small_face_X", new Vector2(870f, 450f), 1f);
            }
            else
            {
                m_DifficultyButton = SpriteManager.GetSprite("images/keyboardButtons/enter", new Vector2(870f, 450f), 1f);
            }
            m_DifficultyButtonText = "Change Difficulty";

            m_lBlocks = new List<RenderSprite>[4];
            for (int i = 0; i < 4; ++i)
            {
                m_lBlocks[i] = new List<RenderSprite>();

                for (int j = 0; j < 20; ++j)
                {
                    m_lBlocks[i].Add(SpriteManager.GetSprite("images/menus/particleblur", SceneRenderer.GetScreenDim() / 2f, -9f));
                    // Each streak is 10 wide with a random height of 150 to 300, a random start y
                    // of -150 to 870 (so some begin off screen) and a random alpha.
                    m_lBlocks[i].Last().SurfaceScale = new Vector2(10f, SceneRenderer.GetRand(150f, 300f));
                    m_lBlocks[i].Last().Position = new Vector2(GetXParticlePos(i), SceneRenderer.GetRand(-150f, 870f));
                    m_lBlocks[i].Last().Alpha = SceneRenderer.GetRand(.3f, .9f);
                }
            }
            m_bg = SpriteManager.GetSprite("images/menus/levelselectbg", SceneRenderer.GetScreenDim() / 2f, -10f);
            // selectedIndex splits into a column and a row: 20 gives column 2 and row 20 % 9 = 2.
            m_iColumnIndex = selectedIndex / 9;
            m_ButtonManager = new List<ButtonManager>();
            // Makes levelNum / 9 + 1 columns. levelNum 20 gives 3 columns, holding 0–8, 9–17 and
            // 18–20.
            for (int i = 0; i <= levelNum / 9; ++i)
            {
                m_ButtonManager.Add(new ButtonManager());
            }
            RenderSprite image = SpriteManager.GetSprite("images/menus/blankbutton", default(Vector2), 0.5f);
            // A won value of 0, 1 or 2 (Easy, Normal or Hard in Draw) picks dark goldenrod, grey
            // or gold. Any other value leaves the sprite's default colour, and Draw shows that as
            // not yet passed.
            if (Game1.GetLevelsWon()[0] == 0)
            {
                image.Color = Color.DarkGoldenrod;
            }
            else if (Game1.GetLevelsWon()[0] == 1)
            {
                image.Color = new Color(140, 140, 140);
            }
            else if (Game1.GetLevelsWon()[0] == 2)
            {
                image.Color = Color.Gold;
            }
            m_ButtonManager[0].AddButton(new BouncyButton(new Vector2(150, 150), image, "TUTORIAL", new BouncyButton.SelectFunc(StartRound), new Vector2(1f, 0f)));
            m_iLevelNum = levelNum;
            for (int i = 1; i <= m_iLevelNum; ++i)
            {
                image = SpriteManager.GetSprite("images/menus/blankbutton", default(Vector2), 0.5f);
                if (Game1.GetLevelsWon()[i] == 0)
                {
                    image.Color = Color.DarkGoldenrod;
                }
                else if (Game1.GetLevelsWon()[i] == 1)
                {
                    image.Color = new Color(140, 140, 140);
                }
                else if (Game1.GetLevelsWon()[i] == 2)
                {
                    image.Color = Color.Gold;
                }
                // Only the first button of each column, at level 9c, gets a set position: x = 150
                // + 200c, y = 150. The column is deselected after that first button is added.
                // Every other button is given (0, 0).
                if (i % 9 == 0)
                {
                    m_ButtonManager[i / 9].AddButton(new BouncyButton(new Vector2(150 + 200 * (i/9), 150), image, "LEVEL " + i, new BouncyButton.SelectFunc(StartRound), new Vector2(1f, 0f)));
                    m_ButtonManager[i / 9].Deselect();
                }
                else
                {
                    m_ButtonManager[i / 9].AddButton(new BouncyButton(new Vector2(0, 0), image, "LEVEL " + i, new BouncyButton.SelectFunc(StartRound), new Vector2(1f, 0f)));
                }
            }
            // Enter runs only after every column holds all its buttons.
            for (int i = 0; i < m_ButtonManager.Count; ++i)
            {
                m_ButtonManager[i].Enter();
            }

            // Column 0 holds the tutorial and is never deselected in the loop above, so it is
            // deselected here. Then only the starting column selects its row; if that is column 0,
            // this selects it again.
            m_ButtonManager[0].Deselect();
            m_ButtonManager[selectedIndex / 9].SelectIndex(selectedIndex % 9);

            //play the music
            MusicPlayer.Mp3MusicPlayer.Initialize("music/incompletech/Vibe Ace", true, false);

            m_levelNames = new List<string>();
            m_levelNames.Add("Basic Training");
            m_levelNames.Add("Invasion");
            m_levelNames.Add("Explosion Fellow");
            m_levelNames.Add("This is Bull");
            m_levelNames.Add("Questionably Exploding\nthe Herd for\nthe Insurance");
            m_levelNames.Add("Ignite this Municipality!");
            m_levelNames.Add("Swarms");
            m_levelNames.Add("Shower Time");
            m_levelNames.Add("Back to Business");
            m_levelNames.Add("Under the Radar");
            m_levelNames.Add("A long day");
            m_levelNames.Add("Sneak Attack");
            m_levelNames.Add("Even Footing");
            m_levelNames.Add("Jetpack Backup");
            m_levelNames.Add("Under Pressure");
            m_levelNames.Add("Heavy Hitters");
            m_levelNames.Add("Enemy Technology");
            m_levelNames.Add("Continual Pressure");
            m_levelNames.Add("Alternating Agony");
            m_levelNames.Add("Massive Assault");
            m_levelNames.Add("Asteroids");
            m_levelNames.Add("Laser Danger");
            m_levelNames.Add("Alternating Current");
            m_levelNames.Add("Doug the Digger");
            m_levelNames.Add("Mo Moles Mo Problems");
            m_levelNames.Add("The Issue of Contrast");
            m_levelNames.Add("Dinosaurs!");
            m_levelNames.Add("The trip home");
            m_levelNames.Add("Final");
            m_levelNames.Add("Epilogue");
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_backButton.Draw(gameTime);
            SceneRenderer.DrawString(fonts.Menu, m_backButtonText, m_backButton.Position + new Vector2(20, -15), Color.White);
            m_DifficultyButton.Draw(gameTime);
            SceneRenderer.DrawString(fonts.Menu, m_DifficultyButtonText, m_DifficultyButton.Position + new Vector2(20, -15), Color.Black);
            for (int i = 0; i < 4; ++i)
            {
                foreach (RenderSprite r in m_lBlocks[i])
                {
                    r.Draw(gameTime);
                }
            }
            m_bg.Draw(gameTime);
            for (int i = 0; i < m_ButtonManager.Count; ++i)
            {
                m_ButtonManager[i].Draw(gameTime);
            }
            String levelWon = "Not yet passed";
            // The won value and the title both come from GetIndex, the level under the cursor in
            // the active column.
            int wonDifficulty = Game1.GetLevelsWon()[GetIndex()];
            if (wonDifficulty == 0)
            {
                levelWon = "Won on Easy";
            }
            else if (wonDifficulty == 1)
            {
                levelWon = "Won on Normal";
            }
            else if (wonDifficulty == 2)
            {
                levelWon = "Won on Hard";
            }
            String difficulty = "Easy";
            // Difficulty 1 reads Normal and 2 reads Hard. 0, or any other value, is shown as Easy.
            if (Game1.GetDifficulty() == 1)
            {
                difficulty = "Normal";
            }
            else if (Game1.GetDifficulty() == 2)
            {
                difficulty = "Hard";
            }
            Renderer.SceneRenderer.DrawString(Renderer.fonts.Menu, "Level " + GetIndex() + "\n" + m_levelNames[GetIndex()] + "\n" + levelWon + "\n\nCurrent Set Difficulty:\n" + difficulty, new Vector2(880f, 150f), Color.Black);
        }
        public override void HandleInput(TimeTracker gameTime)
        {
            // X or Enter cycles the difficulty 0 → 1 → 2 → 0 and saves it straight away through
            // Game1.SetDifficulty.
            if (ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.X) || ControlManager.KeyPressed(Keys.Enter))
            {
                int dif = Game1.GetDifficulty();
                dif++;
                if (dif > 2)
                    dif = 0;
                Game1.SetDifficulty(dif);
            }
            m_ButtonManager[m_iColumnIndex].HandleInput(gameTime);
            // A flip up moves to the next column and wraps from the last to 0, selecting the top
            // button. A flip down moves to the previous column and wraps from 0 to the last,
            // selecting that column's MaxIndex. The old column is deselected first so that only
            // one column shows a selection.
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

            // Back or B goes back to the main menu by popping this screen and creating a
            // MenuScreen.
            if (ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex) || ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B))
            {
                Game1.PopScreen("");
                new MenuScreen();
            }
        }
        public override void Update(TimeTracker gameTime)
        {
            for (int i = 0; i < m_ButtonManager.Count; ++i)
            {
                m_ButtonManager[i].Update(gameTime);
            }
            for (int i = 0; i < 4; ++i)
            {
                for (int j = 0; j < m_lBlocks[i].Count(); ++j)
                {
                    RenderSprite r = m_lBlocks[i][j];
                    // Streaks fall 300 units per whole second: a FractionOfSecond of 0.5 moves
                    // them 150.
                    r.Position = r.Position + new Vector2(0, gameTime.FractionOfSecond * 300f);
                    // A streak that falls below y = 850 is recycled to y = -150, with a new random
                    // height, alpha and x in the same lane.
                    if (m_lBlocks[i][j].Position.Y > 850)
                    {
                        m_lBlocks[i][j].SurfaceScale = new Vector2(10f, SceneRenderer.GetRand(150f, 300f));
                        m_lBlocks[i][j].Position = new Vector2(GetXParticlePos(i), -150f);
                        m_lBlocks[i][j].Alpha = SceneRenderer.GetRand(.3f, .9f);
                    }
                }
            }
        }
        public int GetIndex()
        {
            // The column times 9 plus the selected row gives the level number, matching the
            // constructor layout: column 2, row 2 is level 20.
            return m_iColumnIndex * 9 + m_ButtonManager[m_iColumnIndex].SelectedIndex;
        }
        public float GetXParticlePos(int col)
        {
            // Lane col spans 75 + 200·col plus 0 to 50, and half the time it is pushed 100 further
            // right. Lane 1 gives 275–325 or 375–425.
            float ret = 75 + 200 * col + SceneRenderer.GetRand(0f, 50f);
            if (SceneRenderer.GetRand(0f, 1f) > .5f)
            {
                ret += 100;
            }
            return ret;
        }
        /// <summary>
        /// The index is read after PopScreen, from this object's own column state. The second
        /// argument is true only when the chosen level is the highest one listed, levelNum.
        /// </summary>
        public void StartRound()
        {
            Game1.PopScreen("");
            int index = GetIndex();
            new RoundManager(index, index == m_iLevelNum);
        }
    }
}
