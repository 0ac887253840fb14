/*
 * A target that stays in place: RunAI pins it each call to the spot saved in the constructor and
 * again in Initialize. Initialize bursts ten particles from just above that spot, and
 * InternalDamage lets through only damage of type 0.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Renderer;

using Screens;
using Player;

namespace Enemies
{
    class TargetSpot : EnemyUnit
    {
        public TargetSpot(int i, EnemyManager manager, float xPos)
            : base(i, "outfits/enemies/cardboard/outfit", 20, .5f, manager, true)
        {
            // Rows stack by 60 per index: index 0 sits at y 250 and index 2 at y 370.
            m_character.WorldPosition = new Vector2(xPos, 250 + i * 60);
            m_vGroundedPosition = m_character.WorldPosition;
        }

        public override int Type() 
        { 
            return -2; 
        }
        public override void Initialize()
        {
            m_vGroundedPosition = m_character.WorldPosition;
            SpriteImage img = SpriteManager.GetImage("images/controls/weaponCharge");

            int numParticles = 10;

            for (int i = 0; i < numParticles; i++)
            {
                float force = SceneRenderer.GetRand(100f, 300f);
                float angle = SceneRenderer.GetRand(0f, 2 * (float)Math.PI);
                // Each particle starts 50 above the grounded spot and flies in a random direction
                // at a speed between 100 and 300.
                ParticleManager.GetParticle().Initialize(img, m_vGroundedPosition - new Vector2(0, 50),
                    .8f, 1000, force * new Vector2((float)Math.Sin(angle), (float)Math.Cos(angle)),
                    true, Color.White, Color.White, 50, 100, false, Vector2.Zero);
            }
        }

        public override float InternalDamage(int damageType, float damageAmount)
        {
            m_fGoalFloatPosition = -1;
            
            if (damageType == 0)
            {
                // Once health is negative, the returned damage shrinks by that amount and is
                // clamped at 0: health -5 with 20 damage gives 15, and health -30 gives 0.
                if (m_fHealth < 0)
                {
                    return Math.Max(0, damageAmount + m_fHealth);
                }
                return damageAmount;
            }
            else
            {
                return 0;
            }
        }

        public override void InternalDraw(TimeTracker gameTime)
        { 
        }
        
        public override void RunAI(TimeTracker gameTime, AllyManager manager, int column)
        {
            m_character.WorldPosition = m_vGroundedPosition;
        }
    }
}
