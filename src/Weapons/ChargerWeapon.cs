/*
 * A weapon that builds up charge over time and spends all of it in one shot spread across every
 * unit in the firing row, with a burst of particles, while a slime figure is drawn at a fixed
 * spot. UpdateWeapon adds one point of charge per elapsed millisecond except during the 100 ms
 * cooldown that FireAction sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Renderer;
using Skeleton;

namespace Weapons
{
    public class ChargerWeapon : Weapon
    {
        CharacterManager m_slime;

        private float m_fChargeUp;

        private int m_iCoolTime;

        SpriteImage particleImg;

        public ChargerWeapon(Enemies.EnemyManager e, int index)
            : base (e, 1, index)
        {
            m_slime = new CharacterManager("outfits/enemies/slime/outfit");
            m_slime.WorldPosition = new Vector2(400, 150);
            m_fChargeUp = 0;

            particleImg = SpriteManager.GetImage("images/other/fireparticle");
            
        }

        public override void FireAction(Player.AllyUnit firer, Vector2 startLoc, float groundHeight, int verticalIndex, float pitchMod, float scoreMod)
        {
            // Splits the charge evenly over every unit in the row's list, alive or not: 2000
            // charge across 4 units deals 500 each. An empty row skips the loop, so nothing
            // divides by zero and the charge is still spent.
            List<Enemies.EnemyUnit> enemies = m_enemyManager.AllEnemies(verticalIndex);

            foreach (Enemies.EnemyUnit e in enemies)
            {
                e.Damage((int)Enemies.eDamageTypes.DAMAGE_NORMAL, m_fChargeUp / enemies.Count);
            }
            m_fChargeUp = 0;
            // Particles burst from a point offset (100, −300) from the firer.
            Vector2 loc = firer.Position + new Vector2(100, -300);

            for (int j = 0; j < 20; j++)
            {
                float dir = SceneRenderer.GetRand(0, MathHelper.TwoPi);
                ParticleManager.GetParticle().Initialize(particleImg, loc, -1.0f,
                    (int)SceneRenderer.GetRand(300, 700),
                    SceneRenderer.GetRand(50, 200) * new Vector2((float)Math.Sin(dir),
                                                                 (float)Math.Cos(dir)), true,
                                                                 Color.Red, Color.White, 10.0f, 200, true,
                                                                 new Vector2(0, 0));
            }
            
            // The charge is spent by the shot, and charging restarts from zero once this 100 ms
            // cooldown runs out.
            m_iCoolTime = 100;
        }

        /// <summary>
        /// Charge only grows when no cooldown is running, so a shot fired 1500 ms after the
        /// cooldown ends holds 1500.
        /// </summary>
        public override void UpdateWeapon(TimeTracker gameTime)
        {
            if (m_iCoolTime > 0)
            {
                m_iCoolTime -= gameTime.ElapsedMilli;
                if (m_iCoolTime <= 0)
                {
                    m_fChargeUp = 0;
                }
            }
            else
            {
                m_fChargeUp += gameTime.ElapsedMilli;
            }
            
        }

        public override void WeaponDraw(TimeTracker gameTime)
        {
            // The slime's animation is advanced here in the draw pass rather than in UpdateWeapon.
            m_slime.DrawUpdater(gameTime);
            m_slime.Draw(gameTime);
        }
    }
}
