/*
 * A stationary enemy that sits near the right edge of the screen, one row per index. Initialize
 * moves it back to its row spot and throws ten particles out of it. RunAI pins it to that spot
 * every tick. InternalDamage lets through only damage type 0.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Skeleton;

namespace Enemies
{
    class CardboardCutout : EnemyUnit
    {
        public CardboardCutout(int i, EnemyManager manager)
            : base(i, "outfits/enemies/cardboard/outfit", 200, .5f, manager, true)
        {
            // The row sets the height: x is the screen width minus 200 and y is 250 + 60 per row,
            // so row 2 sits at y = 370.
            m_character.WorldPosition = new Vector2(Renderer.SceneRenderer.GetScreenDim().X - 200f, 250 + i * 60);
            m_vGroundedPosition = m_character.WorldPosition;
        }

        public override int Type()
        {
            return 0;
        }

        public override void Initialize()
        {
            m_character.WorldPosition = new Vector2(Renderer.SceneRenderer.GetScreenDim().X - 200f, 250 + m_iRow * 60);
            m_vGroundedPosition = m_character.WorldPosition;
            Renderer.SpriteImage image = Renderer.SpriteManager.GetImage("images/controls/weaponCharge");
            for (int i = 0; i < 10; ++i)
            {
                float force = Renderer.SceneRenderer.GetRand(100f, 300f);
                float rand = Renderer.SceneRenderer.GetRand(0f, 2 * (float)Math.PI);
                // Each particle starts 50 units above the grounded point and flies at a random
                // angle with a random speed of 100 to 300.
                Renderer.ParticleManager.GetParticle().Initialize(image, m_vGroundedPosition - new Vector2(0f, 50f), 0.8f, 1000, force * new Vector2((float)Math.Sin(rand), (float)Math.Cos(rand)), true, Color.White, Color.White, 50f, 100f, false, Vector2.Zero);
            }
        }

        /// <summary>
        /// Type 0 damage is passed through whole unless health is already below zero. Then only the
        /// part up to zero counts: with 30 damage and health -10 it returns 20, and with health -40
        /// it returns 0. Every other type returns 0.
        /// </summary>
        public override float InternalDamage(int damageType, float damageAmount)
        {
            m_fGoalFloatPosition = -1f;
            if (damageType == 0)
            {
                if (m_fHealth < 0.0f)
                {
                    return Math.Max(0f, damageAmount + m_fHealth);
                }
                return damageAmount;
            }
            return 0f;
        }
        public override void InternalDraw(TimeTracker gameTime)
        {
        }
        public override void RunAI(TimeTracker gameTime, Player.AllyManager manager, int column)
        {
            // Snapping back to the grounded point each AI tick undoes any movement made elsewhere.
            m_character.WorldPosition = m_vGroundedPosition;
        }
    }
}
