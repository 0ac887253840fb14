using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Renderer;
using Skeleton;

namespace Cutscene
{
    /// <summary>
    /// Plays a CutsceneData: its clock runs with game time, and each step starts when the clock
    /// reaches its Time. While a text box waits for its press the clock stops.
    /// </summary>
    public class Cutscene
    {
        private CutsceneData m_data;
        private List<RenderSprite> m_lPanels;
        private List<CharacterManager> m_lCharacters;
        private int m_iTime;
        private int m_iNextBox;
        private int m_iNextCharacter;
        private int m_iNextCamera;
        private int m_iBox;
        private bool m_bWaiting;
        private bool m_bPressed;

        /// <summary>
        /// Panels and characters are built here, so nothing is loaded once the cutscene plays.
        /// </summary>
        public Cutscene(CutsceneData data)
        {
            m_data = data;
            m_iBox = -1;
            m_lPanels = new List<RenderSprite>();
            foreach (CutsceneTextBox box in m_data.TextBoxes)
            {
                RenderSprite panel = SpriteManager.GetSprite(box.Panel, box.Position, 0.9f);
                if (box.Size != Vector2.Zero)
                {
                    panel.SurfaceScale = box.Size;
                }
                m_lPanels.Add(panel);
            }
            m_lCharacters = new List<CharacterManager>();
            foreach (CutsceneCharacter step in m_data.Characters)
            {
                CharacterManager character = new CharacterManager(step.Outfit);
                character.SetAnimation(step.Animation, 0);
                character.SetWorldScale(step.Scale);
                character.Mirror = step.Mirror;
                character.WorldPosition = step.Position;
                character.Depth = step.Depth;
                m_lCharacters.Add(character);
            }
        }

        /// <summary>
        /// A press seen by HandleInput releases the waiting box here, on the next Update, so the
        /// caller still sees IsWaitingInput for the rest of that frame's input and the press does
        /// not also count as a game action.
        /// </summary>
        public void Update(TimeTracker gameTime)
        {
            for (int i = 0; i < m_iNextCharacter; i++)
            {
                m_lCharacters[i].Update(gameTime);
            }
            if (m_bPressed)
            {
                m_bPressed = false;
                m_bWaiting = false;
                m_iBox = -1;
            }
            if (m_bWaiting)
            {
                return;
            }
            m_iTime += gameTime.ElapsedMilli;

            while (m_iNextBox < m_data.TextBoxes.Count && m_data.TextBoxes[m_iNextBox].Time <= m_iTime)
            {
                m_iBox = m_iNextBox;
                m_iNextBox++;
                if (m_data.TextBoxes[m_iBox].Waits())
                {
                    // The clock stops at the box's own time.
                    m_bWaiting = true;
                    m_iTime = m_data.TextBoxes[m_iBox].Time;
                    break;
                }
            }
            while (m_iNextCharacter < m_data.Characters.Count && m_data.Characters[m_iNextCharacter].Time <= m_iTime)
            {
                m_iNextCharacter++;
            }
            while (m_iNextCamera < m_data.CameraMoves.Count && m_data.CameraMoves[m_iNextCamera].Time <= m_iTime)
            {
                CutsceneCameraMove move = m_data.CameraMoves[m_iNextCamera];
                SceneRenderer.MoveCamera(move.Position, move.Duration, move.Zoom);
                m_iNextCamera++;
            }
        }

        public void Draw(TimeTracker gameTime)
        {
            for (int i = 0; i < m_iNextCharacter; i++)
            {
                m_lCharacters[i].DrawUpdater(gameTime);
                m_lCharacters[i].Draw(gameTime);
            }
            if (m_iBox >= 0)
            {
                CutsceneTextBox box = m_data.TextBoxes[m_iBox];
                RenderSprite panel = m_lPanels[m_iBox];
                panel.Draw(gameTime);
                SceneRenderer.DrawString(box.Font, box.Text, panel.Position - panel.SurfaceScale / 2 + new Vector2(40, 30), Color.Black);
            }
        }

        /// <summary>
        /// Only a box that was already waiting before this frame's input can be released by it.
        /// </summary>
        public void HandleInput(TimeTracker gameTime)
        {
            if (m_bWaiting && Pressed(m_data.TextBoxes[m_iBox]))
            {
                m_bPressed = true;
            }
        }

        private bool Pressed(CutsceneTextBox box)
        {
            int index = ControlManager.ActiveMenuIndex;
            foreach (Keys key in box.PressKeys)
            {
                if (ControlManager.KeyPressed(key))
                {
                    return true;
                }
            }
            foreach (Buttons button in box.PressButtons)
            {
                if (ControlManager.PressedButton(index, button))
                {
                    return true;
                }
            }
            if (box.PressColours.Contains(ControlManager.GetControlKeyIndex(index)))
            {
                return true;
            }
            return box.PressWhammy && ControlManager.WhammyHit(index);
        }

        /// <summary>True while a text box waits for its press; the cutscene's clock is stopped.</summary>
        public bool IsWaitingInput()
        {
            return m_bWaiting;
        }

        /// <summary>Ms of game time the cutscene has played, not counting time spent waiting.</summary>
        public int GetTime()
        {
            return m_iTime;
        }
    }
}
