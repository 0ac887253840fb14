/*
 * Runs the main menu: it builds the war-room scenery, two animated characters and four button
 * groups, then uses a few flags to pick which group is drawn and takes input. A new game goes
 * through an overwrite confirmation when progress exists, then difficulty, then controller choice,
 * while loading goes straight to controller choice. Picking a controller stores the next screen's
 * constructor call in exitFunc and starts the main buttons' exit animation. Update waits for that
 * animation to end, pops this screen and calls exitFunc. Opening a step through StartRound,
 * StartSelecting, LoadRound or Challenge resets a 500 ms wait before input is read again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using MathTools;
using System;
using Renderer;
using PrototypeDefense;
using System.Linq;

using Skeleton;

namespace Screens
{
    public class MenuScreen : Screen
    {
        public delegate void SelectFunc();

        /// <summary>
        /// Main menu buttons; Update waits for this group's exit animation before leaving the
        /// screen.
        /// </summary>
        ButtonManager m_ButtonManager;
        /// <summary>
        /// Controller choices, shown while m_bSelectingController is set and the difficulty step is
        /// not.
        /// </summary>
        ButtonManager m_ButtonManagerControls;
        /// <summary>
        /// Difficulty choices, shown and read while m_bSelectingDifficulty is set.
        /// </summary>
        ButtonManager m_ButtonManagerDifficulty;
        /// <summary>
        /// CONTINUE and CANCEL for overwriting saved progress, shown while m_bConfirming is set and
        /// neither other step is open.
        /// </summary>
        ButtonManager m_ButtonManagerConfirm;

        /// <summary>
        /// Assigned just before ButtonsExit; Update calls it once the main buttons stop moving, so
        /// it must be set before m_bRoundActive becomes true.
        /// </summary>
        SelectFunc exitFunc;

        /// <summary>
        /// True once a destination is chosen; it stops the main buttons taking input and makes
        /// Update leave the screen.
        /// </summary>
        bool m_bRoundActive = false;

        RenderSprite m_bg;

        RenderSprite m_speaker;

        RenderSprite[] m_spotlight = new RenderSprite[3];

        RenderSprite m_characters;

        RenderSprite newGameConfirmBg;

        CharacterManager m_science;

        CharacterManager m_leader;

        /// <summary>
        /// Level handed to the next screen; 0 means a fresh game, which LoadLevelFunc treats as a
        /// progress reset.
        /// </summary>
        int m_iLevelLoad = 0;

        bool m_bSelectingController = false;
        bool m_bSelectingDifficulty = false;

        /// <summary>
        /// Milliseconds left before HandleInput reads anything; input is ignored for the first 500
        /// ms after construction and after each reset.
        /// </summary>
        int waitTime = 500;

        /// <summary>
        /// Trial state captured at construction; Update compares it with the live state to rebuild
        /// the menu once a purchase ends the trial.
        /// </summary>
        bool isTrial;

        bool m_bChallenge = false;

        bool m_bConfirming = false;

        /// <summary>
        /// Phase in radians of the speaker's squash animation, wrapped to stay within one turn.
        /// </summary>
        float warpTimer = 0;

        public MenuScreen()
            : base(false, false, false)
        {
            isTrial = Game1.IsTrial();

            m_science = new CharacterManager("outfits/others/commander/outfit");
            m_science.SetAnimation(7);
            m_science.AnimSpeed = 0.5f;
            m_science.WorldPosition = new Vector2(750, 522);
            m_science.Depth = -3.1f;
            m_science.SetWorldScale(0.55f);

            m_leader = new CharacterManager("outfits/others/colonel/outfit");
            m_leader.SetWorldScale(0.52f);
            m_leader.SetAnimation(9);
            m_leader.Mirror = true;
            m_leader.WorldPosition = new Vector2(1075, 522);
            m_leader.Depth = -3.1f;

            m_bg = SpriteManager.GetSprite("images/menus/warRoom/bg", SceneRenderer.GetScreenDim() / 2, -10f);

            m_spotlight[0] = SpriteManager.GetSprite("images/menus/warRoom/spotlight", Vector2.Zero, -2.3f);
            // Spotlight 0 is placed after creation because its vertical position depends on its
            // own height; the other two reuse that height so all three share the same vertical
            // position.
            m_spotlight[0].Position = new Vector2(640, m_spotlight[0].SurfaceScale.Y / 2);
            m_spotlight[1] = SpriteManager.GetSprite("images/menus/warRoom/spotlight", new Vector2(200, m_spotlight[0].SurfaceScale.Y / 2), -2f);
            m_spotlight[2] = SpriteManager.GetSprite("images/menus/warRoom/spotlight", new Vector2(1080, m_spotlight[0].SurfaceScale.Y / 2), -2.1f);

            m_spotlight[0].Alpha = 0.5f;
            m_spotlight[1].Alpha = 0.5f;
            m_spotlight[2].Alpha = 0.5f;

            m_speaker = SpriteManager.GetSprite("images/menus/warRoom/speaker", new Vector2(370, SceneRenderer.GetScreenDim().Y), -1);
            m_speaker.SurfaceScale = m_speaker.SurfaceScale * 0.95f;
            // The origin sits at the midpoint of the left edge; Update recomputes scale and origin
            // each frame, and its phase-0 scale is the same 0.95.
            m_speaker.Origin = new Vector2(0, m_speaker.SurfaceScale.Y / 2);

            m_characters = SpriteManager.GetSprite("images/menus/warRoom/characters", new Vector2(940, 322), -3);

            newGameConfirmBg = SpriteManager.GetSprite("images/menus/blankbutton", new Vector2(870, 250), 0);
            newGameConfirmBg.SurfaceScale = newGameConfirmBg.SurfaceScale * 2;

            m_bRoundActive = false;

            m_ButtonManager = new ButtonManager();

            // With saved progress, LOAD GAME is added first and takes the explicit position;
            // otherwise NEW GAME does. In every group only the first button is given a position.
            if (Game1.GetCurrentLevel() > 0)
            {
                m_ButtonManager.AddButton(new BouncyButtonSide(new Vector2(150, SceneRenderer.GetScreenDim().Y - 100), SpriteManager.GetSprite("images/menus/blankbutton", Vector2.Zero, 0.5f), "LOAD GAME", LoadRound));
                m_ButtonManager.AddButton(new BouncyButtonSide(Vector2.Zero, SpriteManager.GetSprite("images/menus/blankbutton", Vector2.Zero, 0.5f), "NEW GAME", StartRound));
            }
            else
            {
                m_ButtonManager.AddButton(new BouncyButtonSide(new Vector2(150, SceneRenderer.GetScreenDim().Y - 100), SpriteManager.GetSprite("images/menus/blankbutton", Vector2.Zero, 0.5f), "NEW GAME", StartRound));
            }

            Game1.GetLevelsWon().Last<int>();

            // The purchase button exists only in trial mode; Update rebuilds the screen when the
            // trial ends, so the button disappears.
            if (Game1.IsTrial())
            {
                RenderSprite fullButton = SpriteManager.GetSprite("images/menus/blankbutton", Vector2.Zero, 0.5f);
                fullButton.Color = Color.Lime;
                m_ButtonManager.AddButton(new BouncyButtonSide(Vector2.Zero, fullButton, "GAME", "PURCHASE", Purchase));
            }

            m_ButtonManager.AddButton(new BouncyButtonSide(Vector2.Zero, SpriteManager.GetSprite("images/menus/blankbutton", Vector2.Zero, 0.5f), "ROOM", "TROPHY", Trophy));

            m_ButtonManager.AddButton(new BouncyButtonSide(Vector2.Zero, SpriteManager.GetSprite("images/menus/blankbutton", Vector2.Zero, 0.5f), "CREDITS", CreditScreen));

            m_ButtonManager.AddButton(new BouncyButtonSide(Vector2.Zero, SpriteManager.GetSprite("images/menus/blankbutton", Vector2.Zero, 0.5f), "CONTROLLER", "CHANGE", Restart));

            m_ButtonManager.AddButton(new BouncyButtonSide(Vector2.Zero, SpriteManager.GetSprite("images/menus/blankbutton", Vector2.Zero, 0.5f), "QUIT GAME", ExitGame));

            // Only the main group is entered here; the other groups are drawn and read only while
            // their flags are set.
            m_ButtonManager.Enter();

            m_ButtonManagerControls = new ButtonManager();
            m_ButtonManagerControls.AddButton(new BouncyButton(SceneRenderer.GetScreenDim() / 2 - new Vector2(-250, 80), SpriteManager.GetSprite("images/menus/blankbutton", Vector2.Zero, 0.5f), "KEYBOARD", new BouncyButton.SelectFunc(SetKeyboard), new Vector2(-1, 0)));
            m_ButtonManagerControls.AddButton(new BouncyButton(Vector2.Zero, SpriteManager.GetSprite("images/menus/blankbutton", Vector2.Zero, 0.5f), "GUITAR", new BouncyButton.SelectFunc(SetGuitar), new Vector2(-1, 0)));
            m_ButtonManagerControls.AddButton(new BouncyButton(Vector2.Zero, SpriteManager.GetSprite("images/menus/blankbutton", Vector2.Zero, 0.5f), "DRUMS", new BouncyButton.SelectFunc(SetDrums), new Vector2(-1, 0)));
            m_ButtonManagerControls.AddButton(new BouncyButton(Vector2.Zero, SpriteManager.GetSprite("images/menus/blankbutton", Vector2.Zero, 0.5f), "CONTROLLER", new BouncyButton.SelectFunc(SetController), new Vector2(-1, 0)));
            m_ButtonManagerControls.AddButton(new BouncyButton(Vector2.Zero, SpriteManager.GetSprite("images/menus/blankbutton", Vector2.Zero, 0.5f), "(LEFTY)", "GUITAR", new BouncyButton.SelectFunc(SetGuitarLeft), new Vector2(-1, 0)));

            m_ButtonManagerDifficulty = new ButtonManager();
            m_ButtonManagerDifficulty.AddButton(new BouncyButton(SceneRenderer.GetScreenDim() / 2 - new Vector2(-250, 80), SpriteManager.GetSprite("images/menus/blankbutton", Vector2.Zero, 0.5f), "EASY", new BouncyButton.SelectFunc(SetEasy), new Vector2(-1, 0)));
            m_ButtonManagerDifficulty.AddButton(new BouncyButton(Vector2.Zero, SpriteManager.GetSprite("images/menus/blankbutton", Vector2.Zero, 0.5f), "NORMAL", new BouncyButton.SelectFunc(SetNormal), new Vector2(-1, 0)));
            m_ButtonManagerDifficulty.AddButton(new BouncyButton(Vector2.Zero, SpriteManager.GetSprite("images/menus/blankbutton", Vector2.Zero, 0.5f), "HARD", new BouncyButton.SelectFunc(SetHard), new Vector2(-1, 0)));
            // Preselects NORMAL, the second button added.
            m_ButtonManagerDifficulty.SelectIndex(1);

            m_ButtonManagerConfirm = new ButtonManager();
            m_ButtonManagerConfirm.AddButton(new BouncyButton(SceneRenderer.GetScreenDim() / 2 - new Vector2(-250, 0), SpriteManager.GetSprite("images/menus/blankbutton", Vector2.Zero, 0.5f), "CONTINUE", StartSelecting, new Vector2(-1, 0)));
            m_ButtonManagerConfirm.AddButton(new BouncyButton(Vector2.Zero, SpriteManager.GetSprite("images/menus/blankbutton", Vector2.Zero, 0.5f), "CANCEL", Cancel, new Vector2(-1, 0)));

            MusicPlayer.Mp3MusicPlayer.Initialize("music/incompletech/Vibe Ace", true);
        }

        /// <summary>
        /// Marks the screen as leaving and starts the exit animation of the main and controller
        /// buttons; Update completes the transition once m_ButtonManager stops moving.
        /// </summary>
        public void ButtonsExit()
        {
            m_bRoundActive = true;
            m_ButtonManager.Exit();
            m_ButtonManagerControls.Exit();
        }

        /// <summary>
        /// Shows the purchase screen for the controller currently driving the menu, without leaving
        /// this screen.
        /// </summary>
        public void Purchase()
        {
            Game1.ShowPurchaseScreen(ControlManager.ActiveMenuIndex);
        }

        /// <summary>
        /// CHANGE CONTROLLER goes back to StartScreen through the same exit path as starting a
        /// game.
        /// </summary>
        public void Restart()
        {
            exitFunc = RestartFunc;
            ButtonsExit();
        }

        public void RestartFunc()
        {
            new StartScreen(false);
        }

        public void LoadLevel()
        {
            exitFunc = LoadLevelFunc;
            ButtonsExit();
        }

        /// <summary>
        /// Level 0 means a fresh game, so progress is reset and options saved before the next
        /// screen is built, even in challenge mode when the current level is 0. Example: LOAD GAME
        /// at level 4 skips the reset and opens LevelSelector(4, 4), while NEW GAME opens
        /// RoundManager(0, true).
        /// </summary>
        public void LoadLevelFunc()
        {
            if (m_iLevelLoad == 0)
            {
                Game1.ResetProgress();
                Game1.SaveGlobalOptions();
            }

            if (m_bChallenge)
            {
                new ChallengeScreen();
            }
            else if (m_iLevelLoad == 0)
            {
                new RoundManager(m_iLevelLoad, true);
            }
            else
            {
                new LevelSelector(m_iLevelLoad, m_iLevelLoad);
            }
        }

        public void Dance()
        {
            exitFunc = DanceFunc;
            ButtonsExit();
        }

        public void DanceFunc()
        {
            new DanceScreen();
        }

        /// <summary>
        /// Goes straight to controller choice with the current level and the challenge flag, which
        /// LoadLevelFunc checks before anything else; backing out of controller choice clears the
        /// flag.
        /// </summary>
        public void Challenge()
        {
            m_bSelectingController = true;
            m_iLevelLoad = Game1.GetCurrentLevel();
            waitTime = 500;
            m_bChallenge = true;
        }

        public void Trophy()
        {
            exitFunc = TrophyFunc;
            ButtonsExit();
        }

        public void TrophyFunc()
        {
            new TrophyRoom();
        }

        /// <summary>
        /// Each difficulty setter closes the difficulty step and opens controller choice, passing
        /// 0, 1 or 2 for EASY, NORMAL or HARD.
        /// </summary>
        public void SetEasy()
        {
            m_bSelectingDifficulty = false;
            m_bSelectingController = true;
            Game1.SetDifficulty(0);
        }

        public void SetNormal()
        {
            m_bSelectingDifficulty = false;
            m_bSelectingController = true;
            Game1.SetDifficulty(1);
        }

        public void SetHard()
        {
            m_bSelectingDifficulty = false;
            m_bSelectingController = true;
            Game1.SetDifficulty(2);
        }

        /// <summary>
        /// Each controller setter records the controller type and then leaves the menu through
        /// LoadLevel.
        /// </summary>
        public void SetKeyboard()
        {
            ControlManager.SetController(PlayerControllerType.Keyboard);
            LoadLevel();
        }

        public void SetGuitar()
        {
            ControlManager.SetController(PlayerControllerType.GuitarHero);
            LoadLevel();
        }

        public void SetGuitarLeft()
        {
            ControlManager.SetController(PlayerControllerType.GuitarHeroLeft);
            LoadLevel();
        }

        public void SetDrums()
        {
            ControlManager.SetController(PlayerControllerType.Drums);
            LoadLevel();
        }

        public void SetController()
        {
            ControlManager.SetController(PlayerControllerType.Xbox);
            LoadLevel();
        }

        /// <summary>
        /// With saved progress a new game first asks for confirmation, because LoadLevelFunc will
        /// reset it for level 0; without progress it goes straight to difficulty with level 0.
        /// </summary>
        public void StartRound()
        {
            if (Game1.GetCurrentLevel() > 0)
            {
                m_bConfirming = true;
                waitTime = 500;
            }
            else
            {
                m_bConfirming = false;
                m_bSelectingDifficulty = true;
                m_iLevelLoad = 0;
                waitTime = 500;
            }
        }

        /// <summary>
        /// CONTINUE on the confirmation does the same as StartRound's no-progress branch.
        /// </summary>
        public void StartSelecting()
        {
            m_bConfirming = false;
            m_bSelectingDifficulty = true;
            m_iLevelLoad = 0;
            waitTime = 500;
        }

        public void Cancel()
        {
            m_bConfirming = false;
        }

        /// <summary>
        /// Skips the confirmation and difficulty steps and keeps the saved level, so LoadLevelFunc
        /// opens the level selector instead of resetting.
        /// </summary>
        public void LoadRound()
        {
            m_bSelectingController = true;
            m_iLevelLoad = Game1.GetCurrentLevel();
            waitTime = 500;
        }

        /// <summary>
        /// Characters are advanced with DrawUpdater before drawing. At most one step is drawn:
        /// difficulty wins over controller choice and both win over the confirmation, the same
        /// precedence HandleInput uses.
        /// </summary>
        public override void Draw(TimeTracker gameTime)
        {
            m_science.DrawUpdater(gameTime);
            m_leader.DrawUpdater(gameTime);

            m_science.Draw(gameTime);
            m_leader.Draw(gameTime);

            m_ButtonManager.Draw(gameTime);
            
            if (m_bSelectingDifficulty)
            {
                m_ButtonManagerDifficulty.Draw(gameTime);
            }
            else if (m_bSelectingController)
            {
                m_ButtonManagerControls.Draw(gameTime);
            }
            else if (m_bConfirming)
            {
                newGameConfirmBg.Draw(gameTime);
                SceneRenderer.DrawString(Renderer.fonts.menu, "Are you sure you", new Vector2(700, 170), Color.Black);
                SceneRenderer.DrawString(Renderer.fonts.menu, "want to start a new game?", new Vector2(650, 210), Color.Black);
                SceneRenderer.DrawString(Renderer.fonts.menu, "This will remove all", new Vector2(700, 250), Color.Black);
                SceneRenderer.DrawString(Renderer.fonts.menu, "your progress so far.", new Vector2(700, 290), Color.Black);
                m_ButtonManagerConfirm.Draw(gameTime);
            }

            m_bg.Draw(gameTime);

            m_spotlight[0].Draw(gameTime);
            m_spotlight[1].Draw(gameTime);
            m_spotlight[2].Draw(gameTime);

            m_speaker.Draw(gameTime);

            m_characters.Draw(gameTime);
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            // Input waits until the wait time has run out and the main, controller and difficulty
            // groups have all stopped animating.
            if (waitTime <= 0 && !m_ButtonManager.IsMoving() && !m_ButtonManagerControls.IsMoving() && !m_ButtonManagerDifficulty.IsMoving())
            {
                // The main buttons take input only when no destination has been chosen and no step
                // is open.
                if (!m_bRoundActive && !m_bSelectingController && !m_bSelectingDifficulty && !m_bConfirming)
                {
                    m_ButtonManager.HandleInput(gameTime);
                }
                else if (m_bSelectingDifficulty)
                {
                    m_ButtonManagerDifficulty.HandleInput(gameTime);

                    // Back or B closes the current step; from difficulty this returns to the main
                    // buttons.
                    if (ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex) ||
                        ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B))
                    {
                        m_bSelectingDifficulty = false;
                    }
                }
                else if (m_bSelectingController)
                {
                    m_ButtonManagerControls.HandleInput(gameTime);

                    if (ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex) ||
                        ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B))
                    {
                        // Backing out of controller choice also clears the challenge flag, so a
                        // later LOAD GAME or NEW GAME is not sent to ChallengeScreen.
                        m_bSelectingController = false;
                        m_bChallenge = false;
                    }
                }
                else if (m_bConfirming)
                {
                    m_ButtonManagerConfirm.HandleInput(gameTime);

                    if (ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex) ||
                        ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B))
                    {
                        m_bConfirming = false;
                    }
                }
            }
        }

        /// <summary>
        /// Credits and quit act at once, without the exit animation or popping this screen.
        /// </summary>
        public void CreditScreen()
        {
            new CreditScreen();
        }

        public void ExitGame()
        {
            Game1.ExitGame();
        }

        public override void Update(TimeTracker gameTime)
        {
            m_science.Update(gameTime);
            m_leader.Update(gameTime);

            // The phase advances by three times FractionOfSecond and wraps after a full turn of 2
            // pi.
            warpTimer += gameTime.FractionOfSecond * 3;
            if (warpTimer > Math.PI * 2)
            {
                warpTimer -= MathHelper.TwoPi;
            }

            // Maps sine into 0..1. At phase 0 lerp is 0.5, so the speaker is 95% by 95% of its
            // texture; at phase pi/2 lerp is 1, giving 100% wide by 90% tall.
            float lerp = ((float)Math.Sin(warpTimer) + 1) / 2;

            Vector2 spkWrp = (1 - lerp) * new Vector2(0.9f, 1.0f) + lerp * new Vector2(1.0f, 0.9f);
            m_speaker.SurfaceScale = spkWrp * new Vector2(m_speaker.Texture.Width, m_speaker.Texture.Height);
            // The origin follows the new height so the left-edge midpoint stays the anchor.
            m_speaker.Origin = new Vector2(0, m_speaker.SurfaceScale.Y / 2);


            // A purchase made while the menu is open ends trial mode; the screen replaces itself
            // with a fresh MenuScreen and returns at once so the popped instance does no more work
            // this frame.
            if (isTrial && !Game1.IsTrial())
            {
                Game1.PopScreen();
                new MenuScreen();
                return;
            }

            if (waitTime > 0)
            {
                // Counts down by elapsed milliseconds and may go below zero, which HandleInput
                // treats the same as zero.
                waitTime -= gameTime.ElapsedMilli;
            }

            // All four groups are updated every frame, whether or not they are shown.
            m_ButtonManager.Update(gameTime);
            m_ButtonManagerControls.Update(gameTime);
            m_ButtonManagerDifficulty.Update(gameTime);
            m_ButtonManagerConfirm.Update(gameTime);

            // Once a destination is chosen and the main buttons have finished moving, the screen
            // pops itself before calling exitFunc, so the next screen is constructed after this
            // one is removed.
            if (m_bRoundActive && !m_ButtonManager.IsMoving())
            {
                Game1.PopScreen();
                exitFunc();
            }
        }
    }
}
