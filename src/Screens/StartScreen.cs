/*
 * Title screen that builds a war-room scene from sprites and two animated characters, with one
 * bouncy button. Selecting the button calls StartGame, which records the detected controller and
 * starts the button's exit. Update then waits until the button stops moving before it pops this
 * screen. It then constructs either the menu screen or the no-save confirmation screen, depending
 * on Game1.CanSave. Separately, HandleInput loads the global options once, on the first activate
 * or start press from the active menu controller.
 */
using Renderer;
using Microsoft.Xna.Framework;
using PrototypeDefense;

namespace Screens
{
    public class StartScreen : Screen
    {
        private ButtonManager m_ButtonManager;
        /// <summary>
        /// Set by StartGame; it stops button input and arms the screen change in Update.
        /// </summary>
        private bool m_bRoundActive = false;

        private RenderSprite m_bg;
        private RenderSprite m_speaker;
        private RenderSprite[] m_spotlight;
        private RenderSprite m_characters;
        private Skeleton.CharacterManager m_science;
        private Skeleton.CharacterManager m_leader;
        /// <summary>
        /// Guards Game1.LoadGlobalOptions so it runs at most once per screen instance.
        /// </summary>
        private bool m_bLoadedOptions = false;

        /// <summary>
        /// On the first draw, both characters get a DrawUpdater pass before their normal Draw.
        /// </summary>
        private bool m_bFirstDraw = true;

        public StartScreen(bool isFirst)
            : base(false, false, false)
        {
            m_bLoadedOptions = false;
            m_science = new Skeleton.CharacterManager("outfits/others/commander/outfit");
            m_science.SetAnimation(7, 0);
            m_science.WorldPosition = new Vector2(750, 522);
            m_science.Depth = -3.1f;
            m_science.SetWorldScale(0.55f);
            m_leader = new Skeleton.CharacterManager("outfits/others/colonel/outfit");
            m_leader.SetWorldScale(0.52f);
            m_leader.SetAnimation(9, 0);
            m_leader.Mirror = true;
            m_leader.WorldPosition = new Vector2(1075, 522);
            m_leader.Depth = -3.1f;

            m_bg = SpriteManager.GetSprite("images/menus/warRoom/bg", SceneRenderer.GetScreenDim()/2, -10);
            m_spotlight = new RenderSprite[3];
            m_spotlight[0] = SpriteManager.GetSprite("images/menus/warRoom/spotlight", Vector2.Zero, -2.3f);
            // Spotlight 0 is placed after creation because its y depends on its own SurfaceScale.
            // Spotlights 1 and 2 reuse that same y, so all three sit at one height.
            m_spotlight[0].Position = new Vector2(640, m_spotlight[0].SurfaceScale.Y / 2);
            m_spotlight[1] = SpriteManager.GetSprite("images/menus/warRoom/spotlight", new Vector2(200, m_spotlight[0].SurfaceScale.Y / 2), -2);
            m_spotlight[2] = SpriteManager.GetSprite("images/menus/warRoom/spotlight", new Vector2(1080, m_spotlight[0].SurfaceScale.Y / 2), -2.1f);
            m_spotlight[0].Alpha = 0.5f;
            m_spotlight[1].Alpha = 0.5f;
            m_spotlight[2].Alpha = 0.5f;
            m_speaker = SpriteManager.GetSprite("images/menus/warRoom/speaker", new Vector2(370, SceneRenderer.GetScreenDim().Y), -1f);
            // Shrinks the speaker to 95% before its origin is computed, so the origin uses the
            // scaled height.
            m_speaker.SurfaceScale = m_speaker.SurfaceScale * 0.95f;
            // The origin at the left edge and mid-height anchors the speaker's vertical centre on
            // the bottom of the screen.
            m_speaker.Origin = new Vector2(0, m_speaker.SurfaceScale.Y / 2);
            m_characters = SpriteManager.GetSprite("images/menus/warRoom/characters", new Vector2(940, 322), -3f);

            m_bRoundActive = false;
            m_ButtonManager = new ButtonManager();

            // The first start shows the PressA image with a spacebar hint. Otherwise a blank
            // button, widened to twice its width, asks for Start on the wanted controller. Both
            // buttons call StartGame.
            if (isFirst)
            {
                RenderSprite startButton = SpriteManager.GetSprite("images/menus/PressA", Vector2.Zero, .5f);
                m_ButtonManager.AddButton(new BouncyButton(SceneRenderer.GetScreenDim()/2 - new Vector2(0,50), startButton, "", "\n\n(or spacebar)", new BouncyButton.SelectFunc(StartGame),
                    new Vector2(1, 0)));
            }
            else
            {
                RenderSprite startButton = SpriteManager.GetSprite("images/menus/blankbutton", Vector2.Zero, .5f);
                startButton.SurfaceScale = new Vector2(startButton.SurfaceScale.X*2, startButton.SurfaceScale.Y);
                m_ButtonManager.AddButton(new BouncyButton(SceneRenderer.GetScreenDim() / 2 - new Vector2(0,50), startButton, "controller you wish to use", "Press Start on the", new BouncyButton.SelectFunc(StartGame),
                    new Vector2(1, 0)));
            }
            m_ButtonManager.Enter();

            // Stays -1 until StartGame stores the detected controller index.
            ControlManager.ActiveMenuIndex = -1;
            Game1.ResetSaveState();
        }

        public void StartGame()
        {
            m_bRoundActive = true;
            ControlManager.ActiveMenuIndex = ControlManager.DetectInput();
            // Exit starts the button moving off; Update waits on IsMoving before leaving the
            // screen.
            m_ButtonManager.Exit();
        }

        public override void Draw(TimeTracker gameTime)
        {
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
            if (!m_bRoundActive)
            {
                m_ButtonManager.HandleInput(gameTime);
            }

            // ActiveMenuIndex is -1 until StartGame has run, so this check uses that value before
            // a controller is chosen.
            if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex) ||ControlManager.PressedStart(ControlManager.ActiveMenuIndex))
            {
                if (!m_bLoadedOptions)
                {
                    Game1.LoadGlobalOptions();
                    m_bLoadedOptions = true;
                }
            }
        }

        public override void Update(TimeTracker gameTime)
        {
            m_science.Update(gameTime);
            m_leader.Update(gameTime);
            m_ButtonManager.Update(gameTime);

            // The screen change waits until the exit movement finishes, so the button animation
            // can complete.
            if (m_bRoundActive && !m_ButtonManager.IsMoving())
            {
                Game1.PopScreen("");

                if (Game1.CanSave())
                {
                    new MenuScreen();
                }
                else
                {
                    new ConfirmNoSaveScreen();
                }
                
            }
        }
    }
}
