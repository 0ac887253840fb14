/*
 * Fires six burning blobs that arc up and land. Each one sheds particles and, once down, burns
 * nearby enemies until it has existed for five seconds. m_projectiles, lifeTime and spawnIter are
 * parallel lists: index i in each refers to the same blob, so every add and remove must touch all
 * three together. UpdateWeapon counts both timers per blob, emits on each 149 ms tick and deals
 * damage on the ticks after landing. Landed blobs are left in place.
 */
using System;
using System.Collections.Generic;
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
    public class PetrolWeapon : Weapon
    {
        /// <summary>
        /// The tick length in milliseconds for both particle emission and burn damage.
        /// </summary>
        const int iterateTime = 149;
        List<Projectile> m_projectiles;
        SpriteImage particleImg;
        SoundEffect launch;

        /// <summary>
        /// These lists are reused on every update and cleared before use rather than created each
        /// frame.
        /// </summary>
        List<Projectile> removeList = new List<Projectile>();
        List<EnemyUnit> allunits = new List<EnemyUnit>();
        List<EnemyUnit> damageEnemies = new List<EnemyUnit>();


        List<int> lifeTime;
        List<int> spawnIter;

        public PetrolWeapon(EnemyManager e, int index)
            : base(e, 6000, index)
        {
            m_projectiles = new List<Projectile>();
            lifeTime = new List<int>();
            spawnIter = new List<int>();
            particleImg = SpriteManager.GetImage("images/units/allyPieces1", new Rectangle(194, 995, 30, 26));
            launch = SoundManager.GetSoundEffect("sounds/units/launch1");
        }

        public override void UpdateWeapon(TimeTracker gameTime)
        {
            int i = 0;
            removeList.Clear();
            allunits.Clear();
            foreach (Projectile p in m_projectiles)
            {
                // lifeTime decides when the blob is removed. spawnIter is the remainder carried
                // toward the next tick.
                lifeTime[i] += gameTime.ElapsedMilli;
                spawnIter[i] += gameTime.ElapsedMilli;

                // Over 5000 ms the blob is only queued. It is still processed in full this frame
                // and removed after the loop, because m_projectiles cannot be changed while it is
                // being enumerated.
                if (lifeTime[i] > 5000)
                {
                    removeList.Add(p);
                }

                // Catches up on every whole tick that has passed. For example, a 40 ms frame that
                // raises spawnIter from 130 to 170 runs once and leaves 21, while a long frame can
                // run several times.
                while (spawnIter[i] > iterateTime)
                {
                    // The angle is drawn from 144° to 216°, which with the (sin, cos) direction
                    // below gives a mostly negative Y velocity. At 180° the direction is (0,-1).
                    float firingAngle = SceneRenderer.GetRand(MathHelper.ToRadians(144), MathHelper.ToRadians(216));
                    ParticleManager.GetParticle().Initialize(particleImg, p.Position, p.Sprite.Depth, 300, SceneRenderer.GetRand(100f, 200f) * new Vector2((float)Math.Sin(firingAngle), (float)Math.Cos(firingAngle)), true, Color.White, Color.White, 30, 10, true, new Vector2(0, 180));

                    // Damage happens only after the blob has landed, once per tick, so a landed
                    // blob hurts enemies in range every 149 ms until its lifetime runs out.
                    if (p.Expired)
                    {
                        int enemyCount = m_enemyManager.EnemiesInRange(p.Position, 50).Count();
                        if (enemyCount > 0)
                        {
                            // Copies the enemies in range into a list first, so Damage is called
                            // on that copy rather than while the range query is being enumerated.
                            damageEnemies.Clear();
                            IEnumerable<EnemyUnit> enemies = m_enemyManager.EnemiesInRange(p.Position, 50);
                            foreach (EnemyUnit enemy in enemies)
                            {
                                damageEnemies.Add(enemy);
                            }
                            foreach(EnemyUnit enemy in damageEnemies)
                            {
                                float damageValue = enemy.Damage((int)eDamageTypes.DAMAGE_NORMAL, 6f);
                                // The damage Damage returns is scaled by the blob's score modifier
                                // before it is registered.
                                PrototypeDefense.Game1.RegisterDamage(damageValue * p.ScoreMod);
                            }
                        }
                    }

                    spawnIter[i] -= iterateTime;
                }

                // Advanced before the Update below, but after every use of i for this blob.
                i++;

                // Landed blobs are no longer moved; they stay where they came down.
                if (!p.Expired)
                {
                    p.Update(gameTime);
                }
            }

            foreach (Projectile p in removeList)
            {
                // IndexOf is read while p is still in m_projectiles, so the timer entries removed
                // are the ones at the blob's own index and the three lists stay aligned.
                lifeTime.RemoveAt(m_projectiles.IndexOf(p));
                spawnIter.RemoveAt(m_projectiles.IndexOf(p));
                m_projectiles.Remove(p);
            }
        }

        public override void WeaponDraw(TimeTracker gameTime)
        {
            foreach (Projectile p in m_projectiles)
            {
                p.Draw(gameTime);
            }
        }

        public override void FireAction(AllyUnit firer, Vector2 startLoc, float groundHeight, int verticalIndex, float pitchMod, float scoreMod)
        {
            SoundManager.AddSoundToPlay(launch, 0.3f, 0.0f, verticalIndex * 50);

            Vector2 fireStart = firer.GetJointPosition(23);
            // Depth follows the vertical row, so blobs from lower rows get a larger value.
            float depth = (-1700 + verticalIndex * 200 + 55) / PrototypeDefense.Game1.DepthDivisor;


            for (int i = 0; i < 6; i++)
            {
                RenderSprite spr = SpriteManager.GetSprite("images/units/allyPieces1", new Rectangle(194, 995, 30, 26), fireStart, depth);
                spr.BlendAdditive = true;

                // At -1 radian the direction is about (0.54,-0.84), forward and upward.
                float launchAngle = -1;
                // The speed falls by 20 per blob plus up to 10 at random, so blob 0 leaves at 320
                // to 330 and blob 5 at 220 to 230, spreading where they land.
                m_projectiles.Add(new Projectile(spr, fireStart, groundHeight, 200, (320 - 20 * i + SceneRenderer.GetRand(0f, 10f)) * new Vector2((float)Math.Cos(launchAngle), (float)Math.Sin(launchAngle)), (int)eWeaponMods.Mod_Normal, scoreMod, verticalIndex));
                // Each new blob gets zero entries in both timer lists so its index matches its
                // place in m_projectiles.
                lifeTime.Add(0);
                spawnIter.Add(0);
            }
        }
    }
}
