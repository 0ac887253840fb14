/*
 * Drives one enemy on the field. EnemyUnit keeps its health, lane, status timers and a grounded
 * position. Each Update layers a float lift over that position and ticks the slow and blind
 * timers. It then either runs the subclass RunAI or, once health reaches zero, plays the death
 * animation and counts down until Removeable. Other code harms a unit through Damage, whose
 * integer type picks health loss, a float toward a goal X, a slow or a blind, and whose return
 * value comes from the overridable InternalDamage. ResetState readies a unit for reuse in another
 * lane.
 */
using System;
using System.Linq;
using Skeleton;
using Microsoft.Xna.Framework;
using Renderer;
using PrototypeDefense;
using Player;

namespace Enemies
{
    //Artificial Intelligence!
    //this denotes one individual character on the field
    public abstract class EnemyUnit
    {
        /// <summary>
        /// Horizontal drift in world units per second applied to the grounded position while
        /// floating; Update also divides the distance left to the float goal by it to get seconds
        /// remaining.
        /// </summary>
        private const float m_fFloatSpeed = 400f;
        protected EnemyManager enemyManager;
        protected CharacterManager m_character;
        /// <summary>
        /// m_fStartingHealth holds health after difficulty scaling, which ResetState restores.
        /// </summary>
        protected float m_fHealth, m_fStartingHealth;
        protected int m_iRow;
        protected float m_fSpeed;
        protected int m_iSlowTimer;
        /// <summary>
        /// Position on the ground lane; the costume is drawn at this plus any float lift, while the
        /// shadow stays here.
        /// </summary>
        protected Vector2 m_vGroundedPosition;
        /// <summary>
        /// X to drift to while floating; -1, or any value not above zero, means not floating (see
        /// IsFloating).
        /// </summary>
        protected float m_fGoalFloatPosition;
        private int m_iTimeFloated;
        /// <summary>
        /// Milliseconds of death animation left; exactly 1000 marks the first dead frame in Update.
        /// </summary>
        protected float m_fDeathTime;
        protected int m_iBlindTimer;
        protected float m_fStartingScale;
        protected RenderSprite m_shadow;
        /// <summary>
        /// Difficulty scale for walk speed; the 0.8 default survives only when the difficulty is
        /// none of 0, 1 or 2.
        /// </summary>
        protected float m_fSpeedModifier = 0.8f;

        public abstract int Type();

        public EnemyUnit(int row, string outfit, int health, float worldScale, EnemyManager manager, bool isShadow)
        {
            m_fStartingScale = worldScale;
            // Difficulty 0 slows enemies and trims health, and 2 speeds them up and adds health.
            // For example, health 30 becomes (int)(30 * 0.8f) = 24 on difficulty 0 and 33 on
            // difficulty 2, truncated toward zero.
            int difficulty = Game1.GetDifficulty();
            if (difficulty == 0)
            {
                m_fSpeedModifier = 0.65f;
                health = (int)(health * 0.8f);
            }
            else if (difficulty == 1)
            {
                m_fSpeedModifier = 0.85f;
            }
            else if (difficulty == 2)
            {
                m_fSpeedModifier = 1.1f;
                health = (int)(health * 1.1f);
            }
            enemyManager = manager;
            m_fGoalFloatPosition = -1;
            m_iTimeFloated = 0;
            m_iSlowTimer = 0;
            m_iBlindTimer = 0;
            m_fSpeed = 200f;
            m_iRow = row;
            m_fStartingHealth = health;
            m_fHealth = health;
            m_character = new CharacterManager(outfit);
            m_character.SetAnimation(1, 0);
            // Spawns 200 units past the right screen edge, in a lane band 60 units per row below
            // 250, so row 2 starts at Y 310.
            m_character.WorldPosition = new Vector2(SceneRenderer.GetScreenDim().X + 200f, 250 + row * 60);
            m_vGroundedPosition = m_character.WorldPosition;
            // Lanes lower on screen get depth values 200 apart, plus a random 0 to 50 offset so
            // units in one lane don't share a depth.
            m_character.Depth = (-1800 + row * 200 + SceneRenderer.GetRand(0f, 50f)) / Game1.DepthDivisor;
            m_character.Mirror = true;
            m_character.SetWorldScale(worldScale);
            m_character.RecalcPos();
            m_fDeathTime = 1000f;
            // The shadow sits at depth -1801, one below the -1800 base of row 0. When isShadow is
            // false the shadow is still created but made fully transparent.
            m_shadow = SpriteManager.GetSprite("images/units/footshadow", m_character.WorldPosition, -1801f/ Game1.DepthDivisor);
            if (!isShadow)
            {
                m_shadow.Alpha = 0f;
            }
        }

        public EnemyManager GetManager() { return enemyManager; }

        public virtual bool DodgesHigh() { return false; }

        /// <summary>
        /// Replaces the random lane offset with f * 50, so f from 0 to 1 spans the same band the
        /// constructor draws from.
        /// </summary>
        public void SetRelativeDepth(float f)
        {
            m_character.Depth = (-1800 + m_iRow * 200 + f * 50f) / Game1.DepthDivisor;
        }

        /// <summary>
        /// Scales from the scale given at construction, not the current one, so repeated calls
        /// don't compound.
        /// </summary>
        public void SetResized(float f)
        {
            m_character.SetWorldScale(m_fStartingScale * f);
        }

        public void Update(TimeTracker gameTime, AllyManager manager, int column)
        {
            Vector2 vMod = new Vector2();
            // While floating, the grounded X moves right at m_fFloatSpeed and the costume is
            // lifted by vMod: a 100-unit rise with a 40-unit sine bob, plus a matching sway in
            // rotation.
            if (IsFloating())
            {
                m_iTimeFloated += gameTime.ElapsedMilli;
                m_vGroundedPosition += new Vector2(m_fFloatSpeed * gameTime.FractionOfSecond, 0f);
                // For the first 500 ms the lift and sway ramp in linearly, so at 250 ms they are
                // at half strength.
                if (m_iTimeFloated < 500f)
                {
                    vMod = new Vector2(0f, (float)m_iTimeFloated / 500f * (-40f * (float)Math.Sin(m_iTimeFloated / 200f) - 100f));
                    m_character.WorldRotation = (float)m_iTimeFloated / 500f * 0.5f * (float)Math.Sin(m_iTimeFloated / 200f);
                }
                else
                {
                    // In the last half second before the goal, per ramps them back down. For
                    // example, goal 1000 with grounded X 900 leaves 100 / 400 = 0.25 s, so per =
                    // 0.5.
                    if ((m_fGoalFloatPosition - m_vGroundedPosition.X) / m_fFloatSpeed < 0.5f)
                    {
                        float per = (m_fGoalFloatPosition - m_vGroundedPosition.X) / m_fFloatSpeed / 0.5f;
                        vMod = new Vector2(0f, per * (-40f * (float)Math.Sin(m_iTimeFloated / 200f) - 100f));
                        m_character.WorldRotation = per * 0.5f * (float)Math.Sin(m_iTimeFloated / 200f);
                    }
                    else
                    {
                        vMod = new Vector2(0f, -40f * (float)Math.Sin(m_iTimeFloated / 200f) - 100f);
                        m_character.WorldRotation = 0.5f * (float)Math.Sin(m_iTimeFloated / 200f);
                    }
                }
                // Floating ends once the grounded X passes the goal; the goal of -1 makes
                // IsFloating false from then on.
                if (m_fGoalFloatPosition < m_vGroundedPosition.X)
                {
                    m_fGoalFloatPosition = -1;
                    m_iTimeFloated = 0;
                    m_character.WorldRotation = 0f;
                }
            }
            if (IsSlowed())
            {
                m_iSlowTimer -= gameTime.ElapsedMilli;
            }
            if (IsBlinded())
            {
                m_iBlindTimer -= gameTime.ElapsedMilli;
            }
            // vMod stays zero when not floating, so a grounded unit's costume sits exactly on its
            // grounded position.
            m_character.WorldPosition = m_vGroundedPosition + vMod;

            if (Alive)
            {
                RunAI(gameTime, manager, column);
            }
            else
            {
                // m_fDeathTime equals 1000 only until the first dead frame subtracts from it, so
                // the death animation starts once; ResetState puts it back to 1000.
                if (m_fDeathTime == 1000f)
                {
                    m_character.SetAnimation(3, 200);
                    m_character.AnimSpeed = 2f;
                }
                m_fDeathTime -= gameTime.ElapsedMilli;
                RunDeathAI(gameTime, manager, column);
            }
            m_character.Update(gameTime);
        }

        /// <summary>
        /// True once health is gone and the death countdown has run out, 1000 ms after death unless
        /// a subclass changes m_fDeathTime.
        /// </summary>
        public bool Removeable { get { return !(this.Alive) && m_fDeathTime <= 0f; } }

        /// <summary>
        /// Blinded units stand still. Otherwise they move left at the base 200 per second, times
        /// 0.1 when slowed, times the difficulty modifier. For example, a slowed unit on difficulty
        /// 1 moves 200 * 0.1 * 0.85 = 17 units per second.
        /// </summary>
        public virtual void WalkForward(TimeTracker gameTime)
        {
            float fSpeedModifier = 1f;
            if (!IsBlinded())
            {
                if (IsSlowed())
                {
                    fSpeedModifier = 0.1f;
                }

                fSpeedModifier *= m_fSpeedModifier;
                m_vGroundedPosition -= fSpeedModifier * new Vector2(m_fSpeed * gameTime.FractionOfSecond, 0f);
                m_character.WorldPosition = m_vGroundedPosition;
            }
        }

        public abstract void RunAI(TimeTracker gameTime, AllyManager manager, int column);

        public virtual bool IsSlowed() { return m_iSlowTimer > 0; }

        public virtual bool IsBlinded() { return m_iBlindTimer > 0; }

        /// <summary>
        /// Slows stack by adding time, but the total is capped at 9000 ms; 6000 then 5000 gives
        /// 9000.
        /// </summary>
        public void Slow(int ms)
        {
            this.m_iSlowTimer += ms;
            if (m_iSlowTimer > 9000)
            {
                m_iSlowTimer = 9000;
            }
        }

        /// <summary>
        /// Unlike Slow, a new blind replaces the time left instead of adding to it.
        /// </summary>
        public void Blind(int ms)
        {
            this.m_iBlindTimer = ms;
        }

        public virtual bool IsFloating()
        {
            return m_fGoalFloatPosition > 0;
        }

        public virtual bool Untouchable() { return false; }

        public virtual void RunDeathAI(TimeTracker gameTime, AllyManager manager, int column)
        {
            // nothing by default
        }

        /// <summary>
        /// DrawUpdater is skipped while the pause screen is on top. The shadow is drawn first, then
        /// the character, then the subclass's InternalDraw.
        /// </summary>
        public void Draw(TimeTracker gameTime)
        {
            if (!(Game1.PeekScreen() is Screens.PauseScreen))
            {
                m_character.DrawUpdater(gameTime);
            }
            m_shadow.Position = m_vGroundedPosition;
            m_shadow.Draw(gameTime);
            m_character.Draw(gameTime);
            InternalDraw(gameTime);
        }

        public abstract void InternalDraw(TimeTracker gameTime);

        /// <summary>
        /// Damage types: 0 subtracts damageAmount from health, 1 starts a float toward X =
        /// damageAmount, 2 slows for damageAmount ms and 3 blinds for damageAmount ms. Other values
        /// change nothing here but still reach InternalDamage.
        /// </summary>
        public float Damage(int damageType, float damageAmount)
        {
            if (damageType == 0)
            {
                m_fHealth -= damageAmount;
            }
            else if (damageType == 1)
            {
                m_fGoalFloatPosition = damageAmount;
            }
            else if (damageType == 2)
            {
                Slow((int)damageAmount);
            }
            else if (damageType == 3)
            {
                Blind((int)damageAmount);
            }
            return InternalDamage(damageType, damageAmount);
        }

        /// <summary>
        /// Returns the health a type-0 hit actually removed. If health went below zero, only what
        /// was left counts: 10 health hit for 25 ends at -15 and returns 10, and a further hit of
        /// 25 returns 0. Other types return 0.
        /// </summary>
        public virtual float InternalDamage(int damageType, float damageAmount)
        {
            if (damageType == 0)
            {
                if (m_fHealth < 0f)
                {
                    return Math.Max(0f, damageAmount + m_fHealth);
                }
                else
                {
                    return damageAmount;
                }
            }
            return 0f;
        }

        public virtual void InternalLaserDamage(float damageAmount)
        {
        }

        /// <summary>
        /// The grounded position without the float lift; CostumePosition includes the lift.
        /// </summary>
        public Vector2 Position { get { return this.m_vGroundedPosition; } set { this.m_vGroundedPosition = value; } }

        public Vector2 CostumePosition { get { return this.m_character.WorldPosition; } }

        /// <summary>
        /// Health of exactly 0 counts as dead.
        /// </summary>
        public bool Alive { get { return m_fHealth > 0f; } }

        public int Row { get { return this.m_iRow; } }

        public virtual void Initialize()
        {

        }

        /// <summary>
        /// Readies the unit for reuse in lane spot with the constructor's spawn placement; the
        /// difficulty modifier, scale and shadow keep their current values.
        /// </summary>
        public void ResetState(int spot)
        {
            m_fGoalFloatPosition = -1;
            m_iTimeFloated = 0;
            m_iSlowTimer = 0;
            m_iBlindTimer = 0;
            m_iRow = spot;
            m_fHealth = m_fStartingHealth;
            m_character.SetAnimation(1, 0);
            m_character.WorldPosition = new Vector2(SceneRenderer.GetScreenDim().X + 200f, 250 + spot * 60);
            m_character.WorldRotation = 0f;
            m_vGroundedPosition = m_character.WorldPosition;
            m_character.Depth = (-1800 + spot * 200 + SceneRenderer.GetRand(0f, 50f)) / Game1.DepthDivisor;
            m_character.AnimSpeed = 1f;
            m_fDeathTime = 1000;
        }

        public CharacterManager Character { get { return m_character; } }
    }
}
