/*
 * Builds a projectile with no gravity that moves straight sideways at 300 per second. Its
 * constructor registers it with the enemy manager. Once Attach is called, Update stops the
 * ballistic motion and pins the shard to the enemy instead, 20 to the left of the enemy's X and at
 * a fixed vertical offset. Since its vertical speed stays zero, the inherited Expired never
 * becomes true.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using MathTools;
using Renderer;
using Enemies;
using Player;

namespace Weapons
{
    public class ExplosiveShard : Projectile
    {
        EnemyManager m_eManager;
        EnemyUnit m_attached;

        float verticalOffset;

        /// <summary>
        /// Depth is derived from the firer's vertical row plus a random 0 to 1 offset, so shards in
        /// the same row get slightly different depths.
        /// </summary>
        public ExplosiveShard(AllyUnit firer, Vector2 start, EnemyManager e, int index, float scoreMod)
            : base(SpriteManager.GetSprite("images/units/allyPieces1", new Rectangle(520, 929, 80, 80), start, (-1700 + firer.VerticalPosition * 200 + 52 + SceneRenderer.GetRand(0f, 1f)) / PrototypeDefense.Game1.DepthDivisor),
            start, 2000, 0, new Vector2(300, 0), 2, scoreMod, index)
        {
            e.AddShard(this, index);
            m_eManager = e;
            m_attached = null;
        }

        public void Attach(EnemyUnit e)
        {
            if (m_attached == null)
            {
                // The offset is measured only on the first attach, against the enemy's Position.
                // Later attaches keep that first offset even when the enemy changes.
                verticalOffset = e.Position.Y - m_spr.Position.Y;
            }
            m_attached = e;
        }

        public EnemyUnit Owner
        {
            get { return m_attached; }
        }

        public override void Update(TimeTracker gameTime)
        {
            if (m_attached != null)
            {
                // Placed against the enemy's CostumePosition rather than its Position, using the
                // offset measured at attach time.
                m_spr.Position = new Vector2(m_attached.Position.X - 20, m_attached.CostumePosition.Y - verticalOffset);
            }
            else
            {
                base.Update(gameTime);
            }
            // Runs whether the shard is attached or free, so the sprite's own update continues
            // after the shard stops flying.
            m_spr.Update(gameTime);
        }

    }
}
