/*
 * Defines a slime enemy that walks along its column until an ally is close ahead, then stands and
 * strikes that ally on a repeating timer. It counts only damage of type 0, and it starts its death
 * animation once its health reaches zero. The attack timer field carries time from one RunAI call
 * to the next, so strikes stay evenly spaced.
 */
using System.Linq;
using Microsoft.Xna.Framework;

using WorldAction;

using Player;


namespace Enemies
{
    public class Slime : EnemyUnit
    {
        private int atkTimer;

        /// <summary>
        /// The base constructor is passed a health of 140, and m_fSpeed is set to the same value.
        /// </summary>
        public Slime(int i, EnemyManager manager)
            : base(i, "outfits/enemies/slime/outfit", 140, .5f, manager, true)
        {
            m_fSpeed = 140f;
        }

        public override int Type()
        {
            return 5;
        }

        public override bool DodgesHigh()
        {
            return true;
        }

        public override void InternalDraw(TimeTracker gameTime)
        {
        }

        /// <summary>
        /// Returns the damage counted for a hit. Type 0 returns damageAmount less any overshoot
        /// below zero health, floored at 0, and every other type returns 0. With damageAmount 30
        /// and health -10, 20 is returned.
        /// </summary>
        public override float InternalDamage(int damageType, float damageAmount)
        {
            float sendDamage;

            if(damageType == 0)
            {
                if (m_fHealth <= 0)
                {
                    m_fDeathTime = 400;
                    m_character.SetAnimation((int)animType.Death, 200); 
                    m_character.AnimSpeed = 2;
                }

                if (m_fHealth < 0)
                {
                    sendDamage = System.Math.Max(0, damageAmount + m_fHealth);
                }
                else
                {
                    sendDamage = damageAmount;
                }

                return sendDamage;
            }
            else
            {
                return 0;
            }
        }

        public override void RunAI(TimeTracker gameTime, Player.AllyManager manager, int column)
        {

            if (IsFloating())
            {
                return;
            }

            AllyUnit a = manager.GetFrontUnit(column, Position.X);

            if (a != null && (Position.X - a.Position.X) < 100f)
            {
                if (atkTimer == 0)
                {
                    m_character.SetAnimation((int)animType.Attack, 200);
                }

                atkTimer += gameTime.ElapsedMilli;

                // The strike period is 1000 ms divided by the speed modifier. At a modifier of 2 a
                // strike lands every 500 ms for 21 damage, and subtracting the period instead of
                // zeroing keeps the leftover time for the next strike.
                if (atkTimer > 1000 / m_fSpeedModifier)
                {
                    atkTimer -= (int)(1000 / m_fSpeedModifier);
                    a.Damage(21, this);
                    return;
                }
            }
            else
            {
                // Leaving attack range clears the timer, so the attack animation starts again on
                // the next engagement.
                if(atkTimer > 0)
                {
                    atkTimer = 0;
                    m_character.SetAnimation((int)animType.Walk, 200);
                }
                

                WalkForward(gameTime);
            }


        }

    }
}
