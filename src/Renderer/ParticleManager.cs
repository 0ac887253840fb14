using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Renderer
{
    /// <summary>
    /// A pool of particles: GetParticle hands out one that is not alive, Update moves the living ones
    /// and Draw queues them through SpriteManager.
    /// </summary>
    public static class ParticleManager
    {
        private static List<Particle> sm_lParticles = new List<Particle>();

        public static void Initialize()
        {
            sm_lParticles.Clear();
        }

        public static void Update(TimeTracker gameTime)
        {
            foreach (Particle p in sm_lParticles)
            {
                if (p.Alive)
                {
                    p.Update(gameTime);
                }
            }
        }

        public static void Draw(TimeTracker gameTime)
        {
            foreach (Particle p in sm_lParticles)
            {
                if (p.Alive)
                {
                    p.Draw(gameTime);
                }
            }
        }

        /// <summary>
        /// A particle that is not alive, for the caller to Initialize; the pool grows when all are.
        /// </summary>
        public static Particle GetParticle()
        {
            foreach (Particle p in sm_lParticles)
            {
                if (!p.Alive)
                {
                    return p;
                }
            }
            sm_lParticles.Add(new Particle());
            return sm_lParticles[sm_lParticles.Count - 1];
        }
    }

    /// <summary>
    /// An image that flies for its life time while its colour and drawn width (px, the image's aspect
    /// kept) go from their start to their end values.
    /// </summary>
    public class Particle
    {
        private RenderSprite m_spr;
        private Vector2 m_vPosition;
        private Vector2 m_vVelocity;
        private Vector2 m_vAcceleration;
        private int m_iLife;
        private int m_iAge;
        private bool m_bFade;
        private Color m_startColor;
        private Color m_endColor;
        private float m_fStartSize;
        private float m_fEndSize;
        private float m_fSpin;

        internal bool Alive { get; private set; }

        /// <summary>
        /// Velocity in px/s. Every caller passes true for fade, which makes the particle fade out over
        /// its life.
        /// </summary>
        public void Initialize(SpriteImage image, Vector2 position, float depth, int lifeMs, Vector2 velocity, bool fade,
            Color startColor, Color endColor, float startSize, float endSize)
        {
            Initialize(image, position, depth, lifeMs, velocity, fade, startColor, endColor, startSize, endSize, false, Vector2.Zero, 0, 0);
        }

        /// <summary>
        /// Acceleration in px/s2.
        /// </summary>
        public void Initialize(SpriteImage image, Vector2 position, float depth, int lifeMs, Vector2 velocity, bool fade,
            Color startColor, Color endColor, float startSize, float endSize, bool additive, Vector2 acceleration)
        {
            Initialize(image, position, depth, lifeMs, velocity, fade, startColor, endColor, startSize, endSize, additive, acceleration, 0, 0);
        }

        /// <summary>
        /// Rotation in radians, spin in radians per second.
        /// </summary>
        public void Initialize(SpriteImage image, Vector2 position, float depth, int lifeMs, Vector2 velocity, bool fade,
            Color startColor, Color endColor, float startSize, float endSize, bool additive, Vector2 acceleration,
            float rotation, float spin)
        {
            // The image is copied, so a caller cropping it again later leaves this particle as it was.
            m_spr = new RenderSprite(image.Copy());
            m_spr.Depth = depth;
            m_spr.BlendAdditive = additive;
            m_spr.Rotation = rotation;
            m_vPosition = position;
            m_vVelocity = velocity;
            m_vAcceleration = acceleration;
            m_iLife = lifeMs;
            m_iAge = 0;
            m_bFade = fade;
            m_startColor = startColor;
            m_endColor = endColor;
            m_fStartSize = startSize;
            m_fEndSize = endSize;
            m_fSpin = spin;
            Alive = true;
        }

        internal void Update(TimeTracker gameTime)
        {
            m_iAge += gameTime.ElapsedMilli;
            if (m_iAge >= m_iLife)
            {
                Alive = false;
                return;
            }
            m_vPosition += m_vVelocity * gameTime.FractionOfSecond;
            m_vVelocity += m_vAcceleration * gameTime.FractionOfSecond;
            m_spr.Rotation += m_fSpin * gameTime.FractionOfSecond;
        }

        internal void Draw(TimeTracker gameTime)
        {
            float fLife = (float)m_iAge / m_iLife;
            m_spr.Position = m_vPosition;
            m_spr.Color = Color.Lerp(m_startColor, m_endColor, fLife);
            m_spr.Alpha = m_bFade ? 1f - fLife : 1f;
            m_spr.WidthScale = MathHelper.Lerp(m_fStartSize, m_fEndSize, fLife);
            m_spr.Draw(gameTime);
        }
    }
}
