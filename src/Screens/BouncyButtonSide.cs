/*
 * A menu button that scrolls in from past the bottom of the screen, pulses all the time and grows
 * while selected, with one or two lines of text scaled to match its sprite. Enter and Exit set a
 * staggered delay. Update then moves the scroll offset and eases between small and large scale
 * pairs, writing the sprite scale and position that Draw reads. Select and Deselect only set the
 * growth direction, so the visible change happens over later Update calls.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Renderer;

namespace Screens
{
    public class BouncyButtonSide : Button
    {
        public delegate void SelectFunc();

        private string m_text;
        private string m_text2;
        private RenderSprite m_spr;
        /// <summary>
        /// The scale the sprite had when passed in; every later scale is a multiple of it, and Draw
        /// divides by it to size the text.
        /// </summary>
        private Vector2 m_vStartingScale;
        private Vector2 m_vTransitionSmallA, m_vTransitionSmallB;
        private Vector2 m_vTransitionLargeA, m_vTransitionLargeB;
        private Vector2 m_vScrollOffset;
        private float m_fState;
        private bool m_bGrowing;
        private float m_fTimer;

        private bool m_bIsEntering;
        private bool m_bIsExiting;
        private int m_iWaitTime;

        private SelectFunc m_activation;

        private float m_fTextWidth;
        private float m_fTextWidth2;

        public BouncyButtonSide(Vector2 pos, RenderSprite spr, string s, string s2, SelectFunc f)
            : base(pos)
        {
            Initialize(pos, spr, s, s2, f);
        }
        public BouncyButtonSide(Vector2 pos, RenderSprite spr, string s, SelectFunc f)
            : base(pos)
        {
            Initialize(pos, spr, s, "",f);
        }

        public void Initialize(Vector2 pos, RenderSprite spr, string s, string s2, SelectFunc f)
        {
            m_bIsHorizontal = true;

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
            m_fHeight = m_spr.SurfaceScale.X;

            m_text = s;

            // Widths are measured once so Draw can centre each line without measuring it again.
            m_fTextWidth = SceneRenderer.GetStringWidth(fonts.menu, m_text);
            m_fTextWidth2 = SceneRenderer.GetStringWidth(fonts.menu, m_text2);

            m_vTransitionSmallA = new Vector2(.25f, .25f);
            m_vTransitionSmallB = new Vector2(.35f, .35f);

            m_vTransitionLargeA = new Vector2(1, .9f);
            m_vTransitionLargeB = new Vector2(.9f, 1);

            Deselect();
        }

        public override void Enter(int index)
        {
            m_bIsEntering = true;
            // Buttons are staggered by index: index 3 waits 300 ms.
            m_iWaitTime = index * 100;
            // Places the sprite at Y = screen height + 150; Update scrolls the offset back to
            // zero.
            m_vScrollOffset = new Vector2(0, SceneRenderer.GetScreenDim().Y + 150 - GlobalPosition.Y);
        }

        public override void Exit(int index)
        {
            m_bIsExiting = true;
            m_iWaitTime = index * 100;
        }

        public override bool IsMoving()
        {
            return m_bIsEntering || m_bIsExiting;
        }

        public override void Activate()
        {
            SoundEffect sndSelect = SoundManager.GetSoundEffect("sounds/menus/select");
            SoundManager.AddSoundToPlay(sndSelect, .5f, 0, 0);
            m_activation();
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_spr.Draw(gameTime);

            // A single line is offset 25 in Y from the sprite position; with two lines m_text uses
            // 10 and m_text2 uses 45. Offsets and half-widths are multiplied by the ratio of
            // current to starting scale, so the text follows the pulse.
            if (m_text2.Equals(""))
            {
                SceneRenderer.DrawString(fonts.menu,
                                        m_text,
                                        m_spr.Position - m_spr.SurfaceScale / m_vStartingScale * new Vector2(m_fTextWidth / 2, 25),
                                        Color.Black, m_spr.SurfaceScale / m_vStartingScale);
                return;
            }
            SceneRenderer.DrawString(fonts.menu,
                                        m_text,
                                        m_spr.Position - m_spr.SurfaceScale / m_vStartingScale * new Vector2(m_fTextWidth / 2, 10),
                                        Color.Black, m_spr.SurfaceScale / m_vStartingScale);
            SceneRenderer.DrawString(fonts.menu,
                                        m_text2,
                                        m_spr.Position - m_spr.SurfaceScale / m_vStartingScale * new Vector2(m_fTextWidth2 / 2, 45),
                                        Color.Black, m_spr.SurfaceScale / m_vStartingScale);
        }

        public override void Update(TimeTracker gameTime)
        {
            if (m_bIsEntering || m_bIsExiting)
            {
                m_iWaitTime -= gameTime.ElapsedMilli;

                if (m_iWaitTime < 0)
                {
                    if (m_bIsEntering)
                    {
                        // Moves at 1400 per second, and the offset is snapped to zero on arrival.
                        m_vScrollOffset -= new Vector2(0, 1400 * gameTime.FractionOfSecond);
                        if (m_vScrollOffset.Y <= 0)
                        {
                            m_vScrollOffset = Vector2.Zero;
                            m_bIsEntering = false;
                        }
                    }
                    else if (m_bIsExiting)
                    {
                        m_vScrollOffset += new Vector2(0, 1400 * gameTime.FractionOfSecond);
                        // Exiting stops once the offset passes the distance Enter starts from, and
                        // the offset is left there.
                        if (m_vScrollOffset.Y > (SceneRenderer.GetScreenDim().Y + 150 - GlobalPosition.Y))
                        {
                            m_bIsExiting = false;
                        }
                    }
                }

            }

            m_fTimer += gameTime.FractionOfSecond * 2;
            // timeScale swings between 0 and 1 with a period of pi seconds, because the timer
            // advances 2 per second.
            float timeScale = (1 + (float)Math.Sin(m_fTimer)) / 2;

            if (m_bGrowing)
            {
                // At 3 per second a full grow or shrink takes a third of a second.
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

            // The small pair (.25 to .35) is weighted by 1 - m_fState and the large pair ((1, .9)
            // to (.9, 1)) by m_fState. Example: state 0 with timeScale .5 gives .3 on both axes;
            // state 1 with timeScale 0 gives (1, .9).
            Vector2 scaleFactor = (1 - m_fState) * (((1 - timeScale) * m_vTransitionSmallA) + (timeScale * m_vTransitionSmallB) )+
                                        m_fState * (((1 - timeScale) * m_vTransitionLargeA) + (timeScale * m_vTransitionLargeB) );

            m_spr.SurfaceScale = scaleFactor * m_vStartingScale; 
            // m_fHeight ignores the pulse: it is .35 times the starting X scale at rest and the
            // full X scale when grown, and the sprite is shifted by half of it along X.
            m_fHeight = m_vStartingScale.X * ((.35f) * (1-m_fState) + 1 * m_fState);
            m_spr.Position = GlobalPosition + m_vScrollOffset + new Vector2(m_fHeight / 2, 0);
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
                // A first selection skips the grow animation and shows the button fully large at
                // once.
                m_fState = 1;
            }
        }
    }
}
