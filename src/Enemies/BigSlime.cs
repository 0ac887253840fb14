/*
 * A large slime that walks toward the front ally in its column and, while within 100 units of it,
 * hits it for 21 on a repeating timer. Once it is dead, RunDeathAI counts spawnTimer down and then
 * splits the slime into six smaller slimes spread over its own row and the rows next to it.
 * InternalDamage reports how much of a health hit counts, trimmed once health is below zero.
 */
using System;
using System.Linq;
using Renderer;
using Player;
using Microsoft.Xna.Framework;

namespace Enemies
{
    public class BigSlime : EnemyUnit
    {
        /// <summary>
        /// Milliseconds left after death before the children appear; only RunDeathAI counts it
        /// down.
        /// </summary>
        int spawnTimer;
        /// <summary>
        /// Milliseconds built up toward the next hit; zero means the attack animation has not
        /// started.
        /// </summary>
        int atkTimer;

        public BigSlime(int i, EnemyManager manager) : base(i, "outfits/enemies/bigSlime/outfit", 100, 1f, manager, true)
        {
            spawnTimer = 100;
            m_fSpeed = 140;
        }
        override public int Type()
        {
            return 9;
        }
        public void SpawnChildren()
        {
            enemyManager.CreateSlime(m_iRow, Position + new Vector2(-10f, 0));
            enemyManager.CreateSlime(m_iRow, Position + new Vector2(50f, 0));
            // Neighbour rows are clamped to 0..4 and sit at Y = 250 + row * 60, so row 2 gives 310
            // and 430; at row 0 the upper pair also lands in row 0, giving four slimes there.
            Vector2 pos1 = new Vector2(Position.X, 250 + Math.Max(0, m_iRow - 1) * 60);
            enemyManager.CreateSlime(Math.Max(0, m_iRow - 1), pos1 + new Vector2(20, 0));
            enemyManager.CreateSlime(Math.Max(0, m_iRow - 1), pos1 + new Vector2(80, 0));
            pos1 = new Vector2(Position.X, 250 + Math.Min(4, m_iRow + 1) * 60);
            enemyManager.CreateSlime(Math.Min(4, m_iRow + 1), pos1 + new Vector2(20, 0));
            enemyManager.CreateSlime(Math.Min(4, m_iRow + 1), pos1 + new Vector2(80, 0));
        }
        override public float InternalDamage(int damageType, float damageAmount)
        {
            //health dmg
            if (damageType == 0)
            {
                // Once health is below zero, only the part of the hit that health absorbed counts:
                // 30 damage at health -10 returns 20, and it is floored at 0.
                if (m_fHealth < 0)
                {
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

                    // Zero means this is the first frame in range, so the attack animation starts
                    // only once.
                    if (atkTimer == 0)
                    {
                        m_character.SetAnimation(2, 200);
                    }
                    atkTimer += gameTime.ElapsedMilli;
                    // The hit interval is 1000 / m_fSpeedModifier ms, for example 500 ms at
                    // modifier 2; subtracting instead of zeroing carries any overshoot into the
                    // next interval.
                    if (atkTimer > 1000 / m_fSpeedModifier)
                    {
                        atkTimer -= (int)(1000 / m_fSpeedModifier);
                        ally.Damage(21, this);
                    }
                }
                else
                {
                    // Leaving range resets the timer and returns to the walk animation only if an
                    // attack was under way.
                    if (atkTimer > 0)
                    {
                        atkTimer = 0;
                        m_character.SetAnimation(1, 200);
                    }
                    WalkForward(gameTime);
                }

            }
        }
        override public void RunDeathAI(TimeTracker gameTime, AllyManager manager, int column)
        {
            // The guard makes SpawnChildren run once: the frame that brings the timer to zero or
            // below spawns, and later frames skip.
            if (spawnTimer > 0)
            {
                spawnTimer -= gameTime.ElapsedMilli;
                if (spawnTimer <= 0)
                {
                    SpawnChildren();
                }
            }
        }
    }
}
