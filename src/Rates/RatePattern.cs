/*
 * Hands out delay values from a fixed list in a repeating cycle. GetNext returns the current value
 * and wraps to the start after the last one, while GetTransitionAhead peeks without advancing.
 */
using System.Collections.Generic;
using System.Linq;

namespace Rates
{
    class RatePattern
    {
        List<int> m_lDelayTimes;
        int m_iIndex;

        public RatePattern(List<int> delayValues)
        {
            m_lDelayTimes = delayValues;
            m_iIndex = 0;
        }
        public void Reset()
        {
            m_iIndex = 0;
        }
       
        public int GetNext()
        {
            int ret = m_lDelayTimes[m_iIndex];
            m_iIndex++;
            if (m_iIndex >= m_lDelayTimes.Count)
            {
                m_iIndex = 0;
            }
            return ret;
        }
        public int GetTransitionAhead(int i)
        {
            // An ahead count of 1 gives what GetNext would return next; no wrap is done, so
            // reaching past the end returns -1.
            if (m_iIndex + i - 1 >= 0 && m_iIndex + i - 1< m_lDelayTimes.Count)
            {
                    return m_lDelayTimes[m_iIndex + i - 1];
            }
            return -1;
        }
    }
}
