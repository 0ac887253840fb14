/*
 * Fires a beam along one row that hits every enemy ahead of the shot's start that does not dodge
 * high. Damage falls linearly with distance, from 60 at the start point to 30 one screen width
 * away. One beam sprite per row is stretched from the firer's joint 23 to the right screen edge
 * and shown at full alpha. WeaponDraw then fades it out.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Enemies;
using Renderer;
using System.Collections.Generic;
using MathTools;
using Player;
using PrototypeDefense;

namespace Weapons
{
    public class PierceLaser : Weapon 
    {

        private SoundEffect laser;
        private SpriteImage particleImg;
        private RenderSprite[] beamSpr;

        public PierceLaser(EnemyManager e, int index)
            : base(e, 800, index)
        {
            laser = SoundManager.GetSoundEffect("sounds/units/laser1");
            particleImg = SpriteManager.GetImage("images/units/allyPieces1", new Rectangle(602, 893, 128, 28));

            // One beam sprite per row, so verticalIndex must be 0 to 4; each row's depth is (-1700
            // + row * 200 + 50) / DepthDivisor, and alpha 0 hides the beam until fired.
            beamSpr = new RenderSprite[5];
            for (int i = 0; i < 5; i++)
            {
                float depth = (-1700 + i * 200 + 50) / Game1.DepthDivisor;
                beamSpr[i] = SpriteManager.GetSprite("images/weapons/redbeambody", new Rectangle(0, 0, 1280, 35), Vector2.Zero, depth);
                beamSpr[i].Alpha = 0f;
            }
        }

        public override void FireAction(AllyUnit firer, Vector2 startLoc, float groundHeight, int verticalIndex, float pitchMod, float scoreMod)
        {
            SoundManager.AddSoundToPlay(laser, 0.5f, 1.0f, verticalIndex * 50);

            List<EnemyUnit> all = m_enemyManager.AllEnemies(verticalIndex);

            float maxDist = SceneRenderer.GetScreenDim().X;

            Vector2 laserStart = firer.GetJointPosition(23);

            foreach (EnemyUnit e in all)
            {
                if (!e.DodgesHigh())
                {
                    // Horizontal distance ahead of the start point; enemies level with or behind
                    // it are skipped.
                    float ratio = e.Position.X - startLoc.X;

                    if (ratio > 0)
                    {
                        // Distance as a fraction of screen width. Example: with a width of 1280
                        // and an enemy 640 ahead, the ratio is 0.5 and damage is 60 * (0.5 + 0.25)
                        // = 45; beyond one screen width damage drops below 30.
                        ratio /= maxDist;

                        float damage = 60 * (0.5f + 0.5f * (1 - ratio));

                        // Score uses the amount the enemy reports as dealt, scaled by scoreMod,
                        // while InternalLaserDamage receives the raw computed damage.
                        float damageDealt = e.Damage((int)eDamageTypes.DAMAGE_NORMAL, damage);

                        e.InternalLaserDamage(damage);
                        Game1.RegisterDamage(damageDealt * scoreMod);

                        for (int i = 0; i < 10; i++)
                        {
                            // Sparks fly leftward at 260 to 520 and vertically within 390 either
                            // way, rotated to face their velocity, starting at the enemy's X on
                            // the beam's height.
                            Vector2 vel = 1.3f * new Vector2(-SceneRenderer.GetRand(200f, 400f), SceneRenderer.GetRand(-300f, 300f));
                            float rot = VectorTools.GetAngleFromVector(vel);
                            Vector2 pos = new Vector2(e.Position.X, laserStart.Y);
                            ParticleManager.GetParticle().Initialize(particleImg, pos, -1,
                                (int)SceneRenderer.GetRand(700f, 900f), vel, true, Microsoft.Xna.Framework.Color.Red, Microsoft.Xna.Framework.Color.Red, 30f, 30f, true, new Vector2(0, 100), rot, 0);
                        }
                    }
                }
            }


            float screenDim = SceneRenderer.GetScreenDim().X;
            // The beam spans from the laser's joint to the right screen edge and is positioned at
            // its midpoint; both the image width and the surface scale are set to that span.
            float beamWidth = screenDim - laserStart.X;
            Vector2 beamCentre = laserStart + new Vector2(beamWidth / 2, 0);
            beamSpr[verticalIndex].GetSpriteImage().Width = beamWidth;
            beamSpr[verticalIndex].SurfaceScale = new Vector2(beamWidth, beamSpr[verticalIndex].SurfaceScale.Y);
            beamSpr[verticalIndex].Position = beamCentre;
            beamSpr[verticalIndex].Alpha = 1f;

            // Shards are activated over one screen width starting at the shot's start X.
            m_enemyManager.ActivateShards(verticalIndex, startLoc.X, startLoc.X + screenDim);
        }

        public override void WeaponDraw(TimeTracker gameTime)
        {
            for (int i = 0; i < 5; i++)
            {
                if (beamSpr[i].Alpha > 0f)
                {
                    beamSpr[i].Draw(gameTime);
                }

                // Alpha drops by FractionOfSecond on every draw and is clamped at 0, so a beam
                // fired at alpha 1 is gone once those amounts add up to 1.
                beamSpr[i].Alpha -= gameTime.FractionOfSecond;

                if (beamSpr[i].Alpha <= 0f)
                {
                    beamSpr[i].Alpha = 0f;
                }
            }
        }
    }
}
