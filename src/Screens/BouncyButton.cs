/*
 * Menu button that slides onto and off the screen and pulses in size while drawing one or two
 * centred lines of text on its sprite. Enter and Exit set a delay taken from the caller's index,
 * and Update counts that delay down. Update then moves a scroll offset between an off-screen goal
 * and zero, and recomputes the sprite's scale and position every frame. Select and Deselect only
 * decide whether the selection state grows or shrinks, and Update turns that state into a blend
 * between a small and a large pulsing scale. Activate queues a sound and then runs the supplied
 * callback.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Renderer;

namespace Screens
{
    public class BouncyButton : Button
    {
        #region Fields

        private string m_text;
        private string m_text2;

        private RenderSprite m_spr;

        /// <summary>
        /// Sprite scale captured in Initialize; every scale computed later is a multiple of it, and
        /// Draw divides by it so the text scales with the sprite.
        /// </summary>
        private Vector2 m_vStartingScale;
        private Vector2 m_vTransitionSmallA;
        private Vector2 m_vTransitionSmallB;
        private Vector2 m_vTransitionLargeA;
        private Vector2 m_vTransitionLargeB;

        /// <summary>
        /// Added to GlobalPosition when placing the sprite; zero when the button rests in place and
        /// equal to m_vEscapeGoal when it is fully off screen.
        /// </summary>
        private Vector2 m_vScrollOffset;

        //The state is, at the moment, a value from 0 to 1
        private float m_fState;

        /// <summary>
        /// Set by Select and cleared by Deselect; Update moves m_fState toward 1 while true and
        /// toward 0 while false.
        /// </summary>
        private bool m_bGrowing;

        /// <summary>
        /// Accumulates twice the elapsed seconds and drives the sine pulse, so one full pulse takes
        /// π seconds, about 3.1.
        /// </summary>
        private float m_fTimer;

        private bool m_bIsEntering;
        private bool m_bIsExiting;

        /// <summary>
        /// Delay in milliseconds before a slide starts, counted down in Update.
        /// </summary>
        private int m_iWaitTime;

        public delegate void SelectFunc();
        private SelectFunc m_activation;

        /// <summary>
        /// Measured once in Initialize; Draw uses half of each width to centre its line.
        /// </summary>
        private float m_fTextWidth;
        private float m_fTextWidth2;

        /// <summary>
        /// Only the signs of the slide direction choose a screen edge, but its length also
        /// multiplies the slide speed in Update.
        /// </summary>
        private Vector2 m_vEscape;
        private Vector2 m_vEscapeGoal;

        #endregion

        #region Constructors

        public BouncyButton(Vector2 pos, RenderSprite spr, string s, string s2, SelectFunc f, Vector2 escapeDirection = default) : base(pos)
        {
            Initialize(pos, spr, s, s2, f, escapeDirection);
        }

        public BouncyButton(Vector2 pos, RenderSprite spr, string s, SelectFunc f, Vector2 escapeDirection = default) : base(pos)
        {
            // Passes an empty second string, which Draw treats as a button with a single line.
            Initialize(pos, spr, s, "", f, escapeDirection);
        }

        #endregion

        #region Public Methods

        public void Initialize(Vector2 pos, RenderSprite spr, string s, string s2, SelectFunc f, Vector2 escapeDir)
        {
            m_text2 = s2;
            m_activation = f;
            m_iWaitTime = 0;
            m_bIsExiting = false;
            m_bIsEntering = false;
            m_fState = 0;
            m_bGrowing = false;
            Position = pos;
            m_spr = spr;
            m_vStartingScale = m_spr.SurfaceScale;
            m_spr.SurfaceScale = m_vTransitionSmallA * m_vStartingScale;
            base.m_fHeight = m_spr.SurfaceScale.Y;

            m_text = s;
            m_fTextWidth = SceneRenderer.GetStringWidth(fonts.Menu, m_text);
            m_fTextWidth2 = SceneRenderer.GetStringWidth(fonts.Menu, m_text2);
            m_vTransitionSmallA = new Vector2(0.45f, 0.45f);
            m_vTransitionSmallB = new Vector2(0.5f, 0.5f);
            m_vTransitionLargeA = new Vector2(1, 0.9f);
            m_vTransitionLargeB = new Vector2(0.9f, 1);

            m_vEscape = escapeDir;
            SetEscape();

            Deselect();
        }


        /// <summary>
        /// The goal is an offset from GlobalPosition. Positive X puts the button 200 units past the
        /// left edge, negative X 200 past the right edge, positive Y 150 above the top and negative
        /// Y 150 below the bottom. For example, with GlobalPosition.X at 300 and positive X, the
        /// goal is -500 and the sprite lands at x = -200. X is tested first, so a diagonal uses
        /// only X, and a zero direction leaves the goal unchanged.
        /// </summary>
        public void SetEscape()
        {
            if (m_vEscape.X > 0)
            {
                m_vEscapeGoal = new Vector2(-(GlobalPosition.X + 200), 0);
            }
            else if (m_vEscape.X < 0)
            {
                m_vEscapeGoal = new Vector2(SceneRenderer.GetScreenDim().X + 200 - GlobalPosition.X, 0);
            }
            else if (m_vEscape.Y > 0)
            {
                m_vEscapeGoal = new Vector2(0, -(GlobalPosition.Y + 150));
            }
            else if (m_vEscape.Y < 0)
            {
                m_vEscapeGoal = new Vector2(0, SceneRenderer.GetScreenDim().Y + 150 - GlobalPosition.Y);
            }
        }

        public override void  Enter(int index)
        {
            SetEscape();

            // A zero escape direction never starts the entry slide.
            m_bIsEntering = m_vEscape != Vector2.Zero;
            // Vertical slides are staggered four times longer: index 2 waits 800 ms vertically but
            // 200 ms horizontally.
            if (m_vEscapeGoal.Y != 0)
                m_iWaitTime = index * 400;
            else
                m_iWaitTime = index * 100;
            // Starts the button fully off screen; Update then moves the offset back to zero.
            m_vScrollOffset = m_vEscapeGoal;
        }

        public override void  Exit(int index)
        {
            // Exit reuses the goal from the last SetEscape call and waits index*100 ms whatever
            // the direction.
            m_bIsExiting = true;
            m_iWaitTime = index * 100;
        }

        public override bool IsMoving()
        {
            return m_bIsEntering || m_bIsExiting;
        }

        public override void Activate()
        {
            SoundEffect snd = SoundManager.GetSoundEffect("sounds/menus/select");
            SoundManager.AddSoundToPlay(snd, 0.5f, 0, 0);
            m_activation();
        }


        public override void Draw(TimeTracker gameTime)
        {
            m_spr.Draw(gameTime);
            // Text scale is the sprite's current scale relative to its starting scale, so the
            // label pulses with the button.
            if (m_text2.Equals(""))
            {
                SceneRenderer.DrawString(fonts.Menu, m_text, m_spr.Position - (m_spr.SurfaceScale / m_vStartingScale * new Vector2(m_fTextWidth / 2, 25)), Color.Black, m_spr.SurfaceScale / m_vStartingScale);
            }
            else
            {
                // The second string is offset by 45 against 10 for the first, which places it 35
                // scaled units above the first line.
                SceneRenderer.DrawString(fonts.Menu, m_text, m_spr.Position - (m_spr.SurfaceScale / m_vStartingScale * new Vector2(m_fTextWidth / 2, 10)), Color.Black, m_spr.SurfaceScale / m_vStartingScale);
                SceneRenderer.DrawString(fonts.Menu, m_text2, m_spr.Position - (m_spr.SurfaceScale / m_vStartingScale * new Vector2(m_fTextWidth2 / 2, 45)), Color.Black, m_spr.SurfaceScale / m_vStartingScale);
            }
        }

        public override void Update(TimeTracker gameTime)
        {
            //Precursor hack
            if (m_vEscapeGoal.Length() == 0 && Parent != null)
            {
                // While the goal is still zero and a Parent is set, every update recomputes it
                // from the current GlobalPosition.
                SetEscape();
            }

            if (m_bIsEntering || m_bIsExiting)
            {
                // The wait may go well below zero; the slide runs on every frame once it has.
                m_iWaitTime -= gameTime.ElapsedMilli;
                if (m_iWaitTime < 0)
                {
                    if (m_bIsEntering)
                    {
                        // Moves 1400 units per second times the escape vector. When the offset
                        // crosses zero on the driving axis, it snaps to zero so any overshoot
                        // never shows. For example, a goal of -500 at 60 fps moves about 23.3 per
                        // frame and arrives in about 0.36 s.
                        m_vScrollOffset += 1400 * gameTime.FractionOfSecond * m_vEscape;
                        if ((m_vEscape.X > 0 && m_vScrollOffset.X >= 0) ||
                            (m_vEscape.X < 0 && m_vScrollOffset.X <= 0) ||
                            (m_vEscape.Y > 0 && m_vScrollOffset.Y >= 0) ||
                            (m_vEscape.Y < 0 && m_vScrollOffset.Y <= 0))
                        {
                            m_vScrollOffset = new Vector2();
                            m_bIsEntering = false;
                        }
                    }
                    else if (m_bIsExiting)
                    {
                        // Moves in reverse toward the goal; unlike entry, the offset is not
                        // clamped, so it can stop slightly past the goal.
                        m_vScrollOffset -= 1400 * gameTime.FractionOfSecond * m_vEscape;
                        if ((m_vEscape.X > 0 && m_vScrollOffset.X <= m_vEscapeGoal.X) ||
                            (m_vEscape.X < 0 && m_vScrollOffset.X >= m_vEscapeGoal.X) ||
                            (m_vEscape.Y > 0 && m_vScrollOffset.Y <= m_vEscapeGoal.Y) ||
                            (m_vEscape.Y < 0 && m_vScrollOffset.Y >= m_vEscapeGoal.Y))
                        {
                            m_bIsExiting = false;
                        }
                    }
                }
            }
            m_fTimer += gameTime.FractionOfSecond * 2;
            // val swings between 0 and 1 with the sine.
            float val = (1 + (float)Math.Sin(m_fTimer)) / 2;

            if (m_bGrowing)
            {
                // State changes by 3 per second, so a full grow or shrink takes a third of a
                // second.
                m_fState += gameTime.FractionOfSecond * 3;
                if (m_fState > 1)
                {
                    m_fState = 1;
                }
            }
            else
            {
                m_fState -= gameTime.FractionOfSecond * 3;
                if (m_fState < 0)
                {
                    m_fState = 0;
                }
            }
            // Unselected, the factor pulses evenly between 0.45 and 0.5. Selected, it alternates
            // between (1,0.9) and (0.9,1), stretching one axis while squashing the other. State 1
            // with val 0.5 gives (0.95,0.95), and state 0 with val 0 gives 0.45.
            Vector2 scale = (1 - m_fState) * ((1 - val) * m_vTransitionSmallA + val * m_vTransitionSmallB);
            scale += m_fState * ((1 - val) * m_vTransitionLargeA + val * m_vTransitionLargeB);
            m_spr.SurfaceScale = scale * m_vStartingScale;
            // Height runs linearly from half the starting Y scale at state 0 to the full value at
            // state 1; state 0.5 gives 0.75 of it.
            m_fHeight = m_vStartingScale.Y * (0.5f * (1 - m_fState) + 1 * m_fState);

            // The sprite sits half the current height below GlobalPosition plus the scroll offset.
            m_spr.Position = GlobalPosition + m_vScrollOffset + new Vector2(0, m_fHeight/2);
        }

        public override void Deselect()
        {
            m_bGrowing = false;
        }

        public override void Select(bool firstSelect)
        {
            m_bGrowing = true;
            if (firstSelect)
            {
                // A first selection jumps straight to full size instead of growing.
                m_fState = 1;
            }
        }
        #endregion
    }
}
