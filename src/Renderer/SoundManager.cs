using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace Renderer
{
    /// <summary>
    /// Loads sound effects by asset name and plays queued ones once their delay has passed.
    /// </summary>
    public static class SoundManager
    {
        private class QueuedSound
        {
            public SoundEffect m_sound;
            public float m_fVolume;
            public float m_fPitch;
            public int m_iDelay;
        }

        private static ContentManager sm_content;
        private static List<QueuedSound> sm_lQueue;

        public static void Initialize(ContentManager content)
        {
            sm_content = content;
            sm_lQueue = new List<QueuedSound>();
        }

        /// <summary>
        /// Counts the queued sounds' delays down and plays those that reach zero.
        /// </summary>
        public static void Update(TimeTracker gameTime)
        {
            for (int i = sm_lQueue.Count - 1; i >= 0; i--)
            {
                QueuedSound q = sm_lQueue[i];
                q.m_iDelay -= gameTime.ElapsedMilli;
                if (q.m_iDelay <= 0)
                {
                    q.m_sound.Play(q.m_fVolume, q.m_fPitch, 0f);
                    sm_lQueue.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// The sound at "sounds/..."; the content manager loads each name once.
        /// </summary>
        public static SoundEffect GetSoundEffect(string name)
        {
            return sm_content.Load<SoundEffect>(name);
        }

        public static void AddSoundToPlay(SoundEffect sound, float volume)
        {
            AddSoundToPlay(sound, volume, 0f, 0);
        }

        public static void AddSoundToPlay(SoundEffect sound, float volume, float pitch)
        {
            AddSoundToPlay(sound, volume, pitch, 0);
        }

        /// <summary>
        /// Queues the sound at volume 0-1 and pitch -1 (an octave down) to 1 (an octave up), to play
        /// delayMs from now.
        /// </summary>
        public static void AddSoundToPlay(SoundEffect sound, float volume, float pitch, int delayMs)
        {
            QueuedSound q = new QueuedSound();
            q.m_sound = sound;
            q.m_fVolume = volume;
            q.m_fPitch = pitch;
            q.m_iDelay = delayMs;
            sm_lQueue.Add(q);
        }
    }
}
