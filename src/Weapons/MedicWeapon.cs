/*
 * Heals every ally in the firing row: each unit is damaged by -30, and five health particles rise
 * from its position. One heal sound is queued per shot, with the row index times 50 as its final
 * argument.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Enemies;
using Renderer;
using System.Collections.Generic;
using Player;

namespace Weapons
{
    public class MedicWeapon : Weapon
    {
        private AllyManager m_allies;

        private SpriteImage particleImg;
        private SoundEffect healSound;

        public MedicWeapon(AllyManager a, EnemyManager e, int index)
            : base(e, 2000, index)
        {
            healSound = SoundManager.GetSoundEffect("sounds/units/healup");
            m_allies = a;
            particleImg = SpriteManager.GetImage("images/other/health");
        }

        public override void FireAction(AllyUnit firer, Vector2 startLoc, float groundHeight, int verticalIndex, float pitchMod, float scoreMod)
        {
            // Starts a 1000 ms fire animation on the base weapon's timer.
            m_iFireAnimTimer = 1000;

            List<AllyUnit> allAllies = m_allies.GetRowUnits(verticalIndex);

            SoundManager.AddSoundToPlay(healSound, 0.5f, 1.0f, verticalIndex * 50);
            // Row depth from the same formula as PierceLaser's beams, one unit further: row 0
            // gives (-1700 + 51) / DepthDivisor, and each later row adds 200 before division.
            float depth = (-1700 + verticalIndex * 200 + 51) / PrototypeDefense.Game1.DepthDivisor;

            foreach (AllyUnit au in allAllies)
            {
                // Negative damage raises health by 30.
                au.Damage(-30, null);
                for (int i = 0; i < 5; i++)
                {
                    // Each particle starts with an upward speed of 100 to 400 and a sideways speed
                    // within 100 either way, under a downward pull of 300.
                    ParticleManager.GetParticle().Initialize(particleImg, au.Position, depth, 1000,
                        new Vector2(SceneRenderer.GetRand(-100f, 100f), -SceneRenderer.GetRand(100f, 400f)),
                        true, Microsoft.Xna.Framework.Color.White, Microsoft.Xna.Framework.Color.White,
                        40f, 40f, false, new Vector2(0f, 300f));
                }
            }
        }
    }
}
