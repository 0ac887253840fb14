/*
 * Mortar weapon that launches projectiles from the firer's joint 23 and detonates them once they
 * expire. Each expired shell plays an explosion sound, sprays 20 fire particles and damages
 * enemies within 200 units. Damage falls off linearly with distance, and each hit's score is
 * registered scaled by the shell's score modifier. Expired shells are collected during the pass
 * and removed only after it.
 */
using System;
using System.Collections.Generic;
using Enemies;
using Microsoft.Xna.Framework;
using Renderer;
using Microsoft.Xna.Framework.Graphics;
using Player;
using PrototypeDefense;

namespace Weapons
{
    public class MortarWeapon : Weapon
    {
        private Microsoft.Xna.Framework.Audio.SoundEffect expl;
        private Microsoft.Xna.Framework.Audio.SoundEffect launch;

        List<Projectile> m_projectiles;
        /// <summary>
        /// Reused each update; holds expired shells until the loop over m_projectiles has ended.
        /// </summary>
        List<Projectile> removeList = new List<Projectile>();
        /// <summary>
        /// Reused per explosion to hold each enemy once; cleared after every blast.
        /// </summary>
        List<EnemyUnit> allunits = new List<EnemyUnit>();
        SpriteImage particleImg;

        public MortarWeapon(EnemyManager e, int index)
            : base(e, 4000, index)
        {
            m_projectiles = new List<Projectile>();

            expl = SoundManager.GetSoundEffect("sounds/units/explode1");
            launch = SoundManager.GetSoundEffect("sounds/units/launch1");
            particleImg = SpriteManager.GetImage("images/other/fireparticle");
        }

        public override void UpdateWeapon(TimeTracker gameTime)
        {
            float radius = 200;
            float damage = 200;

            int i = 0;
            removeList.Clear();
            allunits.Clear();
            float totalScore = 0;
 
            foreach (Projectile p in m_projectiles)
            {
                p.Update(gameTime);
                if (p.Expired)
                {
                    totalScore += p.ScoreMod;
                    // The fourth argument grows by 50 for each explosion in the same update, so
                    // the sounds are spread apart.
                    SoundManager.AddSoundToPlay(expl, 0.3f, 0, i * 50);
                    i++;
                    for (int g = 0; g < 20; g++)
                    {
                        // Random direction with a random speed of 50–200, giving each particle a
                        // velocity of (sin θ, cos θ) times that speed.
                        float theta = SceneRenderer.GetRand(0, (float)Math.PI * 2);
                        ParticleManager.GetParticle().Initialize(particleImg,
                                p.Position, -1f,
                                (int)SceneRenderer.GetRand(500,1000), SceneRenderer.GetRand(50, 200) * new Vector2((float)Math.Sin(theta), (float)Math.Cos(theta)), true,
                                Color.Red, Color.White, 10, 350, true, new Vector2(0, 0));
                    }

                    removeList.Add(p);
                    List<EnemyUnit> list = m_enemyManager.EnemiesInRange(p.Position, radius);
                    foreach (EnemyUnit e in list)
                    {
                        if(!allunits.Contains(e))
                            allunits.Add(e);
                    }
                    foreach (EnemyUnit e in allunits)
                    {

                        // Linear falloff: an enemy 50 away takes 200 × (1 − 50/200) = 150, and one
                        // at 200 takes 0.
                        float amount = damage * (1 - (e.Position - p.Position).Length() / radius);

                        float score = e.Damage((int)eDamageTypes.DAMAGE_NORMAL, amount);
                        Game1.RegisterDamage(score * p.ScoreMod);
                    }
                    allunits.Clear();
                }
            }

            
            totalScore /= removeList.Count;
            // Removal happens after the foreach, because changing m_projectiles while enumerating
            // it would throw.
            foreach (Projectile p in removeList)
            {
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
            Vector2 loc = firer.GetJointPosition(23);
            SoundManager.AddSoundToPlay(launch, 0.3f, 0, verticalIndex * 50);

            // The depth grows with the lane; with verticalIndex 2 it is (−1700 + 400 + 54) /
            // DepthDivisor = −1246 / DepthDivisor.
            float depth = (-1700 + verticalIndex * 200 + 54) / Game1.DepthDivisor;

            // A random offset up to .0001 keeps shells in the same lane from sharing an exact
            // depth. The sprite is cut from a region of a shared sheet.
            m_projectiles.Add(new Projectile(SpriteManager.GetSprite("images/units/allyPieces1", new Rectangle(138, 990, 47, 31), loc, depth + SceneRenderer.GetRand(0f, .0001f)),
                    loc, groundHeight, 400f, new Vector2(240, -200), (int)eWeaponMods.Mod_Normal, scoreMod, verticalIndex));
        }
    }
}
