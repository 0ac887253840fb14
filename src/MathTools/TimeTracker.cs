using Microsoft.Xna.Framework;

namespace MathTools
{
    /// <summary>
    /// The time of one frame, advanced once a frame by Game1.
    /// </summary>
    public class TimeTracker
    {
        public int ElapsedMilli { get; private set; }
        public float FractionOfSecond { get; private set; }
        public GameTime GameTime { get; private set; }

        public TimeTracker()
        {
            GameTime = new GameTime();
        }

        public void Update(GameTime gameTime)
        {
            GameTime = gameTime;
            ElapsedMilli = (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            FractionOfSecond = (float)gameTime.ElapsedGameTime.TotalSeconds;
        }
    }
}
