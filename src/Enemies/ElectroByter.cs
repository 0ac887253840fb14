/*
 * An enemy that walks forward along its column, hits the ally in front of it at close range, and
 * turns laser hits into a delayed beam shot. Laser damage that would push its health past the
 * starting value is stored in chargeDmg and starts a 1000 ms countdown. RunAI runs the countdown
 * down, deals the stored damage to the front ally and lays out the three beam sprites.
 * InternalDraw draws those sprites and fades them out. Initialize clears the charge and sets the
 * beam depth from the character's depth.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using MathTools;
using Renderer;
using Skeleton;
using Cutscene;
using Player;

namespace Enemies {
    class ElectroByter : EnemyUnit {
        /// <summary>
        /// Milliseconds left before the stored charge is fired; 0 or less means no shot is pending.
        /// </summary>
        private int chargeTime;
        /// <summary>
        /// Damage stored from laser hits taken at full health, dealt all at once when the shot
        /// fires and then cleared.
        /// </summary>
        private float chargeDmg;
        private SoundEffect laser;
        private SpriteImage particleImg;
        /// <summary>
        /// Beam pieces: [0] head and [2] tail are two regions of the same image, and [1] is a
        /// 1-pixel-wide body strip stretched to fill the gap between them. An alpha of 0 hides a
        /// piece.
        /// </summary>
        private RenderSprite[] beamSpr;
        /// <summary>
        /// Milliseconds built up toward the next melee hit; 0 means the attack animation has not
        /// started.
        /// </summary>
        private int atkTimer;

        #region Setup, Initialize, Type
        public ElectroByter(int i, EnemyManager manager)
            : base(i, "outfits/enemies/electrobyter/outfit", 100, .5f, manager, true) {
            this.chargeTime = 0;
            this.chargeDmg = 0;
            this.m_fSpeed = 150;
            this.laser = SoundManager.GetSoundEffect("sounds/units/laser1");
            this.particleImg = SpriteManager.GetImage("images/units/allyPieces1", new Rectangle(602, 893, 128, 28));
            this.beamSpr = new RenderSprite[3];
            // Puts the beam into the depth band of this enemy's index i, e.g. i = 2 gives (-1700 +
            // 400 + 50) = -1250 before dividing.
            float spriteDepth = (-1700 + i * 200 + 50) / PrototypeDefense.Game1.DepthDivisor;
            this.beamSpr[0] = SpriteManager.GetSprite("images/weapons/bluebeam", new Rectangle(0, 0, 182, 163), new Vector2(), spriteDepth);
            this.beamSpr[0].Alpha = 0;
            this.beamSpr[1] = SpriteManager.GetSprite("images/weapons/bluebeambody", new Rectangle(0, 0, 1, 163), new Vector2(), spriteDepth);
            this.beamSpr[1].Alpha = 0;
            this.beamSpr[2] = SpriteManager.GetSprite("images/weapons/bluebeam", new Rectangle(182, 0, 122, 163), new Vector2(), spriteDepth);
            this.beamSpr[2].Alpha = 0;
        }

        public override void Initialize() {
            this.chargeTime = 0;
            this.chargeDmg = 0;
            for (int i = 0; i < 3; i++) {
                // Moves all three beam pieces just in front of the character so the beam draws
                // over the body.
                this.beamSpr[i].Depth = this.m_character.Depth + 50f / PrototypeDefense.Game1.DepthDivisor;
            }
        }

        public override int Type() {
            return 11;
        }
        #endregion

        #region management/logic/draw

        /// <summary>
        /// Health goes up by 1.5 times the hit before the base call runs. Only the part that would
        /// go past the starting health is turned into charge: for example, at 90/100 a hit of 10
        /// gives 105, which is clamped to 100, starts a 1000 ms countdown if none is running, and
        /// adds 10 to chargeDmg. A hit taken during a countdown adds damage but does not restart
        /// the timer.
        /// </summary>
        public override void InternalLaserDamage(float damageAmount) {
            m_fHealth += damageAmount * 1.5f;
            if (m_fHealth > m_fStartingHealth) {
                m_fHealth = m_fStartingHealth;
                if (chargeTime <= 0)
                    chargeTime = 1000;
                chargeDmg += damageAmount;
            }
            base.InternalLaserDamage(damageAmount);
        }

        public override void InternalDraw(TimeTracker gameTime) {
            if (this.beamSpr[0].Alpha > 0) {
                this.beamSpr[0].Draw(gameTime);
                // The body alpha is 0 when the target is too close for a body segment, so only the
                // head and tail are drawn.
                if (this.beamSpr[1].Alpha > 0)
                    this.beamSpr[1].Draw(gameTime);
                this.beamSpr[2].Draw(gameTime);
            }
            // All pieces fade by the frame's FractionOfSecond, so a beam set to alpha 1 fades out
            // over frames whose fractions add up to 1.
            this.beamSpr[0].Alpha -= gameTime.FractionOfSecond;
            this.beamSpr[1].Alpha -= gameTime.FractionOfSecond;
            this.beamSpr[2].Alpha -= gameTime.FractionOfSecond;
            // The head decides when the beam is finished; all three alphas are then pinned to 0 so
            // none goes negative.
            if (this.beamSpr[0].Alpha <= 0) {
                this.beamSpr[0].Alpha = 0;
                this.beamSpr[1].Alpha = 0;
                this.beamSpr[2].Alpha = 0;
            }
        }

        public override void RunAI(TimeTracker gameTime, AllyManager manager,  int column) {
            if (!IsFloating()) {
                AllyUnit frontUnit = manager.GetFrontUnit(column, Position.X);
                if (this.chargeTime > 0) {
                    // The countdown keeps running while the enemy is in melee, so a shot can fire
                    // during a close-range fight.
                    this.chargeTime -= gameTime.ElapsedMilli;
                    if (this.chargeTime <= 0) {
                        // Muzzle point, 40 px behind and 130 px above the enemy's position.
                        // Without a front unit xDest stays 0, and the beam is still drawn toward x
                        // = 0 without hurting anyone.
                        Vector2 start = this.Position - new Vector2(40, 130);
                        //Fire
                        float xDest = 0;
                        if (frontUnit != null) {
                            xDest = frontUnit.Position.X;
                            frontUnit.Damage(chargeDmg, this);
                            for (int i = 0; i < 10; i++) {
                                // X is always negative (-520 to -260 after scaling) and Y ranges
                                // from -390 to 390, so the sparks spray back from the hit point.
                                Vector2 velocity = 1.3f * new Vector2(-SceneRenderer.GetRand(200, 400), SceneRenderer.GetRand(-300, 300));
                                float rot = VectorTools.GetAngleFromVector(velocity);
                                Vector2 pos = new Vector2(frontUnit.Position.X, start.Y);
                                ParticleManager.GetParticle().Initialize(this.particleImg, pos, -1, (int)SceneRenderer.GetRand(700, 900), velocity, true, Color.White, Color.White, 30, 30, true, new Vector2(0, 100), rot, 0);
                            }
                        }
                        // Clearing both fields means the next laser hit at full health starts a
                        // new 1000 ms charge from zero damage.
                        chargeDmg = 0;
                        chargeTime = 0;
                        SoundManager.AddSoundToPlay(this.laser, 1f,1f, (int)SceneRenderer.GetRand(0,250));

                        // Head centre is 72 px minus half the head width from the muzzle, and tail
                        // centre is xDest plus half the tail width minus 63. The body fills the
                        // space between the head's left edge and the tail's right edge. With
                        // widths 182 and 122, start.X 760 and xDest 300: head centre 741, left
                        // edge 650; tail centre 298, right edge 359; body length 291 and body
                        // centre 504.5.
                        Vector2 beamPart0pos = start + new Vector2(72f - beamSpr[0].GetSpriteImage().Width / 2f, 0);
                        Vector2 beamPart2pos = new Vector2(xDest + beamSpr[2].GetSpriteImage().Width / 2f - 63, start.Y);
                        float bodylength = beamPart0pos.X - beamSpr[0].GetSpriteImage().Width / 2f - (beamPart2pos.X + beamSpr[2].GetSpriteImage().Width / 2f);
                        Vector2 beamPart1pos = beamPart0pos - new Vector2(beamSpr[0].GetSpriteImage().Width / 2f + bodylength / 2, 0);
                        if (bodylength > 0) {
                            beamSpr[0].SurfaceScale = new Vector2(-beamSpr[0].GetSpriteImage().Width, beamSpr[0].GetSpriteImage().Height);
                            beamSpr[2].SurfaceScale = new Vector2(-beamSpr[2].GetSpriteImage().Width, beamSpr[2].GetSpriteImage().Height);
                            // The body image is 1 pixel wide, so setting its X scale to bodylength
                            // stretches it across the whole gap. Head and tail get their own image
                            // size with X negated.
                            beamSpr[1].SurfaceScale = new Vector2(bodylength, beamSpr[1].SurfaceScale.Y);
                            beamSpr[0].Position = beamPart0pos;
                            beamSpr[1].Position = beamPart1pos;
                            beamSpr[2].Position = beamPart2pos;
                            beamSpr[0].Alpha = 1;
                            beamSpr[1].Alpha = 1;
                            beamSpr[2].Alpha = 1;
                            
                        }
                        else {
                            // Short-beam case with no room for a body. A head length is derived
                            // from the distance with a floor of 130, and 122 is taken off it. For
                            // example, start.X 760 and xDest 700 give 60 / 0.5559 ≈ 108, raised to
                            // 130, so len0 = 8. The head keeps whatever Y scale it last had.
                            float len = (start.X - xDest) / .5559211f;
                            if (len < 130)
                                len = 130;
                            float len0 = len - 122;
                            beamSpr[0].SurfaceScale = new Vector2(-len0, beamSpr[0].SurfaceScale.Y);
                            beamSpr[2].SurfaceScale = new Vector2(-beamSpr[2].GetSpriteImage().Width, beamSpr[2].GetSpriteImage().Height);
                            beamPart0pos = new Vector2(start.X + (beamSpr[0].SurfaceScale.X*0.23684211f), start.Y);
                            // Places the tail half a head plus half a tail to the left of the head
                            // centre. The head's X scale is negative, so the tail sits against the
                            // head's left side.
                            beamPart2pos = beamPart0pos + new Vector2(beamSpr[0].SurfaceScale.X / 2 + beamSpr[2].SurfaceScale.X / 2, 0);
                            beamSpr[0].Position = beamPart0pos;
                            beamSpr[2].Position = beamPart2pos;
                            beamSpr[0].Alpha = 1;
                            beamSpr[1].Alpha = 0;
                            beamSpr[2].Alpha = 1;
                        }
                    }
                }
                // A front unit less than 100 px ahead, or any unit already past this enemy, stops
                // the walk and starts melee.
                if (frontUnit != null && Position.X - frontUnit.Position.X < 100) {
                    if (atkTimer == 0)
                        this.m_character.SetAnimation(2, 200);
                    atkTimer += gameTime.ElapsedMilli;
                    // Subtracting the interval instead of zeroing it keeps the leftover time. With
                    // m_fSpeedModifier 2, 21 damage lands every 500 ms.
                    if (atkTimer > (1000 / m_fSpeedModifier)) {
                        atkTimer -= (int)(1000 / m_fSpeedModifier); 
                        frontUnit.Damage(21, this);
                    }
                } else {
                    // Leaving melee resets the timer and switches back to animation 1 only once;
                    // after that the enemy just walks.
                    if (atkTimer > 0) {
                        atkTimer = 0;
                        this.m_character.SetAnimation(1, 200);
                    }
                    WalkForward(gameTime);
                }
            }
        }
        #endregion

    }
}
