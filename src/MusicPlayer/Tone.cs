/*
 * Holds a sound effect with a fixed volume and pitch and queues it through SoundManager on each
 * Play call, with zero as the last argument.
 */
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Renderer;

namespace MusicPlayer
{
    class Tone
    {
        SoundEffect m_sound;
        float m_fVolume;
        float m_fPitch;

        public Tone(SoundEffect sound, float volume, float pitch)
        {
            m_sound = sound;
            m_fVolume = volume;
            m_fPitch = pitch;
        }
        public void Play()
        {
            SoundManager.AddSoundToPlay(this.m_sound, this.m_fVolume, this.m_fPitch, 0);
        }
    }
}
