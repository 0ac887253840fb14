/*
 * Keeps beat timing for a level: each Update reads the music play position, compares it with the
 * next transition time from a RateTrack, and moves to the following transition once the current
 * one is passed by more than the forgiveness window. Around each transition it computes a scale
 * pulse that other code reads through GetScale, and it forwards marks and drawing to a
 * RateVisualizer. The scale sits in a static field, so every instance shares it and ResetScale
 * sets it back to 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;


namespace Rates
{
    public class RateManager
    {
        private const int visualizerWidth = 750;
        private int m_iTransitionTime;
        /// <summary>
        /// Forgiveness window in ms around a transition; the import constructor raises it to 160
        /// for the drum controller.
        /// </summary>
        private int m_iForgiveness = 100;

        private int m_iCurTimer;
        private int m_iLastTimer;
        private RateTrack m_rateTrack;
        private RateVisualizer m_visualizer;

        /// <summary>
        /// Play position the current interval is measured from: the end of the previous
        /// transition's window.
        /// </summary>
        private int m_iNewZeroTime;
        private bool m_bJustMarked;

        static float m_fLastScale;

        SoundEffect failClick;

        public RateManager(Song s)
        {
            if (ControlManager.ControllerType() == ControllerTypes.CONT_XBOXDRUM)
            {
                m_iForgiveness = 100;
            }
            
            m_iNewZeroTime = 0;
            
            m_rateTrack = new RateTrack();
            

            TransitionTime = NextTransitionTime();
            m_iCurTimer = 0;
            m_iLastTimer = 0;

            m_visualizer = new RateVisualizer(visualizerWidth, this);

            m_bJustMarked = false;

            failClick = SoundManager.GetSoundEffect("sounds/click");
        }

        public RateManager(ImportData.RateImportData data)
        {
            if (ControlManager.ControllerType() == ControllerTypes.CONT_XBOXDRUM)
            {
                m_iForgiveness = 160;
            }
            
            m_rateTrack = new RateTrack();

            m_rateTrack.LoopTime = data.LoopStart;

            List<int> beatTimes = new List<int>();

            // Adds one pattern per entry in data.Patterns, paired with the end time at the same
            // index, so EndTimes needs at least as many entries.
            for (int i = 0; i < data.Patterns.Count(); i++)
            {
                beatTimes.Clear();
                foreach (ImportData.RateBeatImportData beat in data.Patterns[i])
                {
                    beatTimes.Add(beat.Time);
                }
                    m_rateTrack.AddPattern(new RatePattern(beatTimes), data.EndTimes[i]);
            }


            TransitionTime = NextTransitionTime();
            m_iCurTimer = 0;
            m_iLastTimer = 0;

            m_visualizer = new RateVisualizer(visualizerWidth,this);

            m_bJustMarked = false;

            failClick = SoundManager.GetSoundEffect("sounds/click");
        }

        public static void ResetScale()
        {
            m_fLastScale = 1.0f;
        }
        
        /// <summary>
        /// The transition only advances once play position exceeds transition plus forgiveness:
        /// with transition 2000 and forgiveness 100 it moves on after 2100, which becomes the new
        /// zero time. m_bJustMarked is cleared at the end, so IsJustMarked reports a mark made
        /// since the last Update.
        /// </summary>
        public void Update(TimeTracker gameTime)
        {
            m_rateTrack.Update();
            m_visualizer.Update(gameTime);
            m_iLastTimer = m_iCurTimer;
            m_iCurTimer = MusicPlayer.Mp3MusicPlayer.PlayPosition();

            if (m_iCurTimer > m_iTransitionTime + m_iForgiveness)
            {
                m_iNewZeroTime = m_iTransitionTime + m_iForgiveness;
                TransitionTime = NextTransitionTime();
                m_visualizer.Unmark();
            }

            RecalcScale();
            m_bJustMarked = false;
        }
        public void EscapeUpdate(TimeTracker gameTime)
        {
            m_visualizer.EscapeUpdate(gameTime);
        }
        public void Draw(TimeTracker gameTime)
        {
            m_visualizer.Draw(gameTime);
        }

        /// <summary>
        /// Sets the just-marked flag only when the visualizer was not already marked, and plays the
        /// fail click every time.
        /// </summary>
        public void MarkFail()
        {
            if (!m_visualizer.IsMarked())
                m_bJustMarked = true;
            m_visualizer.MarkFail();
            SoundManager.AddSoundToPlay(failClick, 1.0f, 0f, 0);
        }

        public void Mark()
        {
            if (!m_visualizer.IsMarked())
                m_bJustMarked = true;
            m_visualizer.Mark();
        }

        public bool IsMarked()
        {
            return m_visualizer.IsMarked();
        }

        public bool IsJustMarked()
        {
            return m_bJustMarked;
        }

        public int NextTransitionTime()
        {
            return m_rateTrack.GetNext();
        }

        /// <summary>
        /// Rearranged, this is CurTimer &gt; TransitionTime − ForgivenessTime: with forgiveness 100
        /// it turns true 100 ms before a transition and stays true until Update moves to the next
        /// one.
        /// </summary>
        public bool InRange()
        {
            return (TransitionTime + ForgivenessTime - CurTimer) < ForgivenessTime * 2;
        }

        /// <summary>
        /// True on the frame the timer crosses a fraction of the current interval: with zero time
        /// 0, transition 1000 and 0.5, the cross point is 500, so going from 490 to 510 returns
        /// true.
        /// </summary>
        public bool JustPassed(float proportionalPos)
        {
            float crossPoint = (TransitionTime - m_iNewZeroTime) * proportionalPos;
            if (m_iLastTimer - m_iNewZeroTime <= crossPoint &&
                m_iCurTimer - m_iNewZeroTime > crossPoint)
                return true;
            return false;
        }

        /// <summary>
        /// Scale peaks at about 1.143 (1 + 100/700) at the transition, rising over the 100 ms
        /// before it and falling over the 100 ms after; 30 ms either side gives 1.1. The third
        /// branch has an empty range whenever forgiveness is 100 or more. In the first 100 ms of
        /// play a scale left above 1 shrinks toward 1, e.g. 1.1 at 50 ms becomes 1.05.
        /// </summary>
        public void RecalcScale()
        {
            
            int timeTo = TransitionTime - CurTimer;
            int timeIn = TimeIn;
            

            float scale = 1.0f;

            if (timeTo < 100 && timeTo > 0)
                scale = 1.0f + (100 - timeTo) / (700.0f);
            else if (timeTo < 100 && timeTo >= -100)
                scale = 1.0f + (100 + timeTo) / (700.0f);
            else if (timeIn < 100 - ForgivenessTime && timeIn >= 0)
                scale = 1.0f + (100 - (timeIn + ForgivenessTime)) / (700.0f);
            
            
            if (m_iCurTimer < 100 && m_iCurTimer >= 0 && m_fLastScale > 1.0f)
            {
                scale = 1f + (m_fLastScale - 1.0f) * ((100 - m_iCurTimer) / 100f);
            }

            m_fLastScale = scale;
        }

        public float GetScale()
        {
            return m_fLastScale;
        }

        public int TransitionTime
        {
            get { return m_iTransitionTime; }
            set { m_iTransitionTime = value; }
        }

        public int TransitionToIndex(int i)
        {
            return m_rateTrack.GetTransitionAhead(i);
        }


        public int EndTime
        {
            get { return m_rateTrack.EndTime; }
        }

        public int CurTimer
        {
            get { return m_iCurTimer; }
            set { m_iCurTimer = value; }
        }

        public int TimeIn
        {
            get { return m_iCurTimer - m_iNewZeroTime; }
        }
        public int ZeroTime
        {
            get { return m_iNewZeroTime; }
        }

        public int ForgivenessTime
        {
            get { return m_iForgiveness; }
            set { m_iForgiveness = value; }
        }
    }
}
