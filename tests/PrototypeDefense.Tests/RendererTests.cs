/*
 * Draws sprites into an offscreen 1280×720 target and reads the pixels back to check that depth,
 * not draw order, decides which sprite is in front, and how SurfaceScale sizes and mirrors a
 * sprite. It also checks that the camera moves and zooms gradually over real frames, and that a
 * particle returns to its pool once its life has passed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Renderer;
using Xunit;

namespace PrototypeDefense.Tests
{
    [Collection("Game")]
    public class RendererTests
    {
        /// <summary>
        /// Queues the sprites, flushes them with SpriteManager.Draw into a black render target the
        /// size of the screen and returns its pixels.
        /// </summary>
        private static Color[] Render(GameHarness h, params RenderSprite[] sprites)
        {
            GraphicsDevice device = h.Game.GraphicsDevice;
            SpriteBatch batch = new SpriteBatch(device);
            // Points SceneRenderer at this device, a new batch and the game's content manager, so
            // the sprites queue and draw into this render target.
            SceneRenderer.SetGraphicsDevice(device, null, batch, h.Game.Content);
            RenderTarget2D target = new RenderTarget2D(device, 1280, 720);
            device.SetRenderTarget(target);
            device.Clear(Color.Black);
            // RenderSprite.Draw only queues the sprite; SpriteManager.Draw sends the queue to this
            // batch, so any depth ordering must come from SpriteManager, because Deferred mode
            // draws in the order it is given.
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            foreach (RenderSprite spr in sprites)
            {
                spr.Draw(null);
            }
            SpriteManager.Draw(new GameTime());
            batch.End();
            device.SetRenderTarget(null);
            // GetData fills the array row by row from the top, so pixel (x, y) is at index y ×
            // 1280 + x; for example 200 × 1280 + 200 is (200, 200).
            Color[] pixels = new Color[1280 * 720];
            target.GetData(pixels);
            return pixels;
        }

        private static RenderSprite Square(GameHarness h, Color[] texels, Vector2 position, float depth)
        {
            // A texture one texel high with one texel per colour; SurfaceScale, not the texel
            // count, sets the size on screen.
            Texture2D texture = new Texture2D(h.Game.GraphicsDevice, texels.Length, 1);
            texture.SetData(texels);
            RenderSprite spr = new RenderSprite();
            spr.Texture = texture;
            spr.SurfaceScale = new Vector2(100, 100);
            spr.Position = position;
            spr.Depth = depth;
            return spr;
        }

        [Fact]
        public void DepthNotCallOrderDecidesWhatIsInFront()
        {
            using (GameHarness h = new GameHarness())
            {
                RenderSprite red = Square(h, new[] { Color.Red }, new Vector2(200, 200), 1f);
                RenderSprite blue = Square(h, new[] { Color.Blue }, new Vector2(200, 200), 0.5f);

                // The red sprite at depth 1 covers the blue one at 0.5 in both call orders, so the
                // higher depth is drawn in front.
                Assert.Equal(Color.Red, Render(h, red, blue)[200 * 1280 + 200]);
                Assert.Equal(Color.Red, Render(h, blue, red)[200 * 1280 + 200]);
            }
        }

        [Fact]
        public void SurfaceScaleSetsTheDrawnSizeAndNegativeXMirrors()
        {
            using (GameHarness h = new GameHarness())
            {
                // Left texel red, right texel blue; drawn 200 x 100 about (640, 360), so x 540 to 740.
                RenderSprite spr = Square(h, new[] { Color.Red, Color.Blue }, new Vector2(640, 360), 0f);
                spr.SurfaceScale = new Vector2(-200, 100);
                Color[] pixels = Render(h, spr);

                // x 590 falls in the left half of the 540 to 740 span, yet it shows blue, so the
                // negative X scale has swapped the texels; the thresholds leave room for
                // filtering.
                Assert.True(pixels[360 * 1280 + 590].B > 200 && pixels[360 * 1280 + 590].R < 50);
                Assert.True(pixels[360 * 1280 + 690].R > 200 && pixels[360 * 1280 + 690].B < 50);
                // x 535 and x 745 lie just outside the drawn span, and y 415 lies below its 310 to
                // 410 rows, so these pixels stay black.
                Assert.Equal(Color.Black, pixels[360 * 1280 + 535]);
                Assert.Equal(Color.Black, pixels[360 * 1280 + 745]);
                Assert.Equal(Color.Black, pixels[415 * 1280 + 640]);
            }
        }

        [Fact]
        public void MoveCameraGetsThereOverItsTime()
        {
            using (GameHarness h = new GameHarness())
            {
                // The camera starts at the screen's centre.
                Assert.Equal(new Vector2(640, 360), SceneRenderer.GetCameraPosition());
                SceneRenderer.MoveCamera(new Vector2(840, 360), 1000, 2f);
                h.Frames(1);
                // After one frame both the position and the zoom are strictly between their start
                // and target values, so the move is gradual rather than a jump.
                Assert.InRange(SceneRenderer.GetCameraPosition().X, 641f, 839f);
                Assert.InRange(SceneRenderer.GetCameraZoom(), 1.01f, 1.99f);
                // Waits 1.5 s of real time, half a second past the move's 1000 ms, and then
                // expects the exact target values, so the move must end on its target rather than
                // only get close to it.
                System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
                while (clock.ElapsedMilliseconds < 1500)
                {
                    h.Frames(1);
                }
                Assert.Equal(new Vector2(840, 360), SceneRenderer.GetCameraPosition());
                Assert.Equal(2f, SceneRenderer.GetCameraZoom());
            }
        }

        [Fact]
        public void AParticleEndsAfterItsLife()
        {
            // Needs no GameHarness: the particle manager is used without a running game.
            ParticleManager.Initialize();
            Particle p = ParticleManager.GetParticle();
            p.Initialize(new SpriteImage(), Vector2.Zero, 0f, 100, Vector2.Zero, true, Color.White, Color.White, 10f, 10f);
            TimeTracker t = new TimeTracker();
            // Each update advances 60 ms, so the particle's 100 ms life is still running after one
            // update (60 ms) and has passed after two (120 ms).
            t.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(60)));

            ParticleManager.Update(t);
            // While p is still live, GetParticle hands out a different particle; once its life has
            // passed, p is back in the pool and is handed out again.
            Assert.NotSame(p, ParticleManager.GetParticle());
            ParticleManager.Update(t);
            Assert.Same(p, ParticleManager.GetParticle());
        }
    }
}
