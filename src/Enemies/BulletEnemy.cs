/*
 * A bullet that moves along its lane at speed 800 and cannot be harmed. When it reaches the front
 * ally in its column it deals 10 damage, divided by the ally's DamageModifier above difficulty 0,
 * bursts into red sparks, plays an explosion and marks itself dead. It also marks itself dead once
 * it passes X -100. Each InternalDamage call cancels float, slow and blind effects and refills
 * health, so no hit or effect on it lasts.
 */
using System;
using Renderer;
using Player;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;


namespace Enemies
{
    public class BulletEnemy : EnemyUnit
    {
        const float explodeDist = 400f;
        SoundEffect expl;
        SpriteImage particleImg;
        int atkTimer;

        public BulletEnemy(int i, Vector2 startPos, EnemyManager manager)
            : base(i, "outfits/enemies/bullet/outfit", 10000, .65f, manager, false)
        {
            particleImg = SpriteManager.GetImage("images/other/fireparticle");
            expl = SoundManager.GetSoundEffect("sounds/units/explode1");
            m_vGroundedPosition = startPos;
            m_fSpeed = 800f;
        }
        override public int Type()
        {
            return -1;
        }
        override public float InternalDamage(int damageType, float damageAmount)
        {
            // A goal float position of -1, zero slow and blind timers and health restored to 10000
            // undo the hit; returning 0 means no damage counts.
            m_fGoalFloatPosition = -1;
            m_iSlowTimer = 0;
            m_iBlindTimer = 0;
            m_fHealth = 10000f;
            return 0;
        }
        override public void InternalDraw(TimeTracker gameTime)
        {
            // Depth comes from the row: each row adds 200 to -1800 before the division, and the
            // extra -1 puts the bullet one step off that row's base value.
            m_character.Depth = (-1800 + this.m_iRow * 200 - 1) / PrototypeDefense.Game1.DepthDivisor;
        }
        override public bool Untouchable()
        {
            return true;
        }
        override public void RunAI(TimeTracker gameTime, AllyManager manager, int column)
        {
            if (!IsFloating())
            {

                //attack ally manager
                AllyUnit ally = manager.GetFrontUnit(column, Position.X + 30);
                //if close enough to ally, attack
                if (ally != null && Position.X - ally.Position.X < 10)
                {
                    //die
                    m_fHealth = -999f;
                    m_fDeathTime = -1;
                    int difficulty = PrototypeDefense.Game1.GetDifficulty();
                    if (difficulty == 0)
                    {
                        ally.Damage(10f, this);
                    }
                    else
                    {
                        // Above difficulty 0 the 10 is divided by the ally's modifier, so a
                        // modifier of 0.5 passes 20 and a modifier of 2 passes 5.
                        ally.Damage(10f/ally.DamageModifier(), this);
                    }

                    //sparks
                    for (int i = 0; i < 20; i++)
                    {
                        // Each of the 20 sparks gets a random direction, speed 25 to 100 and life
                        // 300 to 700 ms, and starts 50 units above the bullet, fading from red to
                        // white.
                        float rad = SceneRenderer.GetRand(0, (float)Math.PI * 2);
                        ParticleManager.GetParticle().Initialize(particleImg, Position- new Vector2(0,50), m_character.Depth,
                            (int)SceneRenderer.GetRand(300f, 700f), SceneRenderer.GetRand(25f, 100f) * new Vector2((float)Math.Sin(rad), (float)Math.Cos(rad)),
                            true, Color.Red, Color.White, 10, 50, true, new Vector2());
                    }
                    SoundManager.AddSoundToPlay(expl, .3f, 0, 0);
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
                // A bullet that missed every ally is removed once it is 100 units past the left
                // edge.
                if (Position.X < -100)
                {
                    //die
                    m_fHealth = -999f;
                    m_fDeathTime = -1;
                }

            }
        }
    }
}
