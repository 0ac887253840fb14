/*
 * A timed shooting level in which allies armed with four lasers destroy target spots; each
 * destroyed spot is counted and replaced, and when time runs out the count is compared with the
 * needed score to push a fail or award screen. Phases sit in parallel lists indexed by
 * m_iModeIndex: AddPhase appends one entry to each, and the constructor adds just the first.
 * Update runs the cutscene and targets, then, while no cutscene waits for input, counts down the
 * control delay and updates allies and enemies. OnRegainFocus acts on the string left by a screen
 * popped above.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Renderer;
using Player;
using Enemies;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;
using ImportData;
using Cutscene;
using Rates;
using Skeleton;
using PrototypeDefense;

namespace Screens
{
	public class MineFieldGame : Screen
	{
		/// <summary>
		/// Per-phase lists share one index, m_iModeIndex; AddPhase appends to all five together so
		/// they stay the same length.
		/// </summary>
		List<int> m_lControlStartTimes;
		List<EnemyManager> m_lEnemyManagers;
		List<Cutscene.Cutscene> m_lCutscenes;
		List<RateManager> m_lRateManagers;
		int m_iModeIndex;

		AllyManager m_allyManager;
		AllyControlManager m_control;
		RenderSprite m_bg;

		bool m_bEndingLevel;
		int m_iLevelNum;
		private bool m_bTutorialDestroyed;

		List<String> m_lSongs;
		/// <summary>
		/// Target spots are updated and drawn by this screen, and the same list is handed to each
		/// phase's enemy manager.
		/// </summary>
		List<EnemyUnit> m_targets;

		string numDestroyed;
		/// <summary>
		/// Destroyed targets so far; numDestroyed holds its text, so the drawn score string is
		/// rebuilt only when the count changes.
		/// </summary>
		int m_iTargetsHit;
		private bool m_bIsLatest;
		private int m_iNeededScore;

		public MineFieldGame(int level, String startCutscene, String startMusic, string startRate, int controlStartTime, bool startPlayMusic, bool latestLevel, int neededScore)
				: base(false, false, false)
		{
			m_iNeededScore = neededScore;
			m_bIsLatest = latestLevel;
			m_iTargetsHit = 0;
			numDestroyed = "0";
			m_targets = new List<EnemyUnit>();
			m_bTutorialDestroyed = false;
			m_iLevelNum = level;
			m_bEndingLevel = false;
			m_iModeIndex = 0;
			m_lControlStartTimes = new List<int>();
			m_lEnemyManagers = new List<EnemyManager>();
			m_lCutscenes = new List<Cutscene.Cutscene>();
			m_lRateManagers = new List<RateManager>();
			m_lSongs = new List<String>();

			SceneRenderer.GetContentManager().Load<Microsoft.Xna.Framework.Media.Song>(startMusic);
			AddPhase(startCutscene, startMusic, startRate, controlStartTime);


			m_bg = SpriteManager.GetSprite("images/backdrops/bg", SceneRenderer.GetScreenDim() / 2, -10);

			m_control = new AllyControlManager();
			m_allyManager = new AllyManager(m_control, true, false);
			m_lEnemyManagers[m_iModeIndex].SetAllyManager(m_allyManager, m_targets);
			m_allyManager.SetEnemyManager(m_lEnemyManagers[m_iModeIndex]);
			List<WeaponTypes> weaps = new List<WeaponTypes>();
			weaps.Add(WeaponTypes.WEAP_LASER);
			weaps.Add(WeaponTypes.WEAP_LASER);
			weaps.Add(WeaponTypes.WEAP_LASER);
			weaps.Add(WeaponTypes.WEAP_LASER);
			m_allyManager.SetWeapons(weaps, 0);

			m_allyManager.SetRateManager(m_lRateManagers[m_iModeIndex]);
			m_lEnemyManagers[m_iModeIndex].SetRateManager(m_lRateManagers[m_iModeIndex]);


			System.GC.Collect();

			if (startPlayMusic)
			{
				MusicPlayer.Mp3MusicPlayer.Initialize(m_lSongs[m_iModeIndex], false, true);
				MusicPlayer.Mp3MusicPlayer.FadeIn();
			}
			else
			{
				MusicPlayer.Mp3MusicPlayer.FadeOut();
			}

			// Four targets, one per row 0 to 3, each at a random x between 300 and the screen
			// width.
			m_targets.Add(new TargetSpot(0, m_lEnemyManagers[m_iModeIndex], SceneRenderer.GetRand(300, SceneRenderer.GetScreenDim().X)));
			m_targets.Last().Initialize();
			m_targets.Add(new TargetSpot(1, m_lEnemyManagers[m_iModeIndex], SceneRenderer.GetRand(300, SceneRenderer.GetScreenDim().X)));
			m_targets.Last().Initialize();
			m_targets.Add(new TargetSpot(2, m_lEnemyManagers[m_iModeIndex], SceneRenderer.GetRand(300, SceneRenderer.GetScreenDim().X)));
			m_targets.Last().Initialize();
			m_targets.Add(new TargetSpot(3, m_lEnemyManagers[m_iModeIndex], SceneRenderer.GetRand(300, SceneRenderer.GetScreenDim().X)));
			m_targets.Last().Initialize();
		}


		public void AddPhase(String cutscene, String music, string rates, int controlStartTime)
		{
			m_lCutscenes.Add(CharacterResourceManager.LoadCutscene(cutscene));
			m_lEnemyManagers.Add(new EnemyManager());
			m_lRateManagers.Add(new RateManager(SceneRenderer.GetContentManager().Load<RateImportData>(rates)));
			m_lSongs.Add(music);
			m_lControlStartTimes.Add(controlStartTime);
		}

		public override void Draw(TimeTracker gameTime)
		{
			m_lCutscenes[m_iModeIndex].Draw(gameTime);
			m_bg.Draw(gameTime);
			m_lEnemyManagers[m_iModeIndex].Draw(gameTime);
			m_allyManager.Draw(gameTime);
			m_control.Draw(gameTime);
			SceneRenderer.DrawString(fonts.SCORE_FONT, numDestroyed, SceneRenderer.GetScreenDim() / 2 - new Vector2(10, 150), Color.White);
			SceneRenderer.DrawString(fonts.SCORE_FONT, m_iNeededScore.ToString(), SceneRenderer.GetScreenDim() / 2 - new Vector2(10, 100), Color.White);
			// Seconds left, from the current phase's rate manager timers in milliseconds.
			float time = (m_lRateManagers[m_iModeIndex].EndTime - m_lRateManagers[m_iModeIndex].CurTimer) / 1000f;
			if (time < 10 && time > 0)
			{
				// Pulses the countdown: alpha swings between 0.2 and 0.8 of 255; at 9.6 s left the
				// angle is 1.6 rad, the sine is near 1, and alpha is about 204.
				float intensity = 0.5f + 0.3f * (float)Math.Sin((10 - time) * 4);
				Color col = Color.Red;
				col.A = (byte)(intensity * 255);
				// Casting truncates, so 9.6 s shows as 9.
				SceneRenderer.DrawString(fonts.SCORE_FONT, ((int)time).ToString(), SceneRenderer.GetScreenDim() / 2 - new Vector2(10, 200), col);
			}
			foreach (EnemyUnit eu in m_targets)
			{
				eu.Draw(gameTime);
			}
		}

		public override void HandleInput(TimeTracker gameTime)
		{
			// Pauses when Start is pressed, or whenever the active controller is disconnected and
			// no keyboard is present.
			if (ControlManager.PressedStart(ControlManager.ActiveMenuIndex) || (!ControlManager.ControlConn(ControlManager.ActiveMenuIndex) && !ControlManager.HasKeyboard))
			{
				MusicPlayer.Mp3MusicPlayer.Pause();
				new PauseScreen();
			}

			m_lCutscenes[m_iModeIndex].HandleInput(gameTime);
			// Ally input waits until the cutscene stops waiting; control input also waits for the
			// phase's control delay to reach zero.
			if (!m_lCutscenes[m_iModeIndex].IsWaitingInput())
			{
				if (m_lControlStartTimes[m_iModeIndex] <= 0)
				{
					m_control.HandleInput(gameTime, m_allyManager.Weapons);
				}
				m_allyManager.HandleInput(gameTime);
			}
		}

		public override void Update(TimeTracker gameTime)
		{
			float time = (m_lRateManagers[m_iModeIndex].EndTime - m_lRateManagers[m_iModeIndex].CurTimer) / 1000f;
			// The result depends on time alone: completing the last phase with time left only
			// resets animations here.
			if (m_lEnemyManagers[m_iModeIndex].Completed || time <= 0)
			{
					if (m_iModeIndex >= m_lEnemyManagers.Count() - 1 || time <= 0)
					{
						m_allyManager.ResetAnims();
						// Only while this is the top screen: a FailScreen above keeps updating it,
						// and no second result may be pushed over that one.
						if (time <= 0 && Game1.PeekScreen() == this)//if time has run out - check whether enough targets were hit
						{
							// A tie passes: needing 5 with 5 hits gives the award.
							if (m_iNeededScore > m_iTargetsHit)
							{
								m_bEndingLevel = true;
								new FailScreen(m_iLevelNum, m_bIsLatest);
							}
							else
								new AwardScreen(new Vector2(-390, -50), "You fought back the evil menace of aliens, freaks who blew themselves up, bull-men,\nand small yet surprisingly frustrating blobs. The earth is safe again thanks to you!\nBut for how long? Can peace truly last? Only time will tell.\n\nTo be continued...", "", "outfits/others/commander/outfit", true, m_iLevelNum, -1, 3, m_bIsLatest, true, false, 0, 0);
						}
					}
			}

			// Pausing and resetting happen once, on the frame the cutscene starts waiting for
			// input.
			bool wasWaiting = m_lCutscenes[m_iModeIndex].IsWaitingInput();
			m_lCutscenes[m_iModeIndex].Update(gameTime);
			if (!wasWaiting && m_lCutscenes[m_iModeIndex].IsWaitingInput() != wasWaiting)
			{
				m_allyManager.ResetAnims();
				MusicPlayer.Mp3MusicPlayer.Pause();
			}

			// Removal happens after the loop because the list cannot change while it is
			// enumerated; at most one target is replaced per frame, and any other removable one
			// stays and is caught on a later frame while it still reports Removeable.
			EnemyUnit toRemove = null;
			foreach (EnemyUnit eu in m_targets)
			{
				eu.Update(gameTime, m_allyManager, eu.Row);
				if (eu.Removeable)
				{
					toRemove = eu;
				}
			}
			if (toRemove != null)
			{
				m_targets.Remove(toRemove);
				// The replacement keeps the removed target's row and gets a new random x.
				m_targets.Add(new TargetSpot(toRemove.Row, m_lEnemyManagers[m_iModeIndex], SceneRenderer.GetRand(300, SceneRenderer.GetScreenDim().X)));
				m_targets.Last().Initialize();
				m_iTargetsHit++;
				numDestroyed = m_iTargetsHit.ToString();
				toRemove = null;
			}


			if (!m_lCutscenes[m_iModeIndex].IsWaitingInput())
			{
				if (!m_lEnemyManagers[m_iModeIndex].Completed && !m_lEnemyManagers[m_iModeIndex].EnemyEscaped)
				{
					if (m_lControlStartTimes[m_iModeIndex] <= 0)
					{
						m_control.Update(gameTime);
					}
					else
					{
						// During the control delay, only EscapeUpdate runs on the controls.
						m_lControlStartTimes[m_iModeIndex] -= gameTime.ElapsedMilli;

						m_control.EscapeUpdate(gameTime);

						if (m_lControlStartTimes[m_iModeIndex] <= 0)//if this put the control time to zero
						{
							// When the delay reaches zero, the rate manager is attached to allies
							// and enemies again and the phase's song starts.
							m_allyManager.SetRateManager(m_lRateManagers[m_iModeIndex]);
							m_lEnemyManagers[m_iModeIndex].SetRateManager(m_lRateManagers[m_iModeIndex]);
							MusicPlayer.Mp3MusicPlayer.Initialize(m_lSongs[m_iModeIndex], false, true);
							MusicPlayer.Mp3MusicPlayer.FadeIn();
						}
						else if (m_iLevelNum == 0 && m_lControlStartTimes[m_iModeIndex] < 2000 && !m_bTutorialDestroyed && m_iModeIndex == 2)//if allowed to destroy and about to start control
						{
							// Only in level 0, phase 2, in the last 2000 ms of the delay, and once
							// per screen: every ally in row 3 takes 200 damage and bursts into ten
							// particles.
							m_bTutorialDestroyed = true;

							List<AllyUnit> rowUnits = m_allyManager.GetRowUnits(3);
							SpriteImage particleSprite = SpriteManager.GetImage("images/controls/weaponCharge");
							foreach (AllyUnit au in rowUnits)
							{
								au.Damage(200, null);
								for (int j = 0; j < 10; j++)
								{
									float randDistance = SceneRenderer.GetRand(100, 300);
									float dir = SceneRenderer.GetRand(0, 6.2832f);
									ParticleManager.GetParticle().Initialize(particleSprite,
																			 au.Position - new Vector2(0, 50),
																			 0.8f,
																			 1000,
																			 randDistance * new Vector2((float)Math.Sin(dir), (float)Math.Cos(dir)),
																			 true,
																			 Color.White,
																			 Color.White,
																			 50,
																			 100);
								}
							}
						}
					}
				}
				else
				{
					// m_bEndingLevel lets the fail screen and the fade-out happen only once.
					if (!m_bEndingLevel)
					{
						if (m_lEnemyManagers[m_iModeIndex].EnemyEscaped)
						{
							m_bEndingLevel = true;
							MusicPlayer.Mp3MusicPlayer.FadeOut();
							m_allyManager.ResetAnims();
							new FailScreen(m_iLevelNum, m_bIsLatest);
						}

						if (m_lEnemyManagers[m_iModeIndex].Completed && m_iModeIndex >= m_lEnemyManagers.Count() - 1)
						{
							m_bEndingLevel = true;
							MusicPlayer.Mp3MusicPlayer.FadeOut();
						}
					}
					m_control.EscapeUpdate(gameTime);
					if (m_lEnemyManagers[m_iModeIndex].Completed && m_iModeIndex < m_lEnemyManagers.Count() - 1)
					{
						// Moving to the next phase rewires the allies and the new enemy manager;
						// its rate manager is attached by the countdown branch above when that
						// phase's control delay runs out.
						m_iModeIndex++;
						m_lEnemyManagers[m_iModeIndex].SetAllyManager(m_allyManager, m_targets);
						m_allyManager.SetEnemyManager(m_lEnemyManagers[m_iModeIndex]);
					}
				}

				m_allyManager.Update(gameTime);
				m_lEnemyManagers[m_iModeIndex].Update(gameTime);
			}
			else
			{
				// While a cutscene waits, the music fades, and the controls get EscapeUpdate only
				// if the control delay is still running.
				MusicPlayer.Mp3MusicPlayer.FadeOut();
				if (m_lControlStartTimes[m_iModeIndex] > 0)
				{
					m_control.EscapeUpdate(gameTime);
				}
			}
		}

		public override void OnRegainFocus(string applicatorInfo)
		{
			// In level 0 an award leaves the screen open and sets the level to -1; other levels
			// pop with "WonRoundContinue". Exit, Restart and LostRestart are passed down
			// unchanged, and any other string resumes the music.
			if (applicatorInfo.Equals("GotAward"))
			{

				if (m_iLevelNum == 0)
				{
					m_iLevelNum = -1;
				}
				else
					Game1.PopScreen("WonRoundContinue");
			}
			else if (applicatorInfo.Equals("Exit"))
			{
				Game1.PopScreen("Exit");
			}
			else if (applicatorInfo.Equals("Restart"))
			{
				Game1.PopScreen("Restart");
			}
			else if (applicatorInfo.Equals("LostRestart"))
			{
				Game1.PopScreen("LostRestart");
			}
			else
				MusicPlayer.Mp3MusicPlayer.Unpause();
		}

	}
}
