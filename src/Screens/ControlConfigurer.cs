/*
 * Runs a timing calibration screen. After A is pressed, the next Update starts the song and the
 * test; from then on Update advances the RateManager, and HandleInput scores each press against
 * its timing window. Accepted presses store how far before TransitionTime they came, and Draw
 * shows the average of those offsets for windows past 3300.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ImportData;
using Renderer;
using Rates;
using PrototypeDefense;

namespace Screens
{
	public class ControlConfigurer : Screen
	{
        RenderSprite m_bg;
        RateManager m_rateManager;
        int m_iAttackIndex;
        int m_iLastIndex;
        List<int> m_lDistList;
        /// <summary>
        /// Paired index by index with m_lDistList, holding each accepted press's TransitionTime.
        /// </summary>
        List<int> m_lTimeList;
        bool startedTest;
        bool startMusic;
		public ControlConfigurer() : base (false, false, false)
		{
            m_lDistList = new List<int>(100);
            m_lTimeList = new List<int>(100);
            m_iAttackIndex = -1;
            m_iLastIndex = -1;
            startedTest = false;
            startMusic = false;
            SceneRenderer.GetContentManager().Load<Song>("music/configurerMusic");
            m_bg = SpriteManager.GetSprite("images/backdrops/bg", SceneRenderer.GetScreenDim() / 2, -10);
            m_rateManager = new RateManager(SceneRenderer.GetContentManager().Load<RateImportData>("music/configurer"));
            // Tolerance used by the late-press check in HandleInput.
            m_rateManager.ForgivenessTime = 200;
            System.GC.Collect();
		}

        public override void HandleInput(TimeTracker gameTime)
        {
            // Pressing A only sets startMusic, and Update turns it into startedTest on its next
            // call. Input is ignored in between.
            if (!startedTest && !startMusic)
            {
                if (ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.A))
                {
                    startMusic = true;
                    return;
                }
            }
            else if (startedTest)
            {
                int keyIndex = ControlManager.GetControlKeyIndex(ControlManager.ActiveMenuIndex);

                // The rollover runs before judging. Unlike the ally controls, there is no weapon
                // check and no late-press ratio here.
                if (m_rateManager.JustPassed(0))
                {
                    m_iLastIndex = m_iAttackIndex;
                    m_iAttackIndex = -1;
                }
                if (keyIndex >= 0)
                {
                    if (m_iAttackIndex >= 0)
                    {
                        m_iAttackIndex = 999;
                        m_rateManager.MarkFail();
                    }
                    else if (m_rateManager.InRange())
                    {
                        m_iAttackIndex = keyIndex;
                        if (m_iAttackIndex < 4)
                        {
                            // Example: TransitionTime 4000 and CurTimer 3950 store 50; both lists
                            // always grow together.
                            m_lDistList.Add(m_rateManager.TransitionTime - m_rateManager.CurTimer);
                            m_lTimeList.Add(m_rateManager.TransitionTime);
                            m_rateManager.Mark();
                        }
                        else
                        {
                            m_rateManager.MarkFail();
                        }
                    }
                    else if (m_iLastIndex >= 0 || m_rateManager.TimeIn > m_rateManager.ForgivenessTime)
                    {
                        m_iAttackIndex = 999;
                        m_rateManager.MarkFail();
                    }
                }
            }
        }

		public override void Draw(TimeTracker gameTime)
		{
            m_bg.Draw(gameTime);
            int numDraws = 0;
            float distAvg = 0;
            for (int i = 0; i < m_lDistList.Count; ++i)
            {
                // Only presses whose TransitionTime is above 3300 are averaged; offsets of 50 and
                // -10 would show 20.
                if (m_lTimeList[i] > 3300)
                {
                    distAvg += m_lDistList[i];
                    ++numDraws;
                }
            }
            // With no counted presses the average is shown as 0.
            if (numDraws > 0)
                distAvg /= numDraws;
            SceneRenderer.DrawString(fonts.Clean, distAvg.ToString(), SceneRenderer.GetScreenDim() / 2, Color.White);
		}

        public override void Update(TimeTracker gameTime)
        {
            if (!startedTest && startMusic)
            {
                MusicPlayer.Mp3MusicPlayer.Initialize("music/configurerMusic", false, true);
                MusicPlayer.Mp3MusicPlayer.FadeIn();
                startMusic = false;
                startedTest = true;
            }

            else if (startedTest)
            {
                m_rateManager.Update(gameTime);
            }
        }
	}
}
