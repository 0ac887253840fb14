/*
 * Fires a chained hit along one lane. Starting at the shot's x, it repeatedly damages the next
 * enemy ahead within 600 units of the last hit, with the damage weakening at each step. The score
 * from each hit, scaled by scoreMod, is registered with the game. It then spawns two overlapping
 * beam particles from the firer's joint 23 to 600 units past the last hit, using two adjacent
 * strips of a four-strip image loaded in the constructor.
 */
using System;
using Enemies;
using Player;
using PrototypeDefense;
using Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Weapons
{
    public class EnergyChain : Weapon
    {
        private SpriteImage particleImg;
        private SpriteImage[] beamImg;
        private SoundEffect launch;

        public EnergyChain(EnemyManager e, int index) :
            base(e, 1400, index)
        {
            particleImg = SpriteManager.GetImage("images/menus/circleinner");
            launch = SoundManager.GetSoundEffect("sounds/units/electric");
            // Four horizontal strips, each 1280 by 100, taken from y = 0, 100, 200 and 300.
            beamImg = new SpriteImage[4];
            for (int x = 0; x < 4; ++x)
            {
                beamImg[x] = SpriteManager.GetImage("images/other/electricity", new Rectangle(0,x*100,1280,100));
            }
        }

        public override void FireAction(AllyUnit firer, Vector2 startLoc, float groundHeight, int verticalIndex, float pitchMod, float scoreMod)
        {
            float curStart = startLoc.X;
            EnemyUnit curEnemy = m_enemyManager.GetFrontEnemy(verticalIndex, curStart, true);
            int dmgTenths = 5;

            SoundManager.AddSoundToPlay(launch, 0.3f, 0, verticalIndex * 50);

            // The chain stops at the first gap of 600 or more, or when no enemy remains ahead.
            while (curEnemy != null && curEnemy.Position.X - curStart < 600)
            {
                // Damage is 50 × (0.5 + tenths/10): 50, 45, 40, 35, 30, then 25 for the sixth and
                // every later hit.
                float score = curEnemy.Damage((int)eDamageTypes.DAMAGE_NORMAL, 50 * (0.5f + ((float)dmgTenths / 10)));
                Game1.RegisterDamage(score * scoreMod);
                dmgTenths--;
                if (dmgTenths < 0) dmgTenths = 0;
                curStart = curEnemy.Position.X;
                curEnemy = m_enemyManager.GetFrontEnemy(verticalIndex, curStart, true);
            }
            // If no enemy was hit, the beam ends 600 beyond startLoc.X.
            float endLoc = curStart + 600;
            Vector2 beamStart = firer.GetJointPosition(23);
            // Depth grows by 200/DepthDivisor for each lane.
            float depth = (((verticalIndex * 200) - 1700) + 52) / Game1.DepthDivisor;
            float jitter = SceneRenderer.GetRand(0, 100);
            int beamIndex = (int)Math.Floor(SceneRenderer.GetRand(0,4));
            SpriteImage img = beamImg[beamIndex];
            img.Width = (int)(endLoc - beamStart.X);
            // The particle is centred halfway between the joint and endLoc so its width spans
            // both; jitter of 0 to 100 enlarges the second size.
            ParticleManager.GetParticle().Initialize(img, beamStart + new Vector2((endLoc - beamStart.X) / 2, 0), depth, 300, new Vector2(0), true, Color.White, Color.White, endLoc - beamStart.X, endLoc - beamStart.X + jitter, true, new Vector2(0));
            // The second beam uses the next strip, wrapping 3 to 0, with the same size and
            // position, so the two strips overlap.
            img = beamImg[(beamIndex + 1) % 4];
            img.Width = (int)(endLoc - beamStart.X);
            ParticleManager.GetParticle().Initialize(img, beamStart + new Vector2((endLoc - beamStart.X)/2, 0), depth, 300, new Vector2(0), true, Color.White, Color.White, endLoc - beamStart.X, endLoc - beamStart.X + jitter, true, new Vector2(0));
        }
    }
}
