/*
 * A heavy enemy that walks toward the front ally in its column at speed 120 and, within 100 units,
 * hits it for 35 every 1000 / m_fSpeedModifier milliseconds, going back to walking when no ally is
 * in range. InternalDamage clears the float goal on type 1 hits and trims health hits once health
 * has dropped below zero.
 */
using System;
using System.Linq;
using Renderer;
using Player;
using Microsoft.Xna.Framework;

namespace Enemies
{
    class Dinosaur : EnemyUnit
    {
        int atkTimer;

        public Dinosaur(int i, EnemyManager manager) : base(i, "outfits/enemies/dino/outfit", 1300, .85f, manager, true)
        {
            m_fSpeed = 120;
            m_character.Mirror = false;
        }
        override public int Type()
        {
            return 12;
        }
        override public float InternalDamage(int damageType, float damageAmount)
        {
            if (damageType == 1)
            {
                // A type 1 hit only sets the float goal to -1 and then falls through to return 0.
                m_fGoalFloatPosition = -1;
            }

            //health dmg
            if (damageType == 0)
            {
                if (m_fHealth < 0)
                {
                    // With health at -15, a 40-point hit returns 25; the result never goes below
                    // 0.
                    return Math.Max(0, damageAmount + m_fHealth);
                }
                else
                {
                    return damageAmount;
                }
            }

            return 0;
        }
        override public void InternalDraw(TimeTracker gameTime)
        {
        }

        override public void RunAI(TimeTracker gameTime, AllyManager manager, int column)
        {

            if (!IsFloating())
            {

                //attack ally manager
                AllyUnit ally = manager.GetFrontUnit(column, Position.X);
                //if close enough to ally, attack
                if (ally != null && Position.X - ally.Position.X < 100)
                {

                    if (atkTimer == 0)
                    {
                        m_character.SetAnimation(2, 200);
                    }
                    atkTimer += gameTime.ElapsedMilli;
                    // At a speed modifier of 0.5 the interval becomes 2000 ms; subtracting keeps
                    // the leftover time.
                    if (atkTimer > 1000 / m_fSpeedModifier)
                    {
                        atkTimer -= (int)(1000 / m_fSpeedModifier);
                        ally.Damage(35, this);
                    }
                }
                else
                {
                    // Leaving range clears the timer and restores the walk animation only if an
                    // attack had begun.
                    if (atkTimer > 0)
                    {
                        atkTimer = 0;
                        m_character.SetAnimation(1, 200);
                    }
                    WalkForward(gameTime);
                }

            }
        }
    }
}
