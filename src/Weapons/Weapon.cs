/*
 * Holds the shared firing cycle for all weapons. Fire records the shot, starts a 300 ms firing
 * animation, resets the recharge timer and then runs the subclass's FireAction. Update counts down
 * both timers in milliseconds, raises a one-shot RevertAnim signal when the animation time runs
 * out, and resizes a charge bar, red while charging and lime when ready. After that it always
 * calls UpdateWeapon, so a subclass's projectiles keep moving even while the weapon is disabled.
 * Draw renders the bar, then the subclass's WeaponDraw.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MathTools;
using Renderer;
using Enemies;
using Player;

namespace Weapons
{
    public abstract class Weapon
    {
        protected int m_iRechargeTime;
        int m_iRechargeTimer;

        protected EnemyManager m_enemyManager;

        RenderSprite m_timeIndicator;
        float m_fStartXPos;

        AllyUnit m_lastFirer;
        protected int m_iFireAnimTimer;
        bool m_bRevertAnim;

        bool m_bDisabled;

        public Weapon(EnemyManager eManager, int rechargeTime, int index)
        {
            m_bRevertAnim = false;
            m_enemyManager = eManager;
            m_iRechargeTime = rechargeTime;
            // Starts fully uncharged, so a new weapon cannot fire until its whole recharge time
            // has passed.
            m_iRechargeTimer = m_iRechargeTime;
            // Each weapon slot's bar is placed 100 to the right of the previous one, starting at
            // 150.
            m_fStartXPos = 150 + index * 100;
            m_timeIndicator = SpriteManager.GetSprite("images/controls/charger", new Vector2(m_fStartXPos, 510), 0.1f);
            m_timeIndicator.BlendAdditive = true;
        }

        public void SetEnemyManager(EnemyManager eManager)
        {
            m_enemyManager = eManager;
        }

        public abstract void FireAction(AllyUnit firer, Vector2 startLoc, float groundHeight, int verticalIndex, float pitchMod, float scoreMod);

        public void Fire(AllyUnit firer, Vector2 startLoc, float groundHeight, int verticalIndex, float pitchMod, float scoreMod)
        {
            m_lastFirer = firer;
            m_iFireAnimTimer = 300;
            // Firing always restarts the full recharge, even if the timer had already gone below
            // zero.
            m_iRechargeTimer = m_iRechargeTime;
            FireAction(firer, startLoc, groundHeight, verticalIndex, pitchMod, scoreMod);
        }

        public bool CanFire
        {
            // Requires both a finished recharge and an enabled weapon, so the zero timer that
            // Disable sets does not allow firing.
            get { return (m_iRechargeTimer <= 0 && !m_bDisabled); }
        }

        public bool RevertAnim()
        {
            // Reading the signal clears it, so each finished firing animation is reported once.
            bool value = m_bRevertAnim;
            m_bRevertAnim = false;
            return value;
        }

        public void Disable()
        {
            m_bDisabled = true;
            m_timeIndicator.Color = Color.Gray;
            // The bar is drawn full and grey while disabled, and Update no longer changes it.
            m_iRechargeTimer = 0;
            m_timeIndicator.GetSpriteImage().Width = 70;
            m_timeIndicator.SurfaceScale = new Vector2(m_timeIndicator.GetSpriteImage().Width, 21);
            m_timeIndicator.Position = new Vector2(m_timeIndicator.SurfaceScale.X / 70 * 35 + m_fStartXPos - 35, m_timeIndicator.Position.Y);
        }


        public void Update(TimeTracker gameTime)
        {
            // While disabled, the timers and the bar are frozen. UpdateWeapon below still runs.
            if (!m_bDisabled)
            {
                if (m_iFireAnimTimer > 0)
                {
                    m_iFireAnimTimer -= gameTime.ElapsedMilli;
                    if (m_iFireAnimTimer <= 0)
                    {
                        m_bRevertAnim = true;
                    }
                }
                if (m_iRechargeTimer > 0)
                {
                    // The timer can go below zero on the last step. The bar fraction then goes
                    // over 1, and Math.Min keeps it at 70.
                    m_iRechargeTimer -= gameTime.ElapsedMilli;
                }
                int width = 70;
                // The width is the charged fraction of 70. For example, with a recharge time of
                // 1200 and 300 left, the width is 70 × 900/1200 = 52.5.
                m_timeIndicator.GetSpriteImage().Width = Math.Min(width, width * ((float)(m_iRechargeTime - m_iRechargeTimer) / m_iRechargeTime));
                m_timeIndicator.SurfaceScale = new Vector2(m_timeIndicator.GetSpriteImage().Width, 21);
                // This works out to x = start − 35 + width/2, since width/2 is integer 35. A full
                // bar of 70 sits at the start X and an empty one at start − 35.
                m_timeIndicator.Position = new Vector2(m_timeIndicator.SurfaceScale.X / width * (width / 2) + m_fStartXPos - width / 2, m_timeIndicator.Position.Y);

                if (m_iRechargeTimer <= 0)
                {
                    m_timeIndicator.Color = Color.Lime;
                }
                else
                {
                    m_timeIndicator.Color = Color.Red;
                }
            }

            UpdateWeapon(gameTime);
        }

        public virtual void UpdateWeapon(TimeTracker gameTime)
        {
        }

        public void Draw(TimeTracker gameTime)
        {
            m_timeIndicator.Draw(gameTime);

            // The weapon's own graphics are drawn after the charge bar.
            WeaponDraw(gameTime);
        }

        public virtual void WeaponDraw(TimeTracker gameTime)
        {
        }
    }
}
