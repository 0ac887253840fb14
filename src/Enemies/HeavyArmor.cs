/*
 * An armored enemy with 700 health that, while not floating, walks forward until the front ally in
 * its column is within 100 units in X and then hits it for 35 damage at a fixed interval. RunAI
 * drives movement and attacks each frame, with atkTimer carrying the time toward the next hit
 * between frames.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Skeleton;
using Renderer;
using Player;

namespace Enemies
{
  class HeavyArmor : EnemyUnit
  {
    /*
     * Enemy: HeavyArmor
     * HP: 700
    */
    int atkTimer = 0;

    public HeavyArmor(int i, EnemyManager manager)
      : base(i, "outfits/enemies/armored/outfit", 700, 0.5f, manager, true)
    {
      m_fSpeed = 70.0f; //AI speed!
    }

    /*
     * Type 4 means HeavyArmor.
     */
    public override int Type()
    {
      return 4;
    }

    /// <summary>
    /// Only type 0 is returned as applied; type 1 also sets the float goal to -1, and other types
    /// give 0. With health below zero the overshoot is removed: health -20 and a 50 hit return 30.
    /// </summary>
    public override float InternalDamage(int damageType, float damageAmount)
    {
      //Called when there is any kind of melee or ability damage.

      if (damageType == 1)
      {
        m_fGoalFloatPosition = -1;
      }

      if (damageType == 0) //If we are being damaged physically...
      {
        if (m_fHealth < 0)
        {
          return Math.Max(0, damageAmount + m_fHealth);
        }
        else
        {
          return damageAmount;
        }
      }

      return 0;
    }

    public override void InternalDraw(TimeTracker gameTime)
    {
    }

    public override void RunAI(TimeTracker gameTime, AllyManager manager, int column)
    {
      if (!IsFloating())
      {
        AllyUnit a = manager.GetFrontUnit(column, Position.X);
        if (a != null && (Position.X - a.Position.X) < 100)
        {
          if (atkTimer == 0)
          {
            m_character.SetAnimation(2, 200);
          }
          atkTimer += gameTime.ElapsedMilli;

          // The interval is 1000 ms divided by the speed modifier, e.g. 500 ms at modifier 2;
          // subtracting keeps the leftover so hits stay evenly spaced.
          if (atkTimer > 1000 / m_fSpeedModifier)
          {
            atkTimer -= (int)(1000 / m_fSpeedModifier);
            a.Damage(35, this);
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
}
