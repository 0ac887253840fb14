/*
 * Drives an enemy that moves in bursts, walking for roughly one period and then resting for
 * roughly one, where a period is 1000 / m_fSpeedModifier ms. Once an ally ahead is closer than 100
 * units it attacks. Arriving while runTimer is positive lands an immediate 12-damage hit, and the
 * regular cycle of 21 damage per period follows. runTimer, restTimer and atkTimer together record
 * which phase the unit is in.
 */
using System;
using Renderer;
using Microsoft.Xna.Framework;
using Player;
using PrototypeDefense;

namespace Enemies
{
    public class Bull : EnemyUnit
    {
        int atkTimer;

        int runTimer;
        int restTimer;

        public Bull(int i, EnemyManager manager)
            : base(i, "outfits/enemies/bull/outfit", 120, 0.65f, manager, true)
        {
            m_fSpeed = 500;
        }

        public override int Type()
        {
            return 3;
        }

        public override void InternalDraw(TimeTracker gameTime)
        {

        }

        public override void Initialize()
        {
            // A random start of -200 to 200 ms staggers units; a negative value lengthens the
            // first run, e.g. -150 gives about 1150 ms at modifier 1.
            runTimer = (int)SceneRenderer.GetRand(-200, 200);
        }

        public override void RunAI(TimeTracker gameTime, AllyManager manager, int column)
        {
            if (IsFloating())
                return;
            AllyUnit frontUnit = manager.GetFrontUnit(column, Position.X);
            if (frontUnit != null && Position.X - frontUnit.Position.X < 100)
            {
                // Contact while runTimer is positive counts as arriving mid-run; zeroing both
                // timers sends later frames to the regular attack branch, whose first frame starts
                // the attack animation.
                if (runTimer > 0)
                {
                    runTimer = 0;
                    atkTimer = 0;
                    frontUnit.Damage(12, this);
                }
                else
                {
                    if (atkTimer == 0)
                    {
                        m_character.SetAnimation(2, 200);
                    }
                    atkTimer += gameTime.ElapsedMilli;

                    if (atkTimer > (1000 / m_fSpeedModifier))
                    {
                        atkTimer -= (int)(1000 / m_fSpeedModifier);
                        frontUnit.Damage(21, this);
                    }
                }
            }
            else
            {
                //Run around a bit
                if (restTimer == 0 && runTimer < (1000 / m_fSpeedModifier))
                {

                    runTimer += gameTime.ElapsedMilli;
                    if (atkTimer > 0)
                    {
                        atkTimer = 0;
                        m_character.SetAnimation(1, 200);
                    }

                    WalkForward(gameTime);
                }
                else if (runTimer >= (1000 / m_fSpeedModifier))
                {
                    restTimer += gameTime.ElapsedMilli;
                    runTimer = 0;
                }
                else
                {
                    restTimer += gameTime.ElapsedMilli;
                    // The rest ends once it passes one period; restTimer returns to 0 and running
                    // resumes.
                    if (restTimer > (1000 / m_fSpeedModifier))
                    {
                        restTimer = 0;
                    }

                }

            }
        }
    }
}
