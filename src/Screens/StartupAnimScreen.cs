/*
 * Plays a cutscene over a fixed backdrop as a screen. The constructor starts the music, saves the
 * camera's position and zoom, and loads the backdrop and the cutscene. Each Update advances the
 * cutscene. Once its time passes the given length, Update puts the camera back where it was saved
 * and pops the screen with "CutsceneEnded". Input is passed straight to the cutscene.
 */
namespace Screens
{
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework;
    using MusicPlayer;
    using Renderer;
    using Skeleton;

    class StartupAnimScreen : Screen
    {
        private Cutscene.Cutscene m_scene;
        private int m_iCutsceneLen;
        private RenderSprite m_bg;
        Vector2 savePosition;
        float saveZoom;

        public StartupAnimScreen(string cutsceneFile, int length) : base(false, false, false)
        {
            Mp3MusicPlayer.Initialize("music/incompletech/Vibe Ace", true, false);
            // Saved before the cutscene runs so Update can restore the camera after the cutscene
            // has moved it.
            saveZoom = SceneRenderer.GetCameraZoom();
            savePosition = SceneRenderer.GetCameraPosition();
            m_bg = SpriteManager.GetSprite("images/backdrops/briefingroom", SceneRenderer.GetScreenDim() / 2, -10.0f);
            m_scene = CharacterResourceManager.LoadCutscene(cutsceneFile);
            m_iCutsceneLen = length;
        }

        public override void Draw(MathTools.TimeTracker gameTime)
        {
            // The backdrop is drawn before the cutscene.
            m_bg.Draw(gameTime);
            m_scene.Draw(gameTime);
        }

        public override void Update(MathTools.TimeTracker gameTime)
        {
            m_scene.Update(gameTime);

            // Uses a strict comparison, so the screen ends on the first update where the cutscene
            // time is past the length, not when it is equal to it.
            if (m_scene.GetTime() > m_iCutsceneLen)
            {
                SceneRenderer.MoveCamera(savePosition, 0, saveZoom);
                PrototypeDefense.Game1.PopScreen("CutsceneEnded");
            }
        }

        public override void HandleInput(MathTools.TimeTracker gameTime)
        {
            m_scene.HandleInput(gameTime);
        }
    }
}
