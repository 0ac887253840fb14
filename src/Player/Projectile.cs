/*
 * Moves a sprite along a ballistic arc. Each Update shifts the sprite by the current velocity
 * scaled by the frame's fraction of a second and turns it to face that velocity. It then adds the
 * gravity pull to the vertical speed. Expired reports when the sprite has come down to its end
 * height, and subclasses may override both Update and Expired.
 */
#region using statements

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MathTools;

using Renderer;

#endregion

namespace Player
{
    public class Projectile
    {
        Vector2 m_vStartingPos;
        float m_fGravityPower;
        Vector2 m_vVelocity;

        int m_iType;

        protected RenderSprite m_spr;

        float m_fEndHeight;

        float m_fScoreMod;

        int m_iVerticalIndex;

        public Projectile(RenderSprite spr, Vector2 startingPosition, float endHeight, float grav, Vector2 startingVel, int type, float scoreMod, int verticalIndex)
        {
            m_iVerticalIndex = verticalIndex;
            m_fScoreMod = scoreMod;
            m_spr = spr;
            m_vStartingPos = startingPosition;
            m_vVelocity = startingVel;
            m_iType = type;
            m_fGravityPower = grav;
            m_fEndHeight = endHeight;

        }

        public int VerticalIndex
        {
            get { return m_iVerticalIndex; }
        }
        public float ScoreMod
        {
            get { return m_fScoreMod; }
        }
        public virtual void Update(TimeTracker gameTime)
        {
            // The move uses the velocity from before this frame's gravity is added. For example,
            // with velocity (300,0), gravity 200 and a half-second frame, the sprite moves (150,0)
            // and the velocity then becomes (300,100).
            m_spr.Position += m_vVelocity * gameTime.FractionOfSecond;
            m_spr.Rotation = VectorTools.GetAngleFromVector(m_vVelocity);

            m_vVelocity += new Vector2(0, m_fGravityPower) * gameTime.FractionOfSecond;
        }

        public void Draw(TimeTracker gameTime)
        {
            m_spr.Draw(gameTime);
        }

        public virtual bool Expired
        {
            // Both conditions are needed. A projectile that starts below its end height and is
            // still rising (negative Y speed) does not expire until it turns and falls.
            get { return m_spr.Position.Y >= m_fEndHeight && m_vVelocity.Y > 0; }
        }

        public Vector2 Position
        {
            get { return m_spr.Position; }
        }

        public int Type
        {
            get { return m_iType; }
        }

        public RenderSprite Sprite
        {
            get { return m_spr; }
            // Replacing the sprite changes what Update moves, what Draw renders and what Position
            // reports.
            set { m_spr = value; }
        }
    }
}
