/*
 * Drives an enemy that walks along its lane until the nearest ally ahead is closer than 100 units,
 * then stays and hits that ally for 30 damage each attack period; a floating unit does nothing.
 */
using System;
using PrototypeDefense;
using Microsoft.Xna.Framework;
using Renderer;
using Player;

namespace Enemies
{
	class BigAlien : EnemyUnit
	{
		int atkTimer;
		public BigAlien(int i, EnemyManager manager)
			: base(i, "outfits/enemies/bigAlien/outfit", 250, 0.7f, manager, true)
		{
		}

		public override int Type()
		{
			return 8;
		}

		public override void InternalDraw(TimeTracker gameTime)
		{
		}

		public override void RunAI(TimeTracker gameTime, AllyManager manager, int column)
		{
			if (IsFloating())
				return;
			AllyUnit frontUnit = manager.GetFrontUnit(column, Position.X);
			if (frontUnit != null && Position.X - frontUnit.Position.X < 100)
			{
				// A zero timer marks the first frame of an engagement, so the attack animation
				// starts once.
				if (atkTimer == 0)
				{
					m_character.SetAnimation(2, 200);
				}
				atkTimer += gameTime.ElapsedMilli;

				// The period is 1000 / m_fSpeedModifier ms, e.g. 500 ms at modifier 2; subtracting
				// instead of zeroing carries leftover time into the next hit.
				if (atkTimer > (1000 / m_fSpeedModifier))
				{
					atkTimer -= (int)(1000 / m_fSpeedModifier);
					frontUnit.Damage(30, this);
				}
			}
			else
			{
				if (atkTimer > 0)
				{
					atkTimer = 0;
					m_character.SetAnimation(1, 200);
				}
				WalkForward(gameTime);
			}
		}
	}
}
