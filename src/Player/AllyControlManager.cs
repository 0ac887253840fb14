/*
 * Handles a player's four-button rhythm attack input. HandleInput reads which buttons are held and
 * which key was pressed, checks the press against the timing window of the attached RateManager,
 * and marks it there as a hit or a failure. Each timing cycle keeps at most one accepted press,
 * and the previous cycle's result is kept so callers can read it through the cycle properties.
 * Draw shows the rate manager, then each button sprite in its held or up frame, and
 * SpawnParticleHit bursts colored particles from a button. SetRateManager must be called before
 * Update, EscapeUpdate, Draw or HandleInput.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Renderer;
using Microsoft.Xna.Framework.Input;
using Rates;
using Weapons;
using PrototypeDefense;
using Screens;

namespace Player
{
    public class AllyControlManager
    {
        RateManager m_rateManager;
        /// <summary>
        /// Key index for the current cycle: -1 means none yet, 0 to 3 is an accepted button, and
        /// 999 marks a failed or extra press. Keys of 4 and up from GetControlKeyIndex are stored
        /// as they come.
        /// </summary>
        int m_iAttackIndex;
        /// <summary>
        /// Value of m_iAttackIndex carried over when the cycle rolled over.
        /// </summary>
        int m_iLastIndex;
        /// <summary>
        /// Indexed [button, frame]: frame 0 is drawn while the button is up and frame 1 while it is
        /// held.
        /// </summary>
        RenderSprite[,] m_ButtonSprites;
        bool[] m_bButtonsHeld;
        /// <summary>
        /// Absolute gap between TransitionTime and CurTimer at the last accepted press.
        /// </summary>
        float m_fLastDist;
        SpriteImage weaponCharged;
        /// <summary>
        /// Signed offsets of accepted presses, less ForgivenessTime; this class only ever adds to
        /// it.
        /// </summary>
        List<int> m_lDistList;

        public AllyControlManager()
        {
            m_lDistList = new List<int>(100);
            weaponCharged = SpriteManager.GetImage("images/controls/weaponCharge");
            m_fLastDist = 0.0f;
            m_bButtonsHeld = new bool[4];
            m_iAttackIndex = -1;
            m_iLastIndex = -1;
            m_ButtonSprites = new RenderSprite[4,2];
            // Each frame is a 256x128 cell of one sheet: column j picks up or held, and the row
            // picks the color. Button i sits at x = 150 + i * 100, y = 550, so button 2 is at x
            // 350.
            float xSeparation = 100;
            // CONT_XBOX and CONT_XBOXKEYBOARD take row i for button i; the keyboard variant only
            // swaps the sheet.
            if (ControlManager.ControllerType() == ControllerTypes.CONT_XBOX || ControlManager.ControllerType() == ControllerTypes.CONT_XBOXKEYBOARD)
            {
                string imgPath = "images/controls/colorButtons";
                if (ControlManager.ControllerType() == ControllerTypes.CONT_XBOXKEYBOARD)
                {
                    imgPath = "images/controls/colorButtonsKeyboard";
                }
                for (int i = 0; i < 4; i++)
                {
                    m_bButtonsHeld[i] = false;
                    for (int j = 0; j < 2; j++)
                    {
                        m_ButtonSprites[i, j] = SpriteManager.GetSprite(imgPath,
                        new Rectangle(j * 256, i * 128, 256, 128),
                        new Vector2(150 + (i * xSeparation), 550),
                        -750f / PrototypeDefense.Game1.DepthDivisor);
                        m_ButtonSprites[i, j].WidthScale = xSeparation;
                    }
                }
            }
            else if (ControlManager.ControllerType() == ControllerTypes.CONT_XBOXOMNI)
            {
                for (int i = 0; i < 4; i++)
                {
                    m_bButtonsHeld[i] = false;
                    for (int j = 0; j < 2; j++)
                    {
                        m_ButtonSprites[i, j] = SpriteManager.GetSprite("images/controls/colorButtons",
                        new Rectangle(j * 256, (3 - i) * 128, 256, 128),
                        new Vector2(150 + (i * xSeparation), 550),
                        -750f / PrototypeDefense.Game1.DepthDivisor);
                        m_ButtonSprites[i, j].WidthScale = xSeparation;
                    }
                }
            }
            else if (ControlManager.ControllerType() == ControllerTypes.CONT_XBOXDRUM)
            {
                m_bButtonsHeld[0] = false;
                m_bButtonsHeld[1] = false;
                m_bButtonsHeld[2] = false;
                m_bButtonsHeld[3] = false;
                for (int j = 0; j < 2; j++)
                {
                    m_ButtonSprites[0,j] = SpriteManager.GetSprite("images/controls/colorButtons",
                        new Rectangle(j * 256, 128, 256, 128),
                        new Vector2(150 + (0 * xSeparation), 550),
                        -750f / PrototypeDefense.Game1.DepthDivisor);
                    m_ButtonSprites[0, j].WidthScale = xSeparation;
                    m_ButtonSprites[1, j] = SpriteManager.GetSprite("images/controls/colorButtons",
                        new Rectangle(j * 256, 256, 256, 128),
                        new Vector2(150 + (1 * xSeparation), 550),
                        -750f / PrototypeDefense.Game1.DepthDivisor);
                    m_ButtonSprites[1, j].WidthScale = xSeparation;
                    m_ButtonSprites[2, j] = SpriteManager.GetSprite("images/controls/colorButtons",
                        new Rectangle(j * 256, 384, 256, 128),
                        new Vector2(150 + (2 * xSeparation), 550),
                        -750f / PrototypeDefense.Game1.DepthDivisor);
                    m_ButtonSprites[2, j].WidthScale = xSeparation;
                    m_ButtonSprites[3,j] = SpriteManager.GetSprite("images/controls/colorButtons",
                        new Rectangle(j * 256, 0, 256, 128),
                        new Vector2(150 + (3 * xSeparation), 550),
                        -750f / PrototypeDefense.Game1.DepthDivisor);
                    m_ButtonSprites[3,j].WidthScale = xSeparation;
                }
            }
            else if (ControlManager.ControllerType() == 2)
            {
                m_bButtonsHeld[0] = false;
                m_bButtonsHeld[1] = false;
                m_bButtonsHeld[2] = false;
                m_bButtonsHeld[3] = false;
                for (int j = 0; j < 2; j++)
                {
                    m_ButtonSprites[0, j] = SpriteManager.GetSprite("images/controls/colorButtons",
                        new Rectangle(j * 256, 384, 256, 128),
                        new Vector2(150 + (0 * xSeparation), 550),
                        -750f / PrototypeDefense.Game1.DepthDivisor);
                    m_ButtonSprites[0, j].WidthScale = xSeparation;
                    m_ButtonSprites[1, j] = SpriteManager.GetSprite("images/controls/colorButtons",
                        new Rectangle(j * 256, 256, 256, 128),
                        new Vector2(150 + (1 * xSeparation), 550),
                        -750f / PrototypeDefense.Game1.DepthDivisor);
                    m_ButtonSprites[1, j].WidthScale = xSeparation;
                    m_ButtonSprites[2, j] = SpriteManager.GetSprite("images/controls/colorButtons",
                        new Rectangle(j * 256, 0, 256, 128),
                        new Vector2(150 + (2 * xSeparation), 550),
                        -750f / PrototypeDefense.Game1.DepthDivisor);
                    m_ButtonSprites[2, j].WidthScale = xSeparation;
                    m_ButtonSprites[3, j] = SpriteManager.GetSprite("images/controls/colorButtons",
                        new Rectangle(j * 256, 128, 256, 128),
                        new Vector2(150 + (3 * xSeparation), 550),
                        -750f / PrototypeDefense.Game1.DepthDivisor);
                    m_ButtonSprites[3, j].WidthScale = xSeparation;
                }
            }
        }

        /// <summary>
        /// The manager should be initialized with the proper notes by the 
        /// script manager, and then just told what to do.
        /// </summary>
        /// <param name="manager"></param>
        public void SetRateManager(RateManager manager)
        {
            m_rateManager = manager;
        }

        /// <summary>
        /// index must be 0 to 3 because it indexes m_ButtonSprites. The color picked for each index
        /// matches the row its sprite uses: row 1 red, row 2 (250,250,50), row 3 (50,90,255), and
        /// row 0 keeps the lime default, as do all indices under other controller types.
        /// </summary>
        public void SpawnParticleHit(int index)
        {
            Color particleColor = Color.Lime;
            if (ControlManager.ControllerType() == ControllerTypes.CONT_XBOX || ControlManager.ControllerType() == ControllerTypes.CONT_XBOXKEYBOARD)
            {
                if (index == 1)
                {
                    particleColor = Color.Red;
                }
                else if (index == 2)
                {
                    particleColor = new Color(250,250,50);
                }
                else if (index == 3)
                {
                    particleColor = new Color(50,90,255);
                }
            }
            else if (ControlManager.ControllerType() == ControllerTypes.CONT_XBOXOMNI)
            {
                if (index == 2)
                {
                    particleColor = Color.Red;
                }
                else if (index == 1)
                {
                    particleColor = new Color(250, 250, 50);
                }
                else if (index == 0)
                {
                    particleColor = new Color(50, 90, 255);
                }
            }
            else if (ControlManager.ControllerType() == ControllerTypes.CONT_XBOXDRUM)
            {
                if (index == 0)
                {
                    particleColor = Color.Red;
                }
                else if (index == 1)
                {
                    particleColor = new Color(250, 250, 50);
                }
                else if (index == 2)
                {
                    particleColor = new Color(50, 90, 255);
                }
            }
            else if (ControlManager.ControllerType() == 2)
            {
                if (index == 0)
                {
                    particleColor = new Color(50, 90, 255);
                }
                else if (index == 1)
                {
                    particleColor = new Color(250, 250, 50);
                }
                else if (index == 3)
                {
                    particleColor = Color.Red;
                }
            }
            // Twenty particles leave the button's up-frame position. Each gets a direction between
            // pi/2 and 3pi/2, a speed of 200 to 400, a size of 30 to 70 and a lifetime of 500 to
            // 1000. Velocity is speed * (sin dir, cos dir); cos is never positive over that range,
            // so the y part is zero or negative, e.g. dir = pi gives (0, -speed).
            for (int i = 0; i < 20; ++i)
            {
                float dir = SceneRenderer.GetRand((float)(Math.PI) / 2, (float)(Math.PI) * 3/2);
                float size = SceneRenderer.GetRand(30,70);
                int ttl = (int)(SceneRenderer.GetRand(500, 1000));
                ParticleManager.GetParticle().Initialize(weaponCharged,
                    m_ButtonSprites[index,0].Position, -700 / PrototypeDefense.Game1.DepthDivisor, ttl, SceneRenderer.GetRand(200,400)*
                    new Vector2((float)Math.Sin(dir), (float)Math.Cos(dir)), true, particleColor, particleColor, size, size, true,
                    new Vector2(0,300));
            }
        }

        /// <summary>
        /// All timing state lives in the rate manager, so SetRateManager has to come first.
        /// </summary>
        public void Update(TimeTracker gameTime)
        {
            m_rateManager.Update(gameTime);
        }

        public void EscapeUpdate(TimeTracker gameTime)
        {
            m_rateManager.EscapeUpdate(gameTime);
        }

        /// <summary>
        /// The rate manager is drawn first, then each of the four buttons in the frame chosen by
        /// the held flags HandleInput last set.
        /// </summary>
        public void Draw(TimeTracker gameTime)
        {
            m_rateManager.Draw(gameTime);
            if (m_bButtonsHeld[0])
            {
                m_ButtonSprites[0,1].Draw(gameTime);
            }
            else
            {
                m_ButtonSprites[0,0].Draw(gameTime);
            }
            if (m_bButtonsHeld[1])
            {
                m_ButtonSprites[1, 1].Draw(gameTime);
            }
            else
            {
                m_ButtonSprites[1, 0].Draw(gameTime);
            }
            if (m_bButtonsHeld[2])
            {
                m_ButtonSprites[2, 1].Draw(gameTime);
            }
            else
            {
                m_ButtonSprites[2, 0].Draw(gameTime);
            }
            if (m_bButtonsHeld[3])
            {
                m_ButtonSprites[3, 1].Draw(gameTime);
            }
            else
            {
                m_ButtonSprites[3, 0].Draw(gameTime);
            }
        }

        /// <summary>
        /// Call once per frame. The held flags feed Draw, and weaps needs an entry for every key
        /// index below 4 that GetControlKeyIndex can return.
        /// </summary>
        public void HandleInput(TimeTracker gameTime, Weapon[] weaps)
        {
            // A button counts as held through its number key 1 to 4, or through the instrument
            // button of the same index on the active controller.
            if (ControlManager.KeyHeld(Keys.D1) || ControlManager.HoldingInstrumentButton(ControlManager.ActiveMenuIndex, 0))
            {
                m_bButtonsHeld[0] = true;
            }
            else
            {
                m_bButtonsHeld[0] = false;
            }
            if (ControlManager.KeyHeld(Keys.D2) || ControlManager.HoldingInstrumentButton(ControlManager.ActiveMenuIndex, 1))
            {
                m_bButtonsHeld[1] = true;
            }
            else
            {
                m_bButtonsHeld[1] = false;
            }
            if (ControlManager.KeyHeld(Keys.D3) || ControlManager.HoldingInstrumentButton(ControlManager.ActiveMenuIndex, 2))
            {
                m_bButtonsHeld[2] = true;
            }
            else
            {
                m_bButtonsHeld[2] = false;
            }
            if (ControlManager.KeyHeld(Keys.D4) || ControlManager.HoldingInstrumentButton(ControlManager.ActiveMenuIndex, 3))
            {
                m_bButtonsHeld[3] = true;
            }
            else
            {
                m_bButtonsHeld[3] = false;
            }
            // keyIndex is negative when no key was pressed this frame.
            int keyIndex = ControlManager.GetControlKeyIndex(ControlManager.ActiveMenuIndex);
            // The rollover happens before the press is judged, so a press on the first frame of a
            // cycle counts toward the new cycle.
            if (JustCycled)
            {
                m_iLastIndex = m_iAttackIndex;
                m_iAttackIndex = -1;
            }
            if (keyIndex >= 0)
            {
                // A second press in the same cycle fails it and sets 999, which keeps any further
                // presses failing until the next rollover.
                if (m_iAttackIndex >= 0)
                {
                    m_iAttackIndex = 999;
                    m_rateManager.MarkFail();
                }
                else if (m_rateManager.InRange())
                {
                    m_iAttackIndex = keyIndex;
                    // Keys 4 and up are stored but marked failed, and never count as input.
                    if (m_iAttackIndex < 4)
                    {
                        // A button whose weapon cannot fire turns the press into a failure.
                        if (weaps[m_iAttackIndex].CanFire)
                        {
                            // Example: TransitionTime 1000 and CurTimer 960 give a last distance
                            // of 40 and a stored offset of 40 - ForgivenessTime.
                            m_fLastDist = Math.Abs(m_rateManager.TransitionTime - m_rateManager.CurTimer);
                            m_lDistList.Add(m_rateManager.TransitionTime - m_rateManager.ForgivenessTime - m_rateManager.CurTimer);
                            if (m_lDistList.Count > 30)
                            {
                                float fTestDist = m_lDistList[0];
                            }
                            m_rateManager.Mark();
                        }
                        else
                        {
                            m_rateManager.MarkFail();
                            m_iAttackIndex = 999;
                        }
                    }
                    else
                    {
                        m_rateManager.MarkFail();
                    }
                }
                else if (m_iLastIndex >= 0 || m_rateManager.TimeIn > m_rateManager.ForgivenessTime)
                {
                    // The float casts keep the ratio from truncating. With TransitionTime -
                    // ZeroTime = 1000, TimeIn 400 gives 0.4 and fails, while TimeIn 250 gives 0.25
                    // and is ignored. A span below 600 fails outright.
                    if ((float)m_rateManager.TimeIn/(float)(m_rateManager.TransitionTime-m_rateManager.ZeroTime) > 0.3f
                        || m_rateManager.TransitionTime-m_rateManager.ZeroTime < 600)
                    {
                        m_iAttackIndex = 999;
                        m_rateManager.MarkFail();
                    }
                }
            }
        }

        /// <summary>
        /// HandleInput reads this to roll the current cycle's input into the last one.
        /// </summary>
        public bool JustCycled
        {
            get
            {
                return m_rateManager.JustPassed(0);
            }
        }

        /// <summary>
        /// Only indices 0 to 3 count, so -1 (no press), 999 (failed press) and keys of 4 and up do
        /// not.
        /// </summary>
        public bool GotInputLastCycle
        {
            get
            {
                return m_iLastIndex >= 0 && m_iLastIndex < 4;
            }
        }

        public bool GotInputThisCycle
        {
            get
            {
                return m_iAttackIndex >= 0 && m_iAttackIndex < 4;
            }
        }

        /// <summary>
        /// Raw value, including -1 and 999.
        /// </summary>
        public int InputLastCycle
        {
            get
            {
                return m_iLastIndex;
            }
        }

        public int InputThisCycle
        {
            get
            {
                return m_iAttackIndex;
            }
        }

        /// <summary>
        /// Set only by accepted presses, so it keeps its value through later cycles.
        /// </summary>
        public float LastDistToCenter
        {
            get
            {
                return m_fLastDist;
            }
        }

        public RateManager GetManager()
        {
            return m_rateManager;
        }
    }
}
