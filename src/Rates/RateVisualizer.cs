/*
 * Draws a rhythm indicator with up to ten beat slots from the rate manager. For each slot, a pair
 * of marks mirrored about a fixed target at the horizontal screen centre slides toward it and
 * meets it when the slot's beat time arrives. Each mark is an outer coloured sprite plus a
 * narrower white inner sprite, kept in four parallel lists indexed by slot. Update fades
 * everything in and leaves particle trails, and EscapeUpdate fades it all out. Draw repositions
 * the marks from the manager's current timer every frame, and Mark, MarkFail and Unmark recolour
 * only slot 0's outer marks.
 */
using System;
using Renderer;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace Rates
{
    public class RateVisualizer
    {
        /// <summary>
        /// The number of beat slots; every list holds exactly this many sprites, and all loops rely
        /// on that.
        /// </summary>
        const int maxNumToDraw = 10;
        float m_fVisualizerWidth;
        List<RenderSprite> m_sprLeft;
        List<RenderSprite> m_sprLeft2;
        RenderSprite m_sprTarget;
        List<RenderSprite> m_sprRight;
        List<RenderSprite> m_sprRight2;
        /// <summary>
        /// A full-screen additive glow that brightens as slot 0's beat approaches.
        /// </summary>
        RenderSprite m_overlay;

        Vector2 m_vStartPosition;

        RateManager m_manager;

        /// <summary>
        /// Outer mark width; inner marks use 0.6 of it.
        /// </summary>
        float widthSpr = 60;

        public RateVisualizer(float visualizerWidth, RateManager manager)
        {
            m_overlay = SpriteManager.GetSprite("images/controls/weaponCharge", SceneRenderer.GetScreenDim() / 2.0f, 10.0f);
            m_overlay.BlendAdditive = true;
            m_overlay.Alpha = 0;
            // Twice the screen size, centred on screen, so the glow covers the whole view.
            m_overlay.SurfaceScale = SceneRenderer.GetScreenDim() * 2.0f;

            m_manager = manager;
            m_fVisualizerWidth = visualizerWidth;
            m_vStartPosition = new Vector2(SceneRenderer.GetScreenDim().X / 2.0f, 620);

            m_sprLeft = new List<RenderSprite>(maxNumToDraw);
            m_sprLeft2 = new List<RenderSprite>(maxNumToDraw);
            m_sprRight = new List<RenderSprite>(maxNumToDraw);
            m_sprRight2 = new List<RenderSprite>(maxNumToDraw);

            float outerDepth = -600 / PrototypeDefense.Game1.DepthDivisor;
            float innerDepth = -550 / PrototypeDefense.Game1.DepthDivisor;
            for (int i = 0; i < maxNumToDraw; i++)
            {
                m_sprLeft.Add(SpriteManager.GetSprite("images/controls/weaponCharge", new Vector2(), outerDepth));
                // These are starting positions only; Draw overwrites them for any slot whose beat
                // time is non-negative.
                m_sprLeft.Last().Position = m_vStartPosition - manager.TransitionTime / 1000.0f *
                    new Vector2(visualizerWidth - visualizerWidth * manager.ForgivenessTime / 1000, 0);
                m_sprLeft.Last().WidthScale = widthSpr;
                m_sprLeft.Last().Color = Color.Cyan;
                m_sprLeft.Last().Alpha = 0;

                m_sprLeft2.Add(SpriteManager.GetSprite("images/controls/weaponCharge", new Vector2(), innerDepth));
                m_sprLeft2.Last().Position = m_vStartPosition - manager.TransitionTime / 1000.0f *
                    new Vector2(visualizerWidth - visualizerWidth * manager.ForgivenessTime / 1000, 0);
                m_sprLeft2.Last().WidthScale = widthSpr * 0.6f;
                m_sprLeft2.Last().Color = Color.White;
                m_sprLeft2.Last().Alpha = 0;

                m_sprRight.Add(SpriteManager.GetSprite("images/controls/weaponCharge", new Vector2(), outerDepth));
                m_sprRight.Last().Position = m_vStartPosition + manager.TransitionTime / 1000.0f *
                    new Vector2(visualizerWidth - visualizerWidth * manager.ForgivenessTime / 1000, 0);
                m_sprRight.Last().WidthScale = widthSpr;
                m_sprRight.Last().Color = Color.Cyan;
                m_sprRight.Last().Alpha = 0;

                m_sprRight2.Add(SpriteManager.GetSprite("images/controls/weaponCharge", new Vector2(), innerDepth));
                m_sprRight2.Last().Position = m_vStartPosition - manager.TransitionTime / 1000.0f *
                    new Vector2(visualizerWidth - visualizerWidth * manager.ForgivenessTime / 1000, 0);
                m_sprRight2.Last().WidthScale = widthSpr * 0.6f;
                m_sprRight2.Last().Color = Color.White;
                m_sprRight2.Last().Alpha = 0;
            }

            m_sprTarget = SpriteManager.GetSprite("images/controls/weaponCharge", m_vStartPosition, 0.999f);
            m_sprTarget.Position = m_vStartPosition;
            m_sprTarget.WidthScale = widthSpr;
            m_sprTarget.Color = Color.White;
            m_sprTarget.Alpha = 0;

        }


        /// <summary>
        /// Only slot 0's outer marks turn Lime; the inner marks stay White.
        /// </summary>
        public void Mark()
        {
            m_sprLeft.First().Color = Color.Lime;
            m_sprRight.First().Color = Color.Lime;
        }


        public bool IsMarked()
        {
            // Any colour but Cyan counts, so a Gray mark from MarkFail also reads as marked.
            return m_sprLeft.First().Color != Color.Cyan;
        }

        public void MarkFail()
        {
            m_sprLeft.First().Color = Color.Gray;
            m_sprRight.First().Color = Color.Gray;
        }

        public void Unmark()
        {
            m_sprLeft.First().Color = Color.Cyan;
            m_sprRight.First().Color = Color.Cyan;
        }

        int m_iTrailTimer = 0;
        int lastPlayTimer = 0;
        public void Update(TimeTracker gameTime)
        {
            if (m_sprTarget.Alpha < 1)
            {
                m_sprTarget.Alpha += gameTime.FractionOfSecond;
                if (m_sprTarget.Alpha > 1)
                {
                    m_sprTarget.Alpha = 1;
                }
            }

            m_iTrailTimer += gameTime.ElapsedMilli;

            for (int i = 0; i < maxNumToDraw; i++)
            {
                // All four sprites of a slot fade in together, so the left outer alpha stands for
                // the group and one clamp at 1 covers them all.
                if (m_sprLeft[i].Alpha < 1)
                {
                    m_sprLeft[i].Alpha += gameTime.FractionOfSecond;
                    m_sprLeft2[i].Alpha += gameTime.FractionOfSecond;
                    m_sprRight[i].Alpha += gameTime.FractionOfSecond;
                    m_sprRight2[i].Alpha += gameTime.FractionOfSecond;
                    if (m_sprLeft[i].Alpha > 1)
                    {
                        m_sprLeft[i].Alpha = 1;
                        m_sprLeft2[i].Alpha = 1;
                        m_sprRight[i].Alpha = 1;
                        m_sprRight2[i].Alpha = 1;
                    }
                }

                // Once the trail timer passes 50 ms, each slot whose left mark is still right of X
                // = -40 drops one particle at its left outer sprite and one at its right outer
                // sprite.
                if (m_sprLeft[i].Position.X > -40 && m_iTrailTimer > 50)
                {
                    ParticleManager.GetParticle().Initialize(m_sprLeft[i].GetSpriteImage(), m_sprLeft[i].Position, m_sprLeft[i].Depth + 1.0f, 400, new Vector2(),
                                                            true, m_sprRight[i].Color, m_sprRight[i].Color, m_sprRight[i].WidthScale, 1.0f,true, new Vector2());
                    ParticleManager.GetParticle().Initialize(m_sprRight[i].GetSpriteImage(), m_sprRight[i].Position, m_sprRight[i].Depth + 1.0f, 400, new Vector2(),
                                                            true, m_sprRight[i].Color, m_sprRight[i].Color, m_sprRight[i].WidthScale, 1.0f, true, new Vector2());
                }

            }

            // Subtracting keeps the overshoot, so trails stay near a 50 ms rhythm; the check sits
            // after the loop so every slot emits in the same call.
            if (m_iTrailTimer > 50)
                m_iTrailTimer -= 50;
        }

        public void EscapeUpdate(TimeTracker gameTime)
        {
            for (int i = 0; i < maxNumToDraw; i++)
            {
                m_sprLeft[i].Alpha -= gameTime.FractionOfSecond;
                m_sprLeft2[i].Alpha -= gameTime.FractionOfSecond;
                // The clamp follows the left sprites, and the right sprites copy the left alphas,
                // so both sides fade alike.
                if (m_sprLeft[i].Alpha < 0)
                {
                    m_sprLeft[i].Alpha = 0;
                    m_sprLeft2[i].Alpha = 0;
                }

                m_sprRight[i].Alpha = m_sprLeft[i].Alpha;
                m_sprRight2[i].Alpha = m_sprLeft2[i].Alpha;
            }

            // The target fades together with slot 0's marks.
            m_sprTarget.Alpha = m_sprLeft[0].Alpha;
        }

        public void Draw(TimeTracker gameTime)
        {
            for (int i = 0; i < maxNumToDraw; i++)
            {

                // A negative value means the slot has no beat, so its sprites are neither moved
                // nor drawn.
                int beatTime = m_manager.TransitionToIndex(i);



                if (beatTime >= 0)
                {
                    float msPerWidth = 2400;
                    // This is positive while the beat is still ahead; at zero the marks sit on the
                    // target.
                    int timeDelta = beatTime - m_manager.CurTimer;

                    if (i == 0)
                    {
                        // Within 100 ms either side of the beat, the closeness factor rises toward
                        // 1. For example, timeDelta 50 gives 0.5, an overlay alpha of 0.5 / 7 ≈
                        // 0.071 and a mark width of 60 × 1.5 = 90; beyond 100 ms the factor is 0.
                        m_overlay.Alpha = Math.Min(Math.Max(0, (100 - Math.Abs(timeDelta)) / 100.0f), 1) / 7.0f;
                        m_overlay.Draw(gameTime);

                        m_sprLeft[i].WidthScale = widthSpr * (1 + Math.Min(Math.Max(0, (100 - Math.Abs(timeDelta)) / 100.0f), 1));
                        m_sprRight[i].WidthScale = m_sprLeft[i].WidthScale;
                        m_sprLeft2[i].WidthScale = 0.6f * m_sprLeft[i].WidthScale;
                        m_sprRight2[i].WidthScale = 0.6f * m_sprLeft[i].WidthScale;
                    }
                    else
                    {
                        m_sprLeft[i].WidthScale = widthSpr;
                        m_sprRight[i].WidthScale = widthSpr;
                        m_sprLeft2[i].WidthScale = 0.6f * m_sprLeft[i].WidthScale;
                        m_sprRight2[i].WidthScale = 0.6f * m_sprLeft[i].WidthScale;
                    }

                    // Every 2400 ms of distance covers one m_fVisualizerWidth horizontally. Left
                    // marks go left of centre and right marks mirror them.
                    m_sprLeft[i].Position = m_vStartPosition - new Vector2(timeDelta / msPerWidth * m_fVisualizerWidth, 0);
                    // For example, timeDelta 1200 with a visualizer width of 400 puts the left
                    // marks 200 left of centre and the right marks 200 right of it.
                    m_sprLeft2[i].Position = m_vStartPosition - new Vector2(timeDelta / msPerWidth * m_fVisualizerWidth, 0);
                    m_sprRight[i].Position = m_vStartPosition + new Vector2(timeDelta / msPerWidth * m_fVisualizerWidth, 0);
                    m_sprRight2[i].Position = m_vStartPosition + new Vector2(timeDelta / msPerWidth * m_fVisualizerWidth, 0);

                    // Culling tests the left mark only; the right marks mirror it and are drawn or
                    // skipped with it.
                    if (m_sprLeft[i].Position.X > -40)
                    {
                        m_sprLeft[i].Draw(gameTime);
                        m_sprLeft2[i].Draw(gameTime);
                        m_sprRight[i].Draw(gameTime);
                        m_sprRight2[i].Draw(gameTime);
                    }
                }
            }

            // The target is drawn every frame, even when no slot is active.
            m_sprTarget.Draw(gameTime);
        }
    }
}
