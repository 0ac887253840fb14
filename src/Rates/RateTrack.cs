/*
 * Update reads the MP3 play position, moves to the next pattern once that position passes the
 * current pattern's end time, and after the last pattern wraps to the pattern that holds the
 * position mapped into the loop section. GetNext and GetTransitionAhead forward to whichever
 * pattern is current, so they reflect the index set by the latest Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rates
{
    /// <summary>
    /// Maps the music play position to a beat pattern. Each pattern runs until its end time.
    /// AddPattern must be called in rising end-time order, and at least once before Update or
    /// EndTime is used.
    /// </summary>
    class RateTrack
    {
        List<RatePattern> m_patterns;
        List<int> m_endTimes;
        int m_iTime;
        int m_iIndex;
        int m_iLoopStartTime;

        public RateTrack()
        {
            m_iTime = 0;
            m_iLoopStartTime = 0;
            m_iIndex = 0;
            m_endTimes = new List<int>();
            m_patterns = new List<RatePattern>();
        }

        public int LoopTime
        {
            get
            {
                return m_iLoopStartTime;
            }

            set
            {
                m_iLoopStartTime = value;
            }
        }

        public int EndTime
        {
            get
            {
                return m_endTimes.Last();
            }
        }


        public void AddPattern(RatePattern pattern, int endTime)
        {
            m_patterns.Add(pattern);
            m_endTimes.Add(endTime);
        }

        public void Update()
        {
            m_iTime = MusicPlayer.Mp3MusicPlayer.PlayPosition();
            if (m_iTime > m_endTimes[m_iIndex])
            {
                m_iIndex++;
                if (m_iIndex >= m_endTimes.Count)
                {
                    m_iIndex = 0;

                    m_iTime -= m_endTimes.Last();
                    m_iTime += m_iLoopStartTime;

                    // The overshoot past the last end time is shifted to start at LoopTime; e.g.
                    // end times 1000, 2000, 3000 with LoopTime 1500 and position 3100 give 1600
                    // and index 1. The search never goes past the last index.
                    while (m_iIndex < m_endTimes.Count - 1 && m_iTime > m_endTimes[m_iIndex])
                        m_iIndex++;
                }
            }
        }

        public int GetNext()
        {
            return m_patterns[m_iIndex].GetNext();
        }

        public int GetTransitionAhead(int i)
        {
            return m_patterns[m_iIndex].GetTransitionAhead(i);
        }
    }
}
