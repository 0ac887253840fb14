/*
 * A melee enemy that, while not floating, walks forward until an ally in its column comes within
 * 100 units. It then stands and deals 10 damage once per attack interval, switching its character
 * between a walk animation and an attack animation as it changes state.
 */
using System;
using Microsoft.Xna.Framework;
using Renderer;
using Player;
using PrototypeDefense;
using Skeleton;

namespace Enemies
{
    class Snail : EnemyUnit
    {
        int atkTimer;
        public Snail(int i, EnemyManager manager) : base(i, "outfits/enemies/snail/outfit", 400, .7f, manager, true)
        {
            m_fSpeed = 30;
        }
        public override int Type()
        {
            return 1;
        }
        public override void InternalDraw(TimeTracker gameTime)
        {
        }
        public override void RunAI(TimeTracker gameTime, AllyManager manager, int column)
        {
            if (!IsFloating())
            {
                AllyUnit target = manager.GetFrontUnit(column, Position.X);
                // The gap is measured as own X minus target X. Any ally whose X is less than 100
                // below the snail's counts as in range, and so does one whose X is greater.
                if (target != null && Position.X - target.Position.X < 100)
                {
                    if (atkTimer == 0)
                    {
                        m_character.SetAnimation(2, 200);
                    }
                    atkTimer += gameTime.ElapsedMilli;
                    // One period is subtracted instead of zeroing the timer, so leftover time
                    // carries over and hits stay evenly spaced. With m_fSpeedModifier 2 the period
                    // is 500 ms.
                    if (atkTimer > 1000/ m_fSpeedModifier)
                    {
                        atkTimer -= (int)(1000 / m_fSpeedModifier);
                        target.Damage(10, this);
                    }
               }
                else
                {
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
