using Microsoft.Xna.Framework;

namespace Renderer
{
    public static class ParticleManager
    {
        public static void Initialize() { }
        public static void Update(TimeTracker gameTime) { }
        public static void Draw(TimeTracker gameTime) { }
        public static Particle GetParticle() { return new Particle(); }
    }

    public class Particle
    {
        public void Initialize(SpriteImage image, Vector2 position, float depth, int lifeMs, Vector2 velocity, bool b,
            Color startColor, Color endColor, float startSize, float endSize)
        {
        }

        public void Initialize(SpriteImage image, Vector2 position, float depth, int lifeMs, Vector2 velocity, bool b,
            Color startColor, Color endColor, float startSize, float endSize, bool additive, Vector2 acceleration)
        {
        }

        public void Initialize(SpriteImage image, Vector2 position, float depth, int lifeMs, Vector2 velocity, bool b,
            Color startColor, Color endColor, float startSize, float endSize, bool additive, Vector2 acceleration,
            float rotation, float spin)
        {
        }
    }
}
