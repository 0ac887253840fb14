/*
 * Two melee enemy units that walk along their column until an ally unit is less than 100 units
 * ahead on X, then hit it on a timer whose interval shrinks as the speed modifier grows. FastSlime
 * handles only type 0 damage and starts its death animation once health reaches zero. DigDoug
 * starts buried and invisible and trails particles; while buried, type 0 damage restores health,
 * and a type 1 hit bursts it out of the ground and makes it visible. Each InternalDamage override
 * returns how much of a hit was covered by health above zero.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Renderer;
using Microsoft.Xna.Framework;
using Player;

namespace Enemies
{
    public class FastSlime : EnemyUnit
    {
        /// <summary>
        /// Milliseconds built up toward the next hit while in contact; zero means the attack has
        /// not started, which is how RunAI knows to switch to the attack animation only once.
        /// </summary>
        int atkTimer;

        public FastSlime(int i, EnemyManager manager)
            : base(i, "outfits/enemies/fastSlime/outfit",
            80, 0.45f, manager, true)
        {
            this.m_fSpeed = 300;

        }

        public override int Type()
        {
            return 10;
        }

        public override float InternalDamage(int damageType, float damageAmount)
        {
            // Any damage type other than 0 is ignored here and reports 0.
            if (damageType == 0)
            {
                // Health at or below zero starts the dying state: 400 of death time and animation
                // 3, with AnimSpeed set to 2.
                if (m_fHealth <= 0)
                {
                    m_fDeathTime = 400;
                    m_character.SetAnimation(3, 200);
                    m_character.AnimSpeed = 2;
                }

                // Only the part of the hit that remaining health covered is returned, floored at
                // 0; for example, health -15 after a 20 hit returns 5, and health -30 after a 20
                // hit returns 0.
                if (m_fHealth < 0)
                    return Math.Max(0, damageAmount + m_fHealth);
                else
                    return damageAmount;
            }
            return 0;
        }

        public override bool DodgesHigh()
        {
            return true;
        }

        public override void InternalDraw(TimeTracker gameTime)
        {
        }

        public override void RunAI(TimeTracker gameTime, Player.AllyManager manager, int column)
        {
            // A floating unit does nothing here: it does not walk or attack, and the attack timer
            // keeps its value.
            if (IsFloating())
                return;
            AllyUnit wall = manager.GetFrontUnit(column, Position.X);

            // The gap is Position.X minus the ally's X, so any gap below 100, including a negative
            // one, counts as contact.
            if (wall != null && Position.X - wall.Position.X < 100)
            {
                if (atkTimer == 0)
                    m_character.SetAnimation(2, 200);
                atkTimer += gameTime.ElapsedMilli;
                // The hit interval is 1000 / m_fSpeedModifier ms, e.g. 500 ms at modifier 2.
                // Subtracting the interval instead of zeroing keeps the overshoot, so at 520 ms
                // one hit lands and 20 ms carry into the next wait.
                if (atkTimer > 1000/m_fSpeedModifier)
                {
                    atkTimer -= (int)(1000 / m_fSpeedModifier);
                    wall.Damage(14, this);
                }
            }
            else
            {
                // Losing contact clears the timer and returns to animation 1, so the next contact
                // restarts the attack animation and waits a full interval.
                if(atkTimer > 0)
                {
                    atkTimer = 0;
                    m_character.SetAnimation(1, 200);
                }

                this.WalkForward(gameTime);
            }
        }
    }


    class DigDoug : EnemyUnit
    {
        /// <summary>
        /// True while buried; drives Untouchable, DodgesHigh, the particle trail and the healing
        /// branch of InternalDamage. Only a type 1 hit clears it, and Initialize sets it again.
        /// </summary>
        bool m_bInGround;
        SpriteImage particleImg;
        int particleTime;
        int atkTimer;

        public DigDoug(int i, EnemyManager manager)
            : base(i, "outfits/enemies/mole/outfit",
            150, 0.5f, manager, true)
        {
            particleImg = SpriteManager.GetImage("images/units/allyPieces1",
                new Microsoft.Xna.Framework.Rectangle(639, 940, 40, 30));
            // Alpha 0 keeps the buried unit invisible until a type 1 hit sets its color to white.
            m_character.Color = new Color(1, 1, 1, 0);
            this.m_fSpeed = 140;
            m_bInGround = true;
        }

        public override void Initialize()
        {
            particleTime = 0;
            m_character.Color = new Color(1,1,1,0);
            m_bInGround = true;
        }

        public override bool Untouchable()
        {
            return this.m_bInGround;
        }

        public override bool DodgesHigh()
        {
            return m_bInGround;
        }

        public override int Type()
        {
            return 13;
        }

        public override float InternalDamage(int damageType, float damageAmount)
        {
            // A type 1 hit on the buried unit throws 60 particles upward, unburies it and makes it
            // fully visible; this branch returns 0.
            if (damageType == 1 && this.m_bInGround)
            {
                for (int i = 0; i < 60; i++)
                {

                    ParticleManager.GetParticle().Initialize(particleImg,
                        this.Position + new Vector2(SceneRenderer.GetRand(-50, 50), 0),
                        this.m_character.Depth + 0.0001f,
                        (int)SceneRenderer.GetRand(300, 700),
                        new Vector2(-SceneRenderer.GetRand(-50, 50), SceneRenderer.GetRand(-100, -300)),
                        true,
                        Color.Blue,
                        Color.LightBlue,
                        25,
                        30,
                        false,
                        new Vector2(0, 200),
                        SceneRenderer.GetRand(0, (float)(2 * Math.PI)), 0);
                }

                m_fGoalFloatPosition = -1;
                m_bInGround = false;
                m_character.Color = Color.White;
            }

            if (damageType == 0 && !m_bInGround)
            {
                if (m_fHealth < 0)
                    return Math.Max(0, damageAmount + m_fHealth);
                else
                    return damageAmount;
            }
            else if (damageType == 0)
            {
                // While buried, type 0 damage is added to health instead, capped at
                // m_fStartingHealth, and 0 is returned.
                m_fHealth += damageAmount;

                if (m_fHealth > m_fStartingHealth)
                    m_fHealth = m_fStartingHealth;
            }
            return 0;
        }

        public override void InternalDraw(TimeTracker gameTime)
        {
        }

        public override void RunAI(TimeTracker gameTime, Player.AllyManager manager, int column)
        {
            if (m_bInGround)
            {
                // Emits two particles each time 20 ms build up, but only one pair per call, so a
                // 50 ms frame leaves 30 ms to carry into the next call.
                particleTime += gameTime.ElapsedMilli;
                if (particleTime > 20)
                {
                    particleTime -= 20;
                    ParticleManager.GetParticle().Initialize(particleImg,
                        this.Position + new Vector2(SceneRenderer.GetRand(-50, 50), 0),
                        this.m_character.Depth + 0.0001f,
                        (int)SceneRenderer.GetRand(200, 400),
                        new Vector2(-SceneRenderer.GetRand(-50, 50), SceneRenderer.GetRand(-50, -100)),
                        true,
                        Color.Blue,
                        Color.LightBlue,
                        25,
                        30,
                        false,
                        new Vector2(0, 200),
                        SceneRenderer.GetRand(0, (float)(2 * Math.PI)), 0);

                    ParticleManager.GetParticle().Initialize(particleImg,
                        this.Position + new Vector2(SceneRenderer.GetRand(-50, 50), 0),
                        this.m_character.Depth + 0.0001f,
                        (int)SceneRenderer.GetRand(200, 400),
                        new Vector2(-SceneRenderer.GetRand(-50, 50), SceneRenderer.GetRand(-50, -100)),
                        true,
                        Color.Blue,
                        Color.LightBlue,
                        25,
                        30,
                        false,
                        new Vector2(0, 200),
                        SceneRenderer.GetRand(0, (float)(2 * Math.PI)), 0);
                }
            }

            // The trail runs before this check, so a floating buried unit still emits particles.
            if (IsFloating())
                return;

            AllyUnit wall = manager.GetFrontUnit(column, Position.X);

            if (wall != null && Position.X - wall.Position.X < 100)
            {
                if (atkTimer == 0)
                    m_character.SetAnimation(2, 200);
                atkTimer += gameTime.ElapsedMilli;
                if (atkTimer > 1000 / m_fSpeedModifier)
                {
                    atkTimer -= (int)(1000 / m_fSpeedModifier);
                    wall.Damage(21, this);
                }
            }
            else
            {
                if (atkTimer > 0)
                {
                    atkTimer = 0;
                    m_character.SetAnimation(1, 200);
                }

                this.WalkForward(gameTime);
            }
        }
    }
}
