/*
 * Plays a chain of tunes against one shared millisecond clock. Three parallel lists hold each
 * tune, its start time and its duration. Play seeks to a starting time and then calls Update,
 * which moves the clock forward. Update passes the elapsed time to the current tune, trimmed at
 * that tune's end. It starts the first tune once its start is reached, and it moves the index on
 * to each later tune whose start has passed, starting it part-way in.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MusicPlayer
{
    class Path
    {
        int m_iTime;
        List<Tune> m_tunes;
        List<int> m_tuneStartTime;
        List<int> m_tuneDuration;
        int m_iIndex;
        bool m_bPlayedFirst;

        public Path()
        {
            m_bPlayedFirst = false;
            m_tunes = new List<Tune>();
            m_tuneStartTime = new List<int>();
            m_tuneDuration = new List<int>();
            m_iIndex = 0;
        }

        /// <summary>
        /// The three lists are filled separately, but Update reads all of them with the same index,
        /// so the data is expected to give equal counts.
        /// </summary>
        public Path(ImportData.MusicPathImportData data)
        {
            m_bPlayedFirst = false;
            m_tunes = new List<Tune>();
            m_tuneStartTime = new List<int>();
            m_tuneDuration = new List<int>();
            m_iIndex = 0;

            foreach (int duration in data.Durations)
            {
                m_tuneDuration.Add(duration);
            }

            foreach (int startTime in data.StartTimes)
            {
                m_tuneStartTime.Add(startTime);
            }

            foreach (var tuneData in data.Tunes)
            {
                m_tunes.Add(new Tune(tuneData));
            }
        }

        /// <summary>
        /// Moves the index to the last tune whose start time is at or before startPoint. It then
        /// calls Update with offset - startPoint, so the clock ends at offset: startPoint 5000 with
        /// offset 5200 sets the clock to 5000 and then adds 200. Resetting m_bPlayedFirst lets the
        /// current tune be started again.
        /// </summary>
        public void Play(int startPoint, int offset)
        {
            m_bPlayedFirst = false;
            m_iTime = startPoint;
            m_iIndex = 0;
            while (m_iIndex + 1 < m_tuneStartTime.Count && m_iTime >= m_tuneStartTime[m_iIndex + 1])
            {
                ++m_iIndex;
            }

            Update(offset - startPoint);
        }

        public void AddTune(Tune t, int startTime, int duration)
        {
            m_tunes.Add(t);
            m_tuneStartTime.Add(startTime);
            m_tuneDuration.Add(duration);
        }

        public void Update(int elapsedMilli)
        {
            m_iTime += elapsedMilli;

            // timePast stays negative while the clock is inside the current tune's window, and
            // becomes zero or more once the tune's end is reached.
            int timePast = m_iTime - (m_tuneStartTime[m_iIndex] + m_tuneDuration[m_iIndex]);
            if (m_iTime >= m_tuneStartTime[m_iIndex] && timePast < 0)
            {
                m_tunes[m_iIndex].Update(elapsedMilli);
            }
            else if (timePast >= 0 && timePast - elapsedMilli < 0)
            {
                m_tunes[m_iIndex].Update(elapsedMilli - timePast);
            }

            // Starts the current tune once, offset by how far the clock has already gone past its
            // start time.
            if (!m_bPlayedFirst && m_iIndex < m_tuneStartTime.Count && m_iTime >= m_tuneStartTime[m_iIndex])
            {
                m_tunes[m_iIndex].Play(m_iTime - m_tuneStartTime[m_iIndex]);
                m_bPlayedFirst = true;
            }
            // A loop rather than an if, so a single large step that crosses several start times
            // starts each of those tunes in turn.
            while (m_iIndex + 1 < m_tuneStartTime.Count && m_iTime >= m_tuneStartTime[m_iIndex + 1])
            {
                ++m_iIndex;
                m_tunes[m_iIndex].Play(m_iTime - m_tuneStartTime[m_iIndex]);
            }
        }
    }
}
