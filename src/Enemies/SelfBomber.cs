/*
 * A walking bomber enemy that blows up on an ally in its lane or when its health runs out. RunAI
 * walks it forward until the front ally is within 100 units, then winds up and calls Explode;
 * InternalDamage also calls Explode on the hit that empties its health. Explode deals falloff
 * damage to nearby enemies and allies. When a target list was supplied, it instead deals a fixed
 * hit to targets right beside it in its lane. Health of -999 marks a bomber that has already
 * exploded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renderer;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Player;
using Microsoft.Xna.Framework.Audio;

namespace Enemies
{
    //absolute meat sacks...they are a nuisance if not dealth with properly
    public class SelfBomber : EnemyUnit
    {
        private const float explodeDist = 400f;
        private const float allyExplodeDist = 200f;
        private AllyManager allyManager;
        private SoundEffect expl;
        private SpriteImage particleImg;
        /// <summary>
        /// Private copy of the enemies hit, so the damage loop does not iterate the list
        /// EnemiesInRange returned while a chained Explode in a damaged bomber calls it again.
        /// </summary>
        private List<EnemyUnit> explodeEnemies = new List<EnemyUnit>(30);
        /// <summary>
        /// When non-null, the bomber hits only these enemies and dies from any health damage.
        /// </summary>
        private List<EnemyUnit> m_targets;
        private int atkTimer;

        public SelfBomber(int i, EnemyManager eManager, AllyManager aManager, List<EnemyUnit> targets)
            : base(i, "outfits/enemies/bomber/outfit", 30, 0.5f, eManager, true)
        {
            m_targets = targets;
            particleImg = SpriteManager.GetImage("images/other/fireparticle");
            enemyManager = eManager;
            allyManager = aManager;
            expl = SoundManager.GetSoundEffect("sounds/units/explode1");
        }

        public override int Type()
        {
            return 6;
        }

        public void Explode()
        {
            SoundManager.AddSoundToPlay(expl, 1f, 0f, 0);
            explodeEnemies.Clear();
            // -999 is the marker InternalDamage checks, so a bomber hit again after exploding does
            // not explode twice; death time -1 makes it Removeable at once.
            m_fHealth = -999f;
            m_fDeathTime = -1f;
            
            // 20 fire particles start 50 units above the bomber, each with a velocity of 50 to 200
            // in a random direction.
            for (int i = 0; i < 20; i++)
            {
                float angle = SceneRenderer.GetRand(0f, 2 * (float)Math.PI);
                ParticleManager.GetParticle().Initialize(particleImg, this.Position - new Vector2(0f, 50f), -1f,
                    (int)(SceneRenderer.GetRand(300f, 700f)), SceneRenderer.GetRand(50f, 200f) *
                    new Vector2((float)Math.Sin(angle), (float)Math.Cos(angle)), true,
                    Color.Red, Color.White, 10f, 200f, true, Vector2.Zero);
            }

            if (m_targets == null)
            {
                List<EnemyUnit> tempEnemies = enemyManager.EnemiesInRange(this.Position, explodeDist);
                foreach (EnemyUnit e in tempEnemies)
                {
                    explodeEnemies.Add(e);
                }

                List<AllyUnit> tempAllies = allyManager.AlliesInRange(this.Position, allyExplodeDist);
                foreach (EnemyUnit e in explodeEnemies)
                {
                     // Damage falls off linearly from full at the centre to 40% at the edge: 120
                     // at distance 0, 84 at 200 and 48 at 400.
                     e.Damage(0, 120f * (0.4f + 0.6f * (1f - (e.Position - this.Position).Length() / explodeDist)));
                }

                foreach (AllyUnit a in tempAllies)
                {
                    // Allies use a 200-unit radius and a base of 80: 80 at distance 0, 56 at 100
                    // and 32 at the edge.
                    a.Damage(80f * (0.4f + 0.6f * (1f - (a.Position - this.Position).Length() / allyExplodeDist)), this);
                }
            }
            else
            {
                foreach (EnemyUnit e in m_targets)
                {
                    // Target mode hits only targets within 50 units and in the same row, each for
                    // a flat 200.
                    if ((e.Position - this.Position).Length() < 50f && e.Row == this.Row)
                    {
                        e.Damage(0, 200f);
                    }
                }
            }
        }

        public override float InternalDamage(int damageType, float damageAmount)
        {
 	        // In target mode any health hit kills outright, whatever its size.
 	        if (m_targets != null && damageType == 0)
            {
                m_fHealth = -1f;
            }
            float fDamage = 0f;
            if (damageType == 0)
            {
                if (m_fHealth < 0f)
                {
                    fDamage = Math.Max(0f, damageAmount + m_fHealth);
                }
                else
                {
                    fDamage = damageAmount;
                }
            }
            // A dead bomber skips the death animation, since death time -1 makes it Removeable at
            // once.
            if (m_fHealth <= 0)
            {
                m_fDeathTime = -1f;
            }
            // Explodes only on the hit that ends it. For example, 30 health hit for 50 ends at
            // -20, returns 30 and explodes; later hits push health below the -999 marker and do
            // nothing more.
            if (m_fHealth <= 0f && m_fHealth > -999f)
            {
                Explode();
            }
            
            return fDamage;
        }

        public override void InternalDraw(TimeTracker gameTime)
        {
            
        }

        public override void RunAI(TimeTracker gameTime, AllyManager manager, int column)
        {
            if (!IsFloating() )
            {
                // The column argument is passed as GetFrontUnit's row. The unit found lies left of
                // the bomber, so the gap measured is positive.
                AllyUnit allyToKill = manager.GetFrontUnit(column, this.Position.X);
                if (allyToKill != null && this.Position.X - allyToKill.Position.X < 100f)
                {
                    if (atkTimer == 0)
                    {
                        m_character.SetAnimation(2, 200);
                    }
                    atkTimer += gameTime.ElapsedMilli;
                    // The wind-up lasts 1000 ms divided by the difficulty modifier: about 1176 ms
                    // on difficulty 1 and 909 ms on difficulty 2.
                    if (atkTimer > 1000f / m_fSpeedModifier)
                    {
                        Explode();
                        return;
                    }
                }
                else
                {
                    // Losing the target cancels the wind-up and restores the walk animation.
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
