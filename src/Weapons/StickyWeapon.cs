/*
 * A weapon that lobs three charges per shot; each flies until it reports Expired, then shatters
 * into a smaller lying sprite. A lying charge with any enemy other than a BulletEnemy within 30
 * units is removed, and every enemy within 30 of any such charge, bullets included, takes 3000
 * sticky damage once that frame. The registered damage is scaled by the average score modifier of
 * the charges that stuck. Charges still present after 10000 ms on their own timer fade out.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Linq;
using Player;
using Skeleton;
using Renderer;
using Enemies;
using PrototypeDefense;

namespace Weapons
{
	class StickyWeapon : Weapon
	{
		private SoundEffect expl;
		private SoundEffect launch;

		/// <summary>
		/// Parallel lists: the timer at an index belongs to the projectile at that index, so adds
		/// and removals must happen in pairs.
		/// </summary>
		private List<Projectile> m_projectiles;
		private List<int> m_projectileTimers;
		private List<Projectile> removeList = new List<Projectile>();

		private SpriteImage particleImg;
		private SpriteImage particleImg2;
		/// <summary>
		/// Enemies hit this frame, gathered without duplicates, so an enemy near two charges is
		/// damaged once.
		/// </summary>
		private List<EnemyUnit> allunits = new List<EnemyUnit>();

		public StickyWeapon(EnemyManager e, int index)
			: base(e, 1500, index)
		{
			m_projectiles = new List<Projectile>();
			m_projectileTimers = new List<int>();
			expl = SoundManager.GetSoundEffect("sounds/units/shatter");
			launch = SoundManager.GetSoundEffect("sounds/units/launch1");

			particleImg = SpriteManager.GetImage("images/units/allyPieces1", new Rectangle(639, 940, 40, 30));
			particleImg2 = SpriteManager.GetImage("images/units/allyPieces1", new Rectangle(694, 944, 53, 24));
		}

		public override void UpdateWeapon(TimeTracker gameTime)
		{
			// Counts shatters this frame; each one's sound gets a last argument 50 larger than the
			// previous one (0, 50, 100).
			int iShatterCount = 0;
			removeList.Clear();
			allunits.Clear();
			float averageScoreMod = 0;
			int iAttachedCount = 0;
			for (int a = 0; a < m_projectiles.Count; a++)
			{
				Projectile projectile = m_projectiles[a];
				m_projectileTimers[a] = m_projectileTimers[a] + gameTime.ElapsedMilli;

				///////////////////////////////PROJECTILE DESPAWN///////////////////////////////
				if (m_projectileTimers[a] > 10000)//10 second despawn
				{
					// Checked before the update, so a charge despawns after 10000 ms whether
					// flying or lying, leaving a fading particle of its current sprite.
					removeList.Add(projectile);
					ParticleManager.GetParticle().Initialize(projectile.Sprite.GetSpriteImage(), projectile.Position, projectile.Sprite.Depth, 700, new Vector2(), true, Color.White, Color.White, projectile.Sprite.WidthScale, projectile.Sprite.WidthScale);
					continue;
				}

				///////////////////////////////PROJECTILE UPDATE///////////////////////////////
				if (!projectile.Expired)
				{
					// Flying charges cannot stick; the stick check below runs only for charges
					// that had already expired before this frame.
					projectile.Update(gameTime);
					if (projectile.Expired)
					{
						// broken
						for(int i=0; i < 4; i++)
						{
							ParticleManager.GetParticle().Initialize(particleImg2, projectile.Position, projectile.Sprite.Depth, 800,
							                                         new Vector2(-SceneRenderer.GetRand(-300, 300), SceneRenderer.GetRand(-50, -200)), true, Color.White,
																	 Color.White, 30, 50, false, new Vector2(0, 400), SceneRenderer.GetRand(0, 6.2832f), 0);
						}

						RenderSprite newSprite = SpriteManager.GetSprite("images/units/allyPieces1", new Rectangle(601, 824, 122, 45), projectile.Sprite.Position, projectile.Sprite.Depth);
						// The lying sprite is drawn at half width.
						newSprite.WidthScale = newSprite.WidthScale / 2;
						projectile.Sprite = newSprite;
						SoundManager.AddSoundToPlay(expl, 0.1f, 0, iShatterCount * 50);
						iShatterCount++;
					}
					continue;
				}

				///////////////////////////////PROJECTILE STICk///////////////////////////////
				List<EnemyUnit> units = m_enemyManager.EnemiesInRange(projectile.Position, 30);
				bool attached = false;
				// Bullets never trigger a charge, but once another enemy does, every unit in range
				// is collected, bullets included.
				foreach (EnemyUnit eu in units)
					if (!(eu is BulletEnemy))
						attached = true;

				if (attached)
				{
					averageScoreMod += projectile.ScoreMod;
					iAttachedCount++;

					for(int i=0; i < 10; i++)
					{
						ParticleManager.GetParticle().Initialize(particleImg, projectile.Position, projectile.Sprite.Depth, (int)SceneRenderer.GetRand(200, 600), new Vector2(-SceneRenderer.GetRand(-100, 100), SceneRenderer.GetRand(-50, -300)),
						                                         true, Color.White,
																 Color.White, 25, 30, false, new Vector2(0, 400), SceneRenderer.GetRand(0, 6.2832f), 0);
					}

					removeList.Add(projectile);

					foreach (EnemyUnit eu in units)
					{
						if(!allunits.Contains(eu))
						{
							allunits.Add(eu);
						}
					}
				}//////////////////////////////PROJECTILE STICK END///////////////////////////////
			}
			// Averages the score modifier over the charges that stuck this frame. With none it is
			// 0/0, but then no unit is damaged below.
			averageScoreMod /= iAttachedCount;

			// With charges of score modifier 1 and 2 stuck this frame the average is 1.5, so a
			// returned damage of 3000 registers 4500.
			foreach (EnemyUnit eu in allunits)
			{
				float damage = eu.Damage((int)eDamageTypes.DAMAGE_STICKY, 3000);
				Game1.RegisterDamage(damage * averageScoreMod);
			}

			// remove expired projectiles
			foreach (Projectile pr in removeList)
			{
				// The timer is removed first because IndexOf needs the projectile still in the
				// list.
				m_projectileTimers.RemoveAt(m_projectiles.IndexOf(pr));
				m_projectiles.Remove(pr);
			}
		}

		public override void WeaponDraw(TimeTracker gameTime)
		{
			foreach (Projectile pr in m_projectiles)
			{
				pr.Draw(gameTime);
			}
		}

		public override void FireAction(AllyUnit firer, Vector2 startLoc, float groundHeight, int verticalIndex, float pitchMod, float scoreMod)
		{
			// Depth by row: verticalIndex 2 gives -1700 + 400 + 56 = -1244, plus 0 to 5, divided
			// by DepthDivisor; the loop below overwrites it.
			float depth = (-1700 + verticalIndex * 200 + 56 + SceneRenderer.GetRand(0, 5)) / Game1.DepthDivisor;

			Vector2 firePosition = firer.GetJointPosition(23);
			SoundManager.AddSoundToPlay(launch, 0.3f, 0, verticalIndex * 50);
			// The three charges share a start point and a vertical speed of -300, but get
			// horizontal speeds of 140, 110 and 170, each plus 0 to 25.
			m_projectiles.Add(new Projectile(SpriteManager.GetSprite("images/units/allyPieces1", new Rectangle(81, 990, 53, 26), firePosition, depth), firePosition, groundHeight, 200f, new Vector2(140 + SceneRenderer.GetRand(0, 25), -300), (int)eWeaponMods.Mod_Normal, scoreMod, verticalIndex));

			m_projectiles.Add(new Projectile(SpriteManager.GetSprite("images/units/allyPieces1", new Rectangle(81, 990, 53, 26), firePosition, depth), firePosition, groundHeight, 200f, new Vector2(110 + SceneRenderer.GetRand(0, 25), -300), (int)eWeaponMods.Mod_Normal, scoreMod, verticalIndex));

			m_projectiles.Add(new Projectile(SpriteManager.GetSprite("images/units/allyPieces1", new Rectangle(81, 990, 53, 26), firePosition, depth), firePosition, groundHeight, 200f, new Vector2(170 + SceneRenderer.GetRand(0, 25), -300), (int)eWeaponMods.Mod_Normal, scoreMod, verticalIndex));

			// One timer per new charge keeps both lists in step.
			m_projectileTimers.Add(0);
			m_projectileTimers.Add(0);
			m_projectileTimers.Add(0);

			float countd = m_projectiles.Count();
			for (int a = 0; a < countd; a++)
			{
				// Restamps every live charge, old ones included, with an offset of 5 × a / count;
				// with 6 charges the fourth gets 2.5, so no two charges in a row share a depth.
				m_projectiles[a].Sprite.Depth = (-1700 + m_projectiles[a].VerticalIndex * 200 + 56 + 5 * ((float)a / (countd))) / Game1.DepthDivisor;
			}
		}
	}
}
