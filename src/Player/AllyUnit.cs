/*
 * Models one defending unit placed on a grid of rows and columns. It owns an animated skeleton, a
 * foot shadow, a health pool whose incoming hits are scaled by difficulty, and a special type that
 * changes how hits are taken. Callers send hits or healing through Damage, which also handles
 * retaliation, self-destruct and the death burst, and sets a target tint. Update then fades the
 * tint toward that target, walks the unit between rows after MoveTo, and keeps any helmet layered
 * over the head. Alive reads both health and tint, so a unit with no health lingers while it
 * reddens.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Skeleton;
using Renderer;
using ImportData;
using PrototypeDefense;
using Screens;
using Enemies;
using Microsoft.Xna.Framework.Audio;

namespace Player
{
    public class AllyUnit
    {
        CharacterManager m_character;
        float m_fHealth;
        float m_fStartingHealth;
        /// <summary>
        /// Row index the unit is walking toward, or -1 when standing still; row i sits at Y = 250 +
        /// 60 * i.
        /// </summary>
        int m_iMovingTo;
        int m_iHorizPos;

        /// <summary>
        /// Special type from the constructor: 2 self-destructs on its first hit, 3 wears a helmet
        /// and strikes back at attackers, 4 wears a helmet and takes half damage.
        /// </summary>
        int m_iType;

        RenderSprite m_shadow;
        float m_fDamageModifier;
        public float DamageModifier() { return m_fDamageModifier; }

        CharacterSprite head;

        SoundEffect expl;

        /// <summary>
        /// Tint that Update fades the skeleton color toward; Damage sets it from the remaining
        /// health.
        /// </summary>
        Color m_targetColor;
        SpriteImage particleImg;

        /// <summary>
        /// Places the unit at column j, row i: X = 150 + 95j and Y = 250 + 60i. Depth grows with
        /// the row and falls with the column; for example, i = 1, j = 0 gives (-1700 + 200 + 30) /
        /// DepthDivisor.
        /// </summary>
        public AllyUnit(int i, int j, float health, string fileOutfit, int specialType)
        {
            m_targetColor = Color.White;
            particleImg = SpriteManager.GetImage("images/other/fireparticle");

            expl = SoundManager.GetSoundEffect("sounds/units/explode1");

            // Difficulty picks the multiplier applied to incoming positive damage: easy .6, medium
            // .9, and difficulty 2 gives 1.5.
            int difficulty = Game1.GetDifficulty();
            if (difficulty == Game1.DIFFICULTY_EASY)
            {
                m_fDamageModifier = .6f;
            }
            else if (difficulty == Game1.DIFFICULTY_MEDIUM)
            {
                m_fDamageModifier = .9f;
            }
            else if (difficulty == 2)
            {
                m_fDamageModifier = 1.5f;
            }

            m_iType = specialType;

            m_iMovingTo = -1;

            m_character = new CharacterManager(fileOutfit);
            m_character.SetAnimation(0);
            m_character.WorldPosition = new Vector2(150 + j * 95, 250 + i * 60);
            m_character.Depth = (-1700 + i * 200 + (3 - j) * 10) / Game1.DepthDivisor;
            m_character.SetWorldScale(0.5f);
            m_character.RecalcPos();

            // Joint 5 carries the head. Types 3 and 4 attach a helmet skeleton there at a depth
            // just above the head sprite, and Update keeps that offset as the head's depth
            // changes.
            head = m_character.GetFirstCharacterSprite(5);
            if (specialType == 3)
            {
                CharacterManager c = new CharacterManager("outfits/others/bullhelm/outfit");
                c.Depth = head.GetSprite().Depth + 0.001f;
                c.RecalcPos();
                m_character.AddChildSkeleton(c, 5);
                c.SetWorldScale(m_character.GetWorldScale());
            }
            else if (specialType == 4)
            {
                CharacterManager c = new CharacterManager("outfits/others/armorhelm/outfit");
                c.Depth = head.GetSprite().Depth + 0.001f;
                c.RecalcPos();
                m_character.AddChildSkeleton(c, 5);
                c.SetWorldScale(m_character.GetWorldScale());
            }

            m_fStartingHealth = health;
            m_fHealth = health;
            m_iHorizPos = j;

            m_shadow = SpriteManager.GetSprite("images/units/footshadow", m_character.WorldPosition, (-1800f) / Game1.DepthDivisor);
        }

        /// <summary>
        /// Scale is relative to the base 0.5, so passing 2 draws the unit at 1.0.
        /// </summary>
        public void SetResized(float scale)
        {
            m_character.SetWorldScale(.5f * scale);
        }

        public Vector2 GetJointPosition(int i) { return m_character.GetJoint(i).GetPosition(); }

        /// <summary>
        /// Target Y is 250 + 60 * i. If the unit is already there, the move is dropped; otherwise
        /// the walk animation (4) starts and Update does the travel.
        /// </summary>
        public void MoveTo(int i)
        {
            m_iMovingTo = i;
            if (Math.Sign(250 + m_iMovingTo * 60 - m_character.WorldPosition.Y) == 0) { m_iMovingTo = -1; return; }

            Action(4);
        }
        public Vector2 Position
        {
            get { return m_character.WorldPosition; }
            set { m_character.WorldPosition = value; }
        }

        //actions
        public void Action(int i)
        {
            // Animation 2 switches instantly; 0, 1, 3 and 4 blend over 200 ms, and any other index
            // is passed through with no blend.
            int blendMs = 0;
            if (i == 0)
            {
                blendMs = 200;
            }
            else if (i == 1)
            {
                blendMs = 200;
            }
            else if (i == 2)
            {
                blendMs = 0;
            }
            else if (i == 3)
            {
                blendMs = 200;
            }
            else if (i == 4)
            {
                blendMs = 200; // walk
            }
            m_character.SetAnimation(i, blendMs);
        }

        public void Damage(float amount, EnemyUnit enemy)
        {
            // Only positive amounts (hits) are scaled by difficulty and registered. Negative
            // amounts heal at full value, though type 4 still halves them below.
            if (amount > 0)
            {
                amount *= m_fDamageModifier;
                Game1.RegisterDamage();
            }

            if (m_iType == 4)
            {
                amount *= .5f;
            }

            m_fHealth -= amount;
            // Healing never lifts health above the starting value.
            if (m_fHealth > m_fStartingHealth)
            {
                m_fHealth = m_fStartingHealth;
            }

            // Type 3 strikes back for 30 when the attacker is less than 100 units to its right, or
            // anywhere to its left, since the difference is signed; bullet enemies are excluded.
            if (enemy != null && m_iType == 3 && enemy.Position.X - Position.X < 100 && !(enemy is BulletEnemy))
            {
                enemy.Damage(0, 30);
            }

            // Type 2 explodes on any positive hit. Health drops to -999 so it dies at once, 20
            // red-to-white particles are spawned, and every non-bullet enemy within 200 units is
            // collected and then given falloff damage.
            if (m_iType == 2 && amount > 0f)
            {
                List<EnemyUnit> toDamage = new List<EnemyUnit>(30);
                SoundManager.AddSoundToPlay(expl, 0.3f);
                // explode!
                toDamage.Clear();
                m_fHealth = -999;
                for (int i = 0; i < 20; i++)
                {
                    float angle = SceneRenderer.GetRand(0, (float)(2 * Math.PI));
                    ParticleManager.GetParticle().Initialize(particleImg, Position - new Vector2(0, 50), -1,
                        (int)SceneRenderer.GetRand(300, 700), SceneRenderer.GetRand(50, 200) * new Vector2((float)Math.Sin(angle), (float)Math.Cos(angle)), true, Color.Red, Color.White, 10f, 200f, true, new Vector2(0, 0));
                }
                float range = 200f;
                List<EnemyUnit> all = enemy.GetManager().EnemiesInRange(Position, range);
                foreach (EnemyUnit e in all)
                {
                    if (!(e is BulletEnemy))
                        toDamage.Add(e);
                }
                foreach (EnemyUnit e in toDamage)
                {
                    // Damage falls linearly from 500 at the center to 200 at the edge; at 100
                    // units it is 500 * (.4 + .6 * .5) = 350.
                    e.Damage(0, 500 * (.4f + .6f * (1f - (e.Position - Position).Length() / range)));
                }
            }

            // Below half health, the tint mixes white and red by health / 50, so 25 health gives
            // an even mix. At zero or below, the clamped color is pure red, which is what Alive
            // waits for.
            if (m_fHealth < (.5f * m_fStartingHealth))
            {
                m_targetColor = new Color((Color.White.ToVector3() * (m_fHealth / 50) + Color.Red.ToVector3() * (1 - m_fHealth / 50)));
            }
            else
            {
                m_targetColor = Color.White;
            }

            // Units other than type 2 get a separate red burst at their own depth once health
            // falls below zero.
            if (m_fHealth < 0 && m_iType != 2)
            {
                for (int i = 0; i < 20; i++)
                {
                    float angle = SceneRenderer.GetRand(0, (float)(2 * Math.PI));
                    ParticleManager.GetParticle().Initialize(particleImg, Position - new Vector2(0, 65), m_character.Depth,
                        (int)SceneRenderer.GetRand(300, 700), SceneRenderer.GetRand(100, 250) * new Vector2((float)Math.Sin(angle), (float)Math.Cos(angle)), true, Color.Red, Color.Red, 10f, 50f, false, new Vector2(0, 0));
                }
            }
        }
        public bool Alive
        {
            get
            {
                // A unit with no health still counts as alive while its fading tint keeps green
                // above 50 (Color.Red has zero green), so it disappears only after Update has
                // reddened it. Type 2 is dead at once.
                if (m_fHealth > 0) return true;
                if (m_character.Color.G > Color.Red.G + 50 && m_iType != 2)
                {
                    return true;
                }

                return false;
            }
        }

        public void Draw(TimeTracker gameTime)
        {
            // The skeleton animation advances only while no pause screen is on top; drawing
            // continues so the unit stays visible.
            if (!(Game1.PeekScreen() is PauseScreen))
            {
                m_character.DrawUpdater(gameTime);
            }

            // The shadow follows the unit and is drawn before it.
            m_shadow.Position = m_character.WorldPosition;
            m_shadow.Draw(gameTime);

            m_character.Draw(gameTime);
        }
        public void Update(TimeTracker gameTime)
        {
            // Steps the color along the direction to the target at 4 units of normalized RGB per
            // second; white to red is about 1.41 apart, so it takes roughly 0.35 s.
            if (m_targetColor != m_character.Color)
            {
                Vector3 deltaColor = m_targetColor.ToVector3() - m_character.Color.ToVector3();
                deltaColor.Normalize();
                deltaColor *= gameTime.FractionOfSecond * 4f;

                m_character.Color = new Color(m_character.Color.ToVector3() + deltaColor);
            }

            if (m_iMovingTo >= 0)
            {
                // Moves 200 units per second toward the target row. Depth is recomputed from the
                // row currently crossed so the unit layers correctly while walking. Once it
                // reaches or passes the target Y, it snaps there and returns to idle animation 0.
                int sign = Math.Sign(250 + m_iMovingTo * 60 - m_character.WorldPosition.Y);
                m_character.WorldPosition += new Vector2(0, sign * gameTime.FractionOfSecond * 200);
                m_character.Depth = (-1700 + (VerticalPosition) * 200 + (3 - m_iHorizPos) * 10) / Game1.DepthDivisor;
                if (sign == 0 || ((sign > 0 && m_character.WorldPosition.Y > 250 + m_iMovingTo * 60) || (sign < 0 && m_character.WorldPosition.Y < 250 + m_iMovingTo * 60)))
                {
                    m_character.WorldPosition = new Vector2(m_character.WorldPosition.X, 250 + m_iMovingTo * 60);
                    m_iMovingTo = -1;
                    Action(0);
                }
            }

            // Re-layers the helmet each frame because the head's depth follows the row depth set
            // above.
            if (m_character.GetChildSkeleton(5) != null)
            {
                (m_character.GetChildSkeleton(5))[0].Depth = head.GetSprite().Depth + 0.001f;
            }
        }
        public int VerticalPosition
        {
            get
            {
                // Thresholds sit midway between row centers (250, 310, 370, 430, 490), so a unit
                // at Y 300 reports row 1.
                if (m_character.WorldPosition.Y < 280f)
                    return 0;
                if (m_character.WorldPosition.Y < 340f)
                    return 1;
                if (m_character.WorldPosition.Y < 400f)
                    return 2;
                if (m_character.WorldPosition.Y < 460f)
                    return 3;
                return 4;
            }
        }
    }
}
