/*
 * Fires a beam that hits every enemy in the firing lane with a type 3 call of amount 3000, and
 * shows a red beam across the lane starting at the firer's joint 23. Each of the five lanes has
 * its own beam sprite: FireAction sets that sprite to full alpha, and WeaponDraw draws every
 * visible beam and fades it out.
 */
using System.Collections.Generic;
using Enemies;
using Player;
using Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Weapons
{
   public class BlindWeapon : Weapon
    {
        SoundEffect laser;
        SpriteImage particleImg;
        RenderSprite[] beamSpr;

        public BlindWeapon(EnemyManager e, int index)
            : base(e, 800, index)
        {
            laser = SoundManager.GetSoundEffect("sounds/units/laser1");
            particleImg = SpriteManager.GetImage("images/units/allyPieces1", new Rectangle(602, 893, 128, 28));
            // One beam per lane, so verticalIndex must be 0 to 4.
            beamSpr = new RenderSprite[5];
            for(int i = 0 ; i < 5; i++)
            {
                // Lane depth is -3.46 + 0.1 * i, from -3.46 for lane 0 to -3.06 for lane 4.
                float depth = -3.55f + i*0.1f + 0.09f;
                beamSpr[i] = SpriteManager.GetSprite("images/weapons/redbeambody", new Rectangle(0, 0, 1280, 35), new Vector2(), depth);
                // Beams start invisible, so WeaponDraw skips them until a shot sets alpha to 1.
                beamSpr[i].Alpha = 0f;
            }
        }

        override public void FireAction(AllyUnit firer, Vector2 startLoc, float groundHeight, int verticalIndex, float pitchMod, float scoreMod)
        {
            List<EnemyUnit> enemies = m_enemyManager.AllEnemies(verticalIndex);

            Vector2 firerPos = firer.GetJointPosition(23);
            foreach (EnemyUnit e in enemies)
            {
                e.Damage(3, 3000);
            }
            
            //Create beam
            {
                float width = 1280;
                {
                    // The sprite is centred half a width to the right, so its left end sits on the
                    // firer's joint and it spans 1280 units ahead.
                    Vector2 pos = firerPos + new Vector2(width / 2, 0);
                    beamSpr[verticalIndex].GetSpriteImage().Width = width;
                    beamSpr[verticalIndex].SurfaceScale = new Vector2(width, beamSpr[verticalIndex].SurfaceScale.Y);
                    beamSpr[verticalIndex].Position = pos;
                    beamSpr[verticalIndex].Alpha = 1f;
                }
            }
        }

        override public void WeaponDraw(TimeTracker gameTime)
        {
            for (int i = 0; i < 5; i++)
            {
                if (beamSpr[i].Alpha > 0)
                {
                    beamSpr[i].Draw(gameTime);
                }
            
                // Alpha drops by the frame's fraction of a second, so a full beam fades in one
                // second and is then held at 0.
                beamSpr[i].Alpha -= gameTime.FractionOfSecond;
                if (beamSpr[i].Alpha <= 0)
                {
                    beamSpr[i].Alpha = 0;
                }
            }
        }
    }
}
