/*
 * An enemy that alternates walking and resting, has its manager create a bullet midway through
 * each rest, and reacts to explosion and normal damage. RunAI drives the cycle from runTimer and
 * restTimer: it walks for about 500 ms of elapsed time, then rests, calls SpawnEnemy once the rest
 * passes 500 ms, and walks again after the rest exceeds 1000 ms. While the front ally in its
 * column is less than 100 units away it stands still, but the walk timer keeps running.
 * InternalDamage reports how much normal damage counted; explosion and other damage types report
 * 0.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Renderer;
using Skeleton;

namespace Enemies
{
	public class BaddieSpawner : EnemyUnit
	{
		private SpriteImage particleImg;
		private SoundEffect expl;
		private EnemyManager m_manager;

		public BaddieSpawner(int i, EnemyManager manager):base(i, "outfits/enemies/tank/outfit", 600, 0.65f, manager, true)
		{
			particleImg = SpriteManager.GetImage("images/other/fireparticle");
			expl = SoundManager.GetSoundEffect("sounds/units/explode1");
			m_fSpeed = 200;
			m_manager = manager;
		}

		public override int Type()
		{
			return 7;
		}

		private int atkTimer = 0;
		private int runTimer = 0;
		private int restTimer = 0;
		public void SpawnEnemy()
		{
			// The bullet is created in this unit's row, 30 left of and 60 above the character's
			// world position.
			m_manager.CreateBullet(m_iRow, m_character.WorldPosition + new Vector2(-30, -60));
		}

		public override float InternalDamage(int damageType, float damageAmount)
		{
			if (damageType == (int)eDamageTypes.DAMAGE_EXPLOSION)//Like an anti-tank attack
			{
				m_fGoalFloatPosition = -1;// instant death
			}
			if (damageType == (int)eDamageTypes.DAMAGE_NORMAL)
			{
				if (m_fHealth <= 0)
				{
					m_fDeathTime = -1;
					SoundManager.AddSoundToPlay(expl, 0.2f, 0, 0);
					for (int a = 0; a < 10; a++)
					{

						// Random angle over a full turn in radians; its sine and cosine give a
						// unit direction, scaled to a speed of 50 to 130.
						float rand = SceneRenderer.GetRand(0, 6.2832f);
						ParticleManager.GetParticle().Initialize(particleImg,
																 this.Position - new Vector2(0,50),
																 -1,
																 (int)SceneRenderer.GetRand(300, 500),
																 SceneRenderer.GetRand(50, 130) * new Vector2((float)Math.Sin(rand),(float)Math.Cos(rand)),
																 true,
																 Color.Red,
																 Color.White,
																 10,
																 80,
																 true,
																 new Vector2(0, 0));
					}
				}

				if (m_fHealth < 0)
				{
					// Reports only the part of the hit that health covered: 80 damage with health
					// at -30 reports 50, and never less than 0.
					return Math.Max(0, damageAmount + m_fHealth);
				}
				return damageAmount;
			}
			return 0;
		}

		public override void InternalDraw(TimeTracker gameTime)
		{
		}

		public override void RunAI(TimeTracker gameTime, Player.AllyManager manager, int column)
		{
			if (!IsFloating())
			{
				Player.AllyUnit frontUnit = manager.GetFrontUnit(column, Position.X);
				if (restTimer == 0 && runTimer < 500)
				{
					runTimer += gameTime.ElapsedMilli;
					if(atkTimer > 0)
					{
						atkTimer = 0;
						m_character.SetAnimation(1, 200);
					}
					if(frontUnit == null || Position.X - frontUnit.Position.X >= 100)
					{
						WalkForward(gameTime);
					}
				}
				else
				{
					if(runTimer >= 500)
					{
						restTimer += gameTime.ElapsedMilli;
						runTimer = 0;
					}
					else
					{
						int lastRestTimer = restTimer;
						restTimer += gameTime.ElapsedMilli;

						// Comparing the timer before and after this frame's step fires the spawn
						// exactly once per rest, whatever the frame length.
						if(lastRestTimer < 500 && restTimer >= 500)
						{
							SpawnEnemy();
						}
						if (restTimer > 1000)
						{
							restTimer = 0;
						}
					}
				}
			}
		}
	}
}
