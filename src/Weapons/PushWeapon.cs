/*
 * Hits the enemies nearest the left in the firing lane, skipping bullets. FireAction sorts the
 * lane's enemies by X, keeps the five with the lowest X, and gives each a type 1 hit whose amount
 * is the screen width plus 50 more for each earlier enemy; the damage each hit returns, times
 * scoreMod, is registered with the game.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Enemies;
using Player;
using Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Weapons
{
    class PushWeapon : Weapon
    {
        SoundEffect sound;

        public PushWeapon(EnemyManager e, int index) : base(e, 6000, index)
        {
            sound = SoundManager.GetSoundEffect("sounds/units/telekenesis");
        }

        override public void FireAction(AllyUnit firer, Vector2 startLoc, float groundHeight, int verticalIndex, float pitchMod, float scoreMod)
        {
            m_iFireAnimTimer = 1000;
            List<EnemyUnit> enemies = m_enemyManager.AllEnemies(verticalIndex);
            List<EnemyUnit> orderedEnemy = new List<EnemyUnit>();
            //sort
            for (int i = 0; i < enemies.Count; i++)
            {
                // Insertion keeps orderedEnemy sorted by ascending X; an enemy whose place would
                // be past index 4 is dropped, since it can't be among the first five.
                if (!(enemies[i] is BulletEnemy))
                {
                    for (int j = 0; j < 5; j++)
                    {
                        if (j >= orderedEnemy.Count())
                        {
                            orderedEnemy.Add(enemies[i]);
                            break;
                        }
                        else if (enemies[i].Position.X < orderedEnemy[j].Position.X)
                        {
                            orderedEnemy.Insert(j, enemies[i]);
                            break;
                        }
                    }
                }
            }
            // The sound is delayed by 50 per lane index.
            SoundManager.AddSoundToPlay(sound, 0.5f, 1f, (verticalIndex) * 50);

            int offset = 0;

            for(int i = 0 ; i < Math.Min(5, orderedEnemy.Count); i++)
            {
                EnemyUnit enemy = orderedEnemy[i];
                // On a 1280-wide screen the amounts are 1280, 1330, 1380 and so on in X order.
                float damage = enemy.Damage(1, SceneRenderer.GetScreenDim().X + 50*offset);
                PrototypeDefense.Game1.RegisterDamage(damage*scoreMod);
                offset++;
            }
        }
    }
}
