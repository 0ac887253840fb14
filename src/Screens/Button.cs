/*
 * Defines the abstract menu button. Subclasses supply update, drawing, selection, entering,
 * exiting and activation. The base keeps a parent link, a height and a disabled flag.
 * GlobalPosition turns a button's local Position into a screen position by walking up its parents,
 * adding each parent's offset and stepping past the parent's height. The step goes down, or
 * sideways when the child is marked horizontal.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Renderer;

namespace Screens
{
    public abstract class Button 
    {
        private Button m_parent;
        private Vector2 m_position;
        protected float m_fHeight;
        private Vector2 m_vPosition;
        private bool m_bDisabled;

        /// <summary>
        /// Set by subclasses. When true, this button is placed to the right of its parent, offset
        /// by the parent's Height, rather than below it.
        /// </summary>
        protected bool m_bIsHorizontal;

        public Button(Vector2 position)
        {
            m_bIsHorizontal = false;

            m_parent = null;
            m_position = position;
            m_bDisabled = false;
        }

        public abstract void Update(MathTools.TimeTracker gameTime);
        public abstract void Draw(MathTools.TimeTracker gameTime);

        public abstract void Select(bool firstSelect = false);
        public abstract void Deselect();

        public abstract void Enter(int index);
        public abstract void Exit(int index);

        public abstract bool IsMoving();

        public abstract void Activate();

        public float GetHeight()
        {
            return m_fHeight;
        }

        public Button Parent
        {
            get { return m_parent; }
            set { m_parent = value; }
        }

        public Vector2 Position
        {
            get { return m_vPosition; }
            set { m_vPosition = value; }
        }

        public Vector2 GlobalPosition
        {
            get
            {
                // Recurses up the Parent chain until it reaches a button with no parent. For
                // example, with a parent at global (100,50) of Height 40 and a child Position of
                // (0,10), the result is (100,100), or (140,60) if the child is horizontal.
                if (Parent != null)
                {
                    if (m_bIsHorizontal)
                    {
                        return m_vPosition + Parent.GlobalPosition + new Vector2(Parent.Height, 0);
                    }
                    return m_vPosition + Parent.GlobalPosition + new Vector2(0, Parent.Height);

                }
                return m_vPosition;
            }
        }

        public float Height
        {
            get { return m_fHeight; }
            set { m_fHeight = value; }
        }

        public void Disable()
        {
            // Only records the flag. Nothing here stops Update, Select or Activate from running on
            // a disabled button.
            m_bDisabled = true;
        }

        public void Enable()
        {
            m_bDisabled = false;
        }

        public bool Disabled
        {
            get { return m_bDisabled; }
        }
    }
}
