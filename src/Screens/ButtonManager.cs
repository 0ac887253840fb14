/*
 * Keeps an ordered list of menu buttons with one selected index, and moves the selection with the
 * directional controls, skipping disabled buttons and wrapping at either end. Buttons are added in
 * order: the first one becomes selected and each later one takes the previously added button as
 * its Parent. HandleInput reads the controls once per call, resets and sets the flags that report
 * a wrap, and activates the selected button. Update and Draw pass through to every button.
 */
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;


using Renderer;
using PrototypeDefense;

namespace Screens
{
    class ButtonManager
    {
        private List<Button> m_buttons;
        private int m_iActiveSelection;

        /// <summary>
        /// Set by HandleInput only on the call where a move wraps around, and cleared at the start
        /// of every call.
        /// </summary>
        bool m_bJustFlippedUp;
        bool m_bJustFlippedDown;

        public ButtonManager()
        {
            m_buttons = new List<Button>();

            m_bJustFlippedUp = false;
            m_bJustFlippedDown = false;
        }

        public void Enter()
        {
            for (int i = 0; i < m_buttons.Count; i++)
            {
                m_buttons[i].Enter(i);
            }

        }
        public void Exit()
        {
            for (int i = 0; i < m_buttons.Count; i++)
            {
                m_buttons[i].Exit(i);
            }
        }

        /// <summary>
        /// The selected index starts at 0, which is why only the first button added is selected
        /// here.
        /// </summary>
        public void AddButton(Button b)
        {
            if (m_buttons.Count > 0)
            {
                b.Parent = m_buttons.Last();
            }
            else
            {
                b.Select(true);
            }
            m_buttons.Add(b);
        }
        public void DisableButton(int index)
        {
            m_buttons[index].Disable();
            // Disabling the selected button moves the selection to the next enabled button, if
            // there is one.
            if (index == m_iActiveSelection)
            {
                MoveNext();
            }
        }
        public void EnableButton(int index)
        {
            m_buttons[index].Enable();
            
        }
        public int SelectedIndex
        {
            get
            {
                return m_iActiveSelection;
            }
        }
        public int MaxIndex
        {
            get
            {
                // Returns -1 while the list is empty.
                return m_buttons.Count() - 1;
            }
        }

        public void Draw(TimeTracker gameTime)
        {
            foreach (Button b in m_buttons)
            {
                b.Draw(gameTime);
            }
        }

        public bool IsMoving()
        {
            foreach (Button b in m_buttons)
            {
                if (b.IsMoving())
                {
                    return true;
                }
            }
            return false;
        }

        public void Update(TimeTracker gameTime)
        {
            foreach (Button b in m_buttons)
            {
                b.Update(gameTime);
            }
        }

        public void HandleInput(TimeTracker gameTime)
        {
            m_bJustFlippedUp = false;
            m_bJustFlippedDown = false;
            if (ControlManager.ActiveMenuIndex >= 0)
            {
            // Down and Right both move forward; landing on index 0 means the selection wrapped
            // from the end.
            if (ControlManager.PressedDown(ControlManager.ActiveMenuIndex) ||
                ControlManager.PressedRight(ControlManager.ActiveMenuIndex))
            {
                MoveNext();
                if (m_iActiveSelection == 0)
                {
                    m_bJustFlippedUp = true;
                }

                SoundEffect menuClick = SoundManager.GetSoundEffect("sounds/menus/click2");
                SoundManager.AddSoundToPlay(menuClick, 0.5f, 0, 0);
            }

            if (ControlManager.PressedUp(ControlManager.ActiveMenuIndex) ||
                ControlManager.PressedLeft(ControlManager.ActiveMenuIndex))
            {
                MovePrev();
                // Up and Left both move back; landing on the last index means the selection
                // wrapped from the start.
                if (m_iActiveSelection == MaxIndex)
                {
                    m_bJustFlippedDown = true;
                }

                SoundEffect menuClick = SoundManager.GetSoundEffect("sounds/menus/click3");
                SoundManager.AddSoundToPlay(menuClick, 0.5f, 0, 0);

            }

            if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex))
            {
                m_buttons[m_iActiveSelection].Activate();
            }
            }
            else if (ControlManager.DetectInput() >= 0)
            {
                m_buttons[m_iActiveSelection].Activate();
            }
        }

        public bool JustFlippedUp()
        {
            return m_bJustFlippedUp;
        }
        public bool JustFlippedDown()
        {
            return m_bJustFlippedDown;
        }

        private void MoveNext()
        {

            int start = m_iActiveSelection;

            // If every button is disabled, the loop stops when it comes back to the start.
            do
            {
                m_iActiveSelection++;
                if (m_iActiveSelection >= m_buttons.Count())
                {
                    m_iActiveSelection = 0;
                }
            } while (m_buttons[m_iActiveSelection].Disabled && m_iActiveSelection != start);


            // Select and Deselect run only when the selection actually changed. For example, with
            // a single enabled button the loop returns to start and nothing is toggled.
            if (start != m_iActiveSelection)
            {
                m_buttons[start].Deselect();
                m_buttons[m_iActiveSelection].Select();
            }

        }
        private void MovePrev()
        {
            int start = m_iActiveSelection;

            do
            {
                m_iActiveSelection--;
                if (m_iActiveSelection < 0)
                {
                    m_iActiveSelection = m_buttons.Count() - 1;
                }
            } while (m_buttons[m_iActiveSelection].Disabled && m_iActiveSelection != start);

            if (start != m_iActiveSelection)
            {
                m_buttons[start].Deselect();
                m_buttons[m_iActiveSelection].Select();
            }

        }

        public void Deselect()
        {
            SelectIndex(-1);
        }

        /// <summary>
        /// An index of -1, as Deselect passes, clears the selection without selecting any button;
        /// any other index must lie within the list.
        /// </summary>
        public void SelectIndex(int i)
        {

            if (m_iActiveSelection >= 0)
            {
                m_buttons[m_iActiveSelection].Deselect();
            }
            m_iActiveSelection = i;
            if (m_iActiveSelection >= 0)
            {
                m_buttons[m_iActiveSelection].Select();
            }
        }


    }
}
