using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace Renderer
{
    public static class SoundManager
    {
        public static void Initialize(ContentManager content) { }
        public static void Update(TimeTracker gameTime) { }
        public static SoundEffect GetSoundEffect(string name) { return null; }
        public static void AddSoundToPlay(SoundEffect sound, float volume) { }
        public static void AddSoundToPlay(SoundEffect sound, float volume, float pitch) { }
        public static void AddSoundToPlay(SoundEffect sound, float volume, float pitch, int delayMs) { }
    }
}
