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

    public static class SceneRenderer
    {
        private static GraphicsDevice sm_device;
        private static BasicEffect sm_effect;
        private static SpriteBatch sm_spriteBatch;
        private static ContentManager sm_content;
        private static Rectangle sm_projectionRect;
        private static Random sm_random = new Random();

        public static void SetGraphicsDevice(GraphicsDevice device, BasicEffect effect, SpriteBatch spriteBatch, ContentManager content)
        {
            sm_device = device;
            sm_effect = effect;
            sm_spriteBatch = spriteBatch;
            sm_content = content;
        }

        public static void SetProjectionRectSpace(Rectangle r) { sm_projectionRect = r; }
        public static Rectangle GetProjectionRect() { return sm_projectionRect; }
        public static Vector2 GetScreenDim() { return new Vector2(1280, 720); }
        public static float GetRand(float min, float max) { return min + (float)sm_random.NextDouble() * (max - min); }
        public static ContentManager GetContentManager() { return sm_content; }
        public static Effect GetEffect() { return sm_effect; }
        public static void SetActiveTexture(Texture2D t) { }
        public static void IniFrame(bool b) { }
        public static void DrawString(fonts font, string s, Vector2 topLeft, Color c) { }
        public static void DrawString(fonts font, string s, Vector2 topLeft, Color c, Vector2 scale) { }
        public static void DrawPixelSpaceString(fonts font, string s, Vector2 topLeft, Color c) { }
        public static float GetStringWidth(fonts font, string s) { return 0; }
        public static void DrawRenderSprite(RenderSprite spr) { }
        public static Vector2 GetCameraPosition() { return Vector2.Zero; }
        public static float GetCameraZoom() { return 1; }
        public static void MoveCamera(Vector2 position, float time, float zoom) { }
    }
}
