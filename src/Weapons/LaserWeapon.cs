/*
 * Fires an instant beam along one of five lanes. It damages the nearest enemy that GetFrontEnemy
 * returns for the lane and bursts particles there. It then stretches a three-part beam sprite from
 * the firer's joint 23 to that enemy or to the right screen edge. Each lane's beam lives in
 * beamSpr and is reused: FireAction makes it fully visible, and WeaponDraw draws and fades it each
 * frame until its head alpha reaches 0.
 */
using PrototypeDefense;
using Player;
using Enemies;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Renderer;
using MathTools;

namespace Weapons
{
	public class LaserWeapon : Weapon
	{
		SoundEffect laser;
		SpriteImage particleImg;
		/// <summary>
		/// For each lane, [0] is the head, [1] is a one-pixel-wide body stretched to fill the gap,
		/// and [2] is the tail; verticalIndex must be 0 to 4.
		/// </summary>
		RenderSprite[,] beamSpr;
		public LaserWeapon(EnemyManager e, int index)
			: base(e, 1, index)
		{
			laser = SoundManager.GetSoundEffect("sounds/units/laser1");
			particleImg = SpriteManager.GetImage("images/units/allyPieces1", new Rectangle(602, 893, 128, 28));

			beamSpr = new RenderSprite[5, 3];
			for (int i = 0; i < 5; i++)
			{
				// Lane depths step by 200 before the divisor, e.g. lane 0 at -1650 and lane 4 at
				// -850.
				float depth = (-1700 + i * 200 + 50)/Game1.DepthDivisor;
				beamSpr[i, 0] = SpriteManager.GetSprite("images/weapons/bluebeam", new Rectangle(0, 0, 182, 163), new Vector2(0, 0), depth);
				beamSpr[i, 0].Alpha = 0;
				beamSpr[i, 1] = SpriteManager.GetSprite("images/weapons/bluebeambody", new Rectangle(0, 0, 1, 163), new Vector2(0, 0), depth);
				beamSpr[i, 1].Alpha = 0;
				beamSpr[i, 2] = SpriteManager.GetSprite("images/weapons/bluebeam", new Rectangle(182, 0, 122, 163), new Vector2(0, 0), depth);
				beamSpr[i, 2].Alpha = 0;
			}
		}

		public override void FireAction(AllyUnit firer, Vector2 startLoc, float groundHeight, int verticalIndex, float pitchMod, float scoreMod)
		{
			SoundManager.AddSoundToPlay(laser, 0.5f, 1, verticalIndex * 50);

			//If there's an enemy, get it
			EnemyUnit frontEnemy = m_enemyManager.GetFrontEnemy(verticalIndex, startLoc.X, false);

			// With no enemy, the beam runs to the right screen edge.
			float maxRightExtent = SceneRenderer.GetScreenDim().X;
			Vector2 jointPos = firer.GetJointPosition(23);

			if (frontEnemy != null)
			{
				maxRightExtent = frontEnemy.Position.X;
				// The value Damage returns, scaled by scoreMod, is the amount that gets
				// registered.
				float damageDealt = frontEnemy.Damage((int)eDamageTypes.DAMAGE_NORMAL, 34);
				frontEnemy.InternalLaserDamage(34);

				Game1.RegisterDamage(damageDealt * scoreMod);

				//Burst particles
				for (int i = 0; i < 10; i++)
				{
					// Velocities point left, 260 to 520 in x with up to ±390 in y, and each
					// particle's rotation follows its velocity.
					Vector2 vel = 1.3f * new Vector2(-SceneRenderer.GetRand(200, 400), SceneRenderer.GetRand(-300, 300));
					float rot = VectorTools.GetAngleFromVector(vel);
					Vector2 partPos = new Vector2(frontEnemy.Position.X, jointPos.Y);
					ParticleManager.GetParticle().Initialize(particleImg, partPos, -1,
																(int)SceneRenderer.GetRand(700, 900),
																vel, true, Color.White, Color.White, 30, 30, true, new Vector2(0, 100), rot, 0);
				}
			}
			if (frontEnemy != null)
			{
				maxRightExtent = frontEnemy.Position.X;
			}

			//Point 1 - Left of Beam
			Vector2 point1 = jointPos - new Vector2(72 - beamSpr[verticalIndex, 0].GetSpriteImage().Width / 2, 0);

			//Point 2 - Right of Beam
			Vector2 point2 = new Vector2(maxRightExtent - beamSpr[verticalIndex, 2].GetSpriteImage().Width / 2 + 63, jointPos.Y);


			//Calculate middle Stretch distance
			float stretchLength = point2.X - beamSpr[verticalIndex, 2].GetSpriteImage().Width / 2 - (point1.X + beamSpr[verticalIndex, 0].GetSpriteImage().Width / 2);
			// If the images are 182 and 122 wide like their source rectangles, then point1.X =
			// joint + 19, point2.X = maxRightExtent + 2 and stretchLength = maxRightExtent - joint
			// - 169. The body sits centred in that gap.
			Vector2 middlePoint = point2 - new Vector2(beamSpr[verticalIndex, 2].GetSpriteImage().Width / 2 + stretchLength / 2, 0);
			if (stretchLength > 0)
			{

				//Set sprite Scales and positions
				beamSpr[verticalIndex, 0].SurfaceScale = new Vector2(beamSpr[verticalIndex, 0].GetSpriteImage().Width, beamSpr[verticalIndex, 0].GetSpriteImage().Height);
				beamSpr[verticalIndex, 2].SurfaceScale = new Vector2(beamSpr[verticalIndex, 2].GetSpriteImage().Width, beamSpr[verticalIndex, 2].GetSpriteImage().Height);

				beamSpr[verticalIndex, 1].SurfaceScale = new Vector2(stretchLength, beamSpr[verticalIndex, 1].SurfaceScale.Y);

				beamSpr[verticalIndex, 0].Position = point1;
				beamSpr[verticalIndex, 1].Position = middlePoint;
				beamSpr[verticalIndex, 2].Position = point2;

				beamSpr[verticalIndex, 0].Alpha = 1;
				beamSpr[verticalIndex, 1].Alpha = 1;
				beamSpr[verticalIndex, 2].Alpha = 1;
			}
			else
			{
				// The gap is too short for a body, so only the head and tail show. The head width
				// is (distance / 0.5559211) - 122, with the scaled distance floored at 130 so the
				// head is at least 8 wide. For example, a distance of 50 gives 89.9, raised to
				// 130, so the head is 8 wide and point2 lies 65 right of point1.
				float shortLength = (maxRightExtent - jointPos.X) / 0.5559211f;
				if (shortLength < 130)
					shortLength = 130;
				float backLength = shortLength - 122;
				beamSpr[verticalIndex, 0].SurfaceScale = new Vector2(backLength, beamSpr[verticalIndex, 0].SurfaceScale.Y);
				beamSpr[verticalIndex, 2].SurfaceScale = new Vector2(beamSpr[verticalIndex, 2].GetSpriteImage().Width, beamSpr[verticalIndex, 2].GetSpriteImage().Height);

				point1 = new Vector2(jointPos.X + beamSpr[verticalIndex, 0].SurfaceScale.X * 0.23684211f, jointPos.Y);
				point2 = point1 + new Vector2(beamSpr[verticalIndex, 0].SurfaceScale.X / 2 + beamSpr[verticalIndex, 2].SurfaceScale.X / 2, 0);

				beamSpr[verticalIndex, 0].Position = point1;
				beamSpr[verticalIndex, 2].Position = point2;

				beamSpr[verticalIndex, 0].Alpha = 1;
				beamSpr[verticalIndex, 1].Alpha = 0;
				beamSpr[verticalIndex, 2].Alpha = 1;
			}


			// Shards are activated from the firing X to 50 past the beam's end.
			m_enemyManager.ActivateShards(verticalIndex, startLoc.X, maxRightExtent + 50);
		}

		public override void WeaponDraw(TimeTracker gameTime)
		{
			for (int i = 0; i < 5; i++)
			{
				if (beamSpr[i, 0].Alpha > 0)
				{
					beamSpr[i, 0].Draw(gameTime);
					if (beamSpr[i, 1].Alpha > 0)
					{
						beamSpr[i, 1].Draw(gameTime);
					}
					beamSpr[i, 2].Draw(gameTime);
				}
				// Alpha drops by FractionOfSecond each call; when the head reaches 0, all three
				// pieces are zeroed together so the lane resets as one.
				beamSpr[i, 0].Alpha -= gameTime.FractionOfSecond;
				beamSpr[i, 1].Alpha -= gameTime.FractionOfSecond;
				beamSpr[i, 2].Alpha -= gameTime.FractionOfSecond;
				if (beamSpr[i, 0].Alpha <= 0)
				{
					beamSpr[i, 0].Alpha = 0;
					beamSpr[i, 1].Alpha = 0;
					beamSpr[i, 2].Alpha = 0;
				}

			}
		}
	}
}
