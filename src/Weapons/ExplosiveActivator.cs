/*
 * Fires an ExplosiveShard from the firer's joint 23 and plays a launch sound. The shard is not
 * kept here; it registers itself with the enemy manager when constructed. The Weapon base times
 * the recharge, which is 1200 ms.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Renderer;
using Enemies;
using Player;

namespace Weapons
{
    public class ExplosiveActivator : Weapon
    {
        SoundEffect launch;

        public ExplosiveActivator(EnemyManager e, int index)
            : base (e, 1200, index)
        {
            launch = SoundManager.GetSoundEffect("sounds/units/launch2");
        }

        public override void FireAction(AllyUnit firer, Vector2 startLoc, float groundHeight, int verticalIndex, float pitchMod, float scoreMod)
        {
            SoundManager.AddSoundToPlay(launch, 0.3f, 0.0f, verticalIndex * 50);

            Vector2 fireStart = firer.GetJointPosition(23);

            // No reference is stored: the shard's constructor adds it to the enemy manager, which
            // holds it from then on.
            new ExplosiveShard(firer, fireStart, m_enemyManager, verticalIndex, scoreMod);
        }
    }
}
