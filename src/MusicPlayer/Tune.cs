/*
 * Plays a looping sequence of sound tones, firing each one once its scheduled time in milliseconds
 * has passed. Tones and their play points sit in two parallel lists matched by index, filled
 * either by AddTone or from imported data. The play points must be in ascending order, because
 * iteration stops at the first point not yet reached. Play resets the clock and starts playback,
 * Update advances it by the elapsed time while playing, and Iterate fires due tones and wraps back
 * to the loop point once the end time is passed.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Audio;

using ImportData;
using Renderer;

namespace MusicPlayer
{
    class Tune
    {

        int m_iLoopPoint;
        int m_iEndTime;

        List<Tone> m_tones;
        List<int> m_PlayPoint;

        int m_iCurTime;
        bool m_bPlay;
        int m_iIndex;

        public Tune(int endTime)
        {
            m_bPlay = false;
            m_iCurTime = 0;
            m_iLoopPoint = 0;
            EndTime = endTime;
            m_tones = new List<Tone>();
            m_PlayPoint = new List<int>();
            m_iIndex = 0;
        }
        /// <summary>
        /// The imported play points and tones are added separately, so the two counts must match
        /// for Iterate to find a tone for every point.
        /// </summary>
        public Tune(MusicTuneImportData data)
        {
            m_bPlay = false;
            m_iCurTime = 0;
            m_iLoopPoint = data.LoopPoint;
            EndTime = data.EndTime;
            m_tones = new List<Tone>();
            m_PlayPoint = new List<int>();
            m_iIndex = 0;
            
            foreach (int time in data.PlayPoints)
            {
                m_PlayPoint.Add(time);
            }

            SoundEffect newSound;
            foreach (MusicToneImportData tonedata in data.Tones)
            {
               // The tone's sound number is zero based while the sound asset names count from 1,
               // so sound 0 loads tone1.
               newSound = SoundManager.GetSoundEffect("sounds/musicTones/tone"
                   + (tonedata.Sound + 1));

                m_tones.Add(new Tone(newSound, tonedata.Volume, tonedata.Pitch));
            }

        }
        public void Play(int preOffsetTime)
        {
            m_iCurTime = 0;
            m_iIndex = 0;
            m_bPlay = true;
            // The pre-offset is applied at once as elapsed time, so tones scheduled before it fire
            // immediately.
            Iterate(preOffsetTime);
        }

        public void Update(int elapsedMilli)
        {
            if (m_bPlay)
            {
                Iterate(elapsedMilli);
            }
        }
        public void Iterate(int elapsedMilli)
        {
            m_iCurTime += elapsedMilli;
            while (m_iIndex < m_PlayPoint.Count() && m_PlayPoint[m_iIndex] < m_iCurTime)
            {
                m_tones[m_iIndex].Play();
                m_iIndex++;
            }
            if (m_iCurTime > m_iEndTime)
            {
                // Time that overshoots the end carries into the next loop, which starts at the loop
                // point. With EndTime 1000, loop point 200 and a current time of 1030, the next
                // pass starts at 230, after the tones before the loop point.
                int offsetTime = m_iCurTime - m_iEndTime;
                m_iCurTime = m_iLoopPoint;
                m_iIndex = m_PlayPoint.Count(p => p < m_iLoopPoint);

                // This recursion is unbounded when EndTime is not above the loop point.
                Iterate(offsetTime);
            }
        }

        public int EndTime
        {
            get
            {
                return m_iEndTime;
            }
            set
            {
                m_iEndTime = value;
            }
        }

        public int LoopPoint
        {
            get
            {
                return m_iLoopPoint;
            }
            set
            {
                m_iLoopPoint = value;
            }
        }

        public void AddTone(Tone t, int time)
        {
            m_tones.Add(t);
            m_PlayPoint.Add(time);
        }
    }
}
