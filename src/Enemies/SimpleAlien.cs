/*
 * An enemy that walks forward along its column until an ally is close ahead, then stops and hits
 * that ally for 21 damage on a repeating timer. The timer's interval shrinks as the speed modifier
 * grows.
 */
using System;
using Microsoft.Xna.Framework;
using Player;

namespace Enemies
{
    class SimpleAlien : EnemyUnit
    {
        /// <summary>
        /// Milliseconds built up while in contact with an ally; zero means the alien is not
        /// attacking.
        /// </summary>
        private int atkTimer = 0;
        public SimpleAlien(int i, EnemyManager manager)
            : base(i, "outfits/enemies/alien/outfit", 100, .65f, manager, true)
        {
        }

        public override int Type()
        {
            return 2;
        }

        public override void InternalDraw(TimeTracker gameTime)
        {

        }

        public override void RunAI(TimeTracker gameTime, AllyManager manager, int column)
        {
            // A floating alien neither attacks nor walks.
            if (!IsFloating())
            {
                AllyUnit front = manager.GetFrontUnit(column, Position.X);
                if (front != null && Position.X - front.Position.X < 100)
                {
                    // Only the first contact frame switches to the attack animation.
                    if (atkTimer == 0)
                    {
                        m_character.SetAnimation(UnitAnimation.Attack, 200);
                    }
                    atkTimer += gameTime.ElapsedMilli;

                    // The interval is 1000 / m_fSpeedModifier ms; at 2.0 a hit lands every 500 ms.
                    // Subtracting the interval instead of zeroing carries leftover time into the
                    // next hit.
                    if (atkTimer > 1000/m_fSpeedModifier)
                    {
                        atkTimer -= (int)(1000/m_fSpeedModifier);
                        front.Damage(21, this);
                    }
                }
                else
                {
                    // Losing contact clears the timer and restores the walk animation once.
                    if (atkTimer > 0)
                    {
                        atkTimer = 0;
                        m_character.SetAnimation(UnitAnimation.Walk, 200);
                    }
                    WalkForward(gameTime);
                }
            }
        }
    }
}
