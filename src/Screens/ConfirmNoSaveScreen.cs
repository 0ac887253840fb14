/*
 * A warning screen drawn over a war-room scene. Its constructor sets up two animated characters,
 * the scene sprites, a backdrop and two buttons. Draw puts three centred lines of warning text on
 * the backdrop, Update moves the characters and the buttons along, and HandleInput hands input to
 * the button manager. CONTINUE closes this screen and opens a MenuScreen. CANCEL closes it and
 * opens a StartScreen built with false.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PrototypeDefense;
using Renderer;
using Skeleton;
using System;

namespace Screens
{
    /// <summary>
    /// Screen that warns that the storage device cannot be accessed and progress will not be saved
    /// </summary>
    public class ConfirmNoSaveScreen : Screen
    {
        private ButtonManager m_ButtonManager;
        private RenderSprite m_bg;
        private RenderSprite m_speaker;
        private RenderSprite[] m_spotlight;
        private RenderSprite m_characters;
        private CharacterManager m_science;
        private CharacterManager m_leader;
        private RenderSprite m_backdrop;
        private bool m_bLoadedOptions;
        /// <summary>
        /// Makes Draw run the characters' DrawUpdater once, on the first frame only, before any
        /// normal Draw of those characters.
        /// </summary>
        private bool m_bFirstDraw = true;
        public ConfirmNoSaveScreen()
            : base(false, false, false)
        {

            m_bLoadedOptions = false;
            // The two characters get animation indices 7 and 9, a depth of -3.1, fixed positions
            // on the same line at y = 522, and slightly different scales. The second character is
            // mirrored.
            m_science = new CharacterManager("outfits/others/commander/outfit");
            m_science.SetAnimation(7, 0);
            m_science.WorldPosition = new Vector2(750f, 522f);
            m_science.Depth = -3.1f;
            m_science.SetWorldScale(.55f);
            m_leader = new CharacterManager("outfits/others/colonel/outfit");
            m_leader.SetWorldScale(.52f);
            m_leader.SetAnimation(9, 0);
            m_leader.Mirror = true;
            m_leader.WorldPosition = new Vector2(1075f, 522f);
            m_leader.Depth = -3.1f;

            // Each sprite here gets its own depth value (-10 background, -3 characters, -2.3 to -2
            // spotlights, -1 speaker, 0 backdrop, 0.5 buttons). Draw issues the sprites in an
            // order that does not follow these values.
            m_bg = SpriteManager.GetSprite("images/menus/warRoom/bg", SceneRenderer.GetScreenDim() / 2f, -10f);
            m_spotlight = new RenderSprite[3];
            m_spotlight[0] = SpriteManager.GetSprite("images/menus/warRoom/spotlight", default(Vector2), -2.3f);
            // The first spotlight is positioned only after it is created, because its y depends on
            // its own height. The other two reuse that height, so all three share the same y.
            m_spotlight[0].Position = new Vector2(640f, m_spotlight[0].SurfaceScale.Y / 2f);
            m_spotlight[1] = SpriteManager.GetSprite("images/menus/warRoom/spotlight", new Vector2(200f, m_spotlight[0].SurfaceScale.Y / 2f), -2f);
            m_spotlight[2] = SpriteManager.GetSprite("images/menus/warRoom/spotlight", new Vector2(1080f, m_spotlight[0].SurfaceScale.Y / 2f), -2.1f);
            m_spotlight[0].Alpha = .5f;
            m_spotlight[1].Alpha = .5f;
            m_spotlight[2].Alpha = .5f;
            m_speaker = SpriteManager.GetSprite("images/menus/warRoom/speaker", new Vector2(370f, SceneRenderer.GetScreenDim().Y), -1f);
            m_speaker.SurfaceScale = m_speaker.SurfaceScale * .95f;
            // The origin uses the height already scaled by 0.95, so it matches the sprite's new
            // size.
            m_speaker.Origin = new Vector2(0, m_speaker.SurfaceScale.Y / 2f);
            m_characters = SpriteManager.GetSprite("images/menus/warRoom/characters", new Vector2(940f, 322f), -3f);
            m_ButtonManager = new ButtonManager();

            m_backdrop = SpriteManager.GetSprite("images/menus/blankbutton", SceneRenderer.GetScreenDim() / 2f - new Vector2(0, 120), 0);
            // Stretches the blank button sprite to 4 times its width and 2 times its height,
            // centred 120 units above screen centre, to sit behind the warning text.
            m_backdrop.SurfaceScale = new Vector2(m_backdrop.SurfaceScale.X * 4, m_backdrop.SurfaceScale.Y * 2);

            RenderSprite spr = SpriteManager.GetSprite("images/menus/blankbutton", default(Vector2), 0.5f);
            // The CONTINUE button is placed 20 units above screen centre. CANCEL gets (0, 20)
            // rather than a centre-based position.
            m_ButtonManager.AddButton(new BouncyButton(SceneRenderer.GetScreenDim() / 2f - new Vector2(0, 20), spr, "CONTINUE", StartGame, new Vector2(1f, 0f)));
            spr = SpriteManager.GetSprite("images/menus/blankbutton", default(Vector2), 0.5f);
            m_ButtonManager.AddButton(new BouncyButton(new Vector2(0, 20), spr, "CANCEL", ResetController, new Vector2(1f, 0f)));

            // Enter is called only after both buttons have been added.
            m_ButtonManager.Enter();

        }

        /// <summary>
        /// Pops this screen before creating the next screen.
        /// </summary>
        public void StartGame()
        {
            Game1.PopScreen("");
            new MenuScreen();
        }

        public void ResetController()
        {
            Game1.PopScreen("");
            new StartScreen(false);
        }

        public override void Draw(TimeTracker gameTime)
        {

            m_backdrop.Draw(gameTime);
            String title = "Unable to access storage device.";
            // Each line is centred by moving it left by half its measured width, then raised 180,
            // 140 or 100 units above screen centre. A string 400 wide starts 200 left of centre.
            SceneRenderer.DrawString(fonts.MenuMedium, title, SceneRenderer.GetScreenDim() / 2f - new Vector2(SceneRenderer.GetStringWidth(fonts.MenuMedium, title) / 2f, 180), Color.Black);
            title = "If you continue your progress will not be saved.";
            SceneRenderer.DrawString(fonts.MenuMedium, title, SceneRenderer.GetScreenDim() / 2f - new Vector2(SceneRenderer.GetStringWidth(fonts.MenuMedium, title) / 2f, 140), Color.Black);
            title = "Are you sure you wish to continue?";
            SceneRenderer.DrawString(fonts.MenuMedium, title, SceneRenderer.GetScreenDim() / 2f - new Vector2(SceneRenderer.GetStringWidth(fonts.MenuMedium, title) / 2f, 100), Color.Black);

            if (m_bFirstDraw)
            {
                m_science.DrawUpdater(gameTime);
                m_leader.DrawUpdater(gameTime);
                m_bFirstDraw = false;
            }
            m_science.Draw(gameTime);
            m_leader.Draw(gameTime);
            m_ButtonManager.Draw(gameTime);
            m_bg.Draw(gameTime);
            m_spotlight[0].Draw(gameTime);
            m_spotlight[1].Draw(gameTime);
            m_spotlight[2].Draw(gameTime);
            m_speaker.Draw(gameTime);
            m_characters.Draw(gameTime);
        }
        public override void HandleInput(TimeTracker gameTime)
        {
            m_ButtonManager.HandleInput(gameTime);
        }
        public override void Update(TimeTracker gameTime)
        {
            m_science.Update(gameTime);
            m_leader.Update(gameTime);
            m_ButtonManager.Update(gameTime);

        }
    }
}
