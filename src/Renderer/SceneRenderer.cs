using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Renderer
{
    public enum fonts
    {
        ArcadeClassic, BebasNueLarge, Clean, File, Font12px, Font16px, GAME_FONT, MENU_FONT, MODESTO, Menu,
        MenuMedium, MenuSmall, MicroNormal, Microsoft_Sans_Serif_20, Normal, SCORE_FONT, TitleFont, arialLarge,
        arialStandard, eurostile, game, georgia24, georgia42, menu, menuFont, small
    }

    /// <summary>
    /// The drawing state shared by the screens: the SpriteBatch and content Game1 hands over, the
    /// fonts, the camera and a random source. Text is queued like sprites and drawn by
    /// SpriteManager.Draw in front of the sprites of the same flush.
    /// The camera position is the world point shown at the centre of the screen and the zoom scales
    /// the world about it; the default (640, 360) at zoom 1 makes world and screen coordinates equal.
    /// </summary>
    public static class SceneRenderer
    {
        private static GraphicsDevice sm_device;
        private static BasicEffect sm_effect;
        private static SpriteBatch sm_spriteBatch;
        private static ContentManager sm_content;
        private static Rectangle sm_projectionRect;
        private static Random sm_random = new Random();
        private static SpriteFont[] sm_fonts = new SpriteFont[Enum.GetValues(typeof(fonts)).Length];

        private static Vector2 sm_vCameraFrom = new Vector2(640, 360);
        private static Vector2 sm_vCameraTo = new Vector2(640, 360);
        private static float sm_fZoomFrom = 1f;
        private static float sm_fZoomTo = 1f;
        private static float sm_fMoveTime;
        private static float sm_fMoveElapsed;
        private static TimeSpan sm_lastCameraTime;

        public static void SetGraphicsDevice(GraphicsDevice device, BasicEffect effect, SpriteBatch spriteBatch, ContentManager content)
        {
            sm_device = device;
            sm_effect = effect;
            sm_spriteBatch = spriteBatch;
            sm_content = content;
            sm_fonts = new SpriteFont[sm_fonts.Length];
            MoveCamera(GetScreenDim() / 2f, 0, 1f);
            sm_lastCameraTime = TimeSpan.Zero;
        }

        public static void SetProjectionRectSpace(Rectangle r) { sm_projectionRect = r; }
        public static Rectangle GetProjectionRect() { return sm_projectionRect; }
        public static Vector2 GetScreenDim() { return new Vector2(1280, 720); }
        public static float GetRand(float min, float max) { return min + (float)sm_random.NextDouble() * (max - min); }
        public static ContentManager GetContentManager() { return sm_content; }
        public static Effect GetEffect() { return sm_effect; }
        public static void SetActiveTexture(Texture2D t) { }
        public static void IniFrame(bool b) { }

        internal static SpriteBatch GetSpriteBatch() { return sm_spriteBatch; }

        /// <summary>
        /// The font "fonts/&lt;member&gt;", loaded the first time it is asked for.
        /// </summary>
        internal static SpriteFont GetFont(fonts font)
        {
            if (sm_fonts[(int)font] == null)
            {
                sm_fonts[(int)font] = sm_content.Load<SpriteFont>("fonts/" + font.ToString());
            }
            return sm_fonts[(int)font];
        }

        /// <summary>
        /// Queues text with its top-left corner at a world point (moved by the camera).
        /// </summary>
        public static void DrawString(fonts font, string s, Vector2 topLeft, Color c)
        {
            SpriteManager.QueueString(font, s, topLeft, c, Vector2.One, false);
        }

        public static void DrawString(fonts font, string s, Vector2 topLeft, Color c, Vector2 scale)
        {
            SpriteManager.QueueString(font, s, topLeft, c, scale, false);
        }

        /// <summary>
        /// Queues text at a screen pixel, where the camera does not move it.
        /// </summary>
        public static void DrawPixelSpaceString(fonts font, string s, Vector2 topLeft, Color c)
        {
            SpriteManager.QueueString(font, s, topLeft, c, Vector2.One, true);
        }

        public static float GetStringWidth(fonts font, string s)
        {
            return GetFont(font).MeasureString(s).X;
        }

        public static void DrawRenderSprite(RenderSprite spr)
        {
            SpriteManager.QueueSprite(spr);
        }

        public static Vector2 GetCameraPosition()
        {
            return Vector2.Lerp(sm_vCameraFrom, sm_vCameraTo, CameraProgress());
        }

        public static float GetCameraZoom()
        {
            return MathHelper.Lerp(sm_fZoomFrom, sm_fZoomTo, CameraProgress());
        }

        /// <summary>
        /// Moves the camera from where it is now to centre on position at zoom, evenly over time ms
        /// (at once when time is 0).
        /// </summary>
        public static void MoveCamera(Vector2 position, float time, float zoom)
        {
            sm_vCameraFrom = GetCameraPosition();
            sm_fZoomFrom = GetCameraZoom();
            sm_vCameraTo = position;
            sm_fZoomTo = zoom;
            sm_fMoveTime = time;
            sm_fMoveElapsed = 0;
        }

        /// <summary>
        /// Advances a camera move by the draw time passed since the last call.
        /// </summary>
        internal static void UpdateCamera(GameTime gameTime)
        {
            if (gameTime.TotalGameTime > sm_lastCameraTime)
            {
                sm_fMoveElapsed += (float)(gameTime.TotalGameTime - sm_lastCameraTime).TotalMilliseconds;
            }
            sm_lastCameraTime = gameTime.TotalGameTime;
        }

        private static float CameraProgress()
        {
            return sm_fMoveTime <= 0 ? 1f : Math.Min(1f, sm_fMoveElapsed / sm_fMoveTime);
        }
    }
}
