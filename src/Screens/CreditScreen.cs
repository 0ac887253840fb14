/*
 * Shows a credits screen that fades a black backdrop in over about a second, draws two centred
 * blocks of credit lines and a back-button hint, and fades out before leaving. The constructor
 * builds the sprites and line lists, and HandleInput sets the leave flag that Update reads. Update
 * drives one alpha value that Draw reuses for the sprite, all text and the back button.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Renderer;
using PrototypeDefense;
#endregion

namespace Screens
{
    /// <summary>
    /// Credit Screen
    /// </summary>
    public class CreditScreen : Screen
    {

        #region Fields

        RenderSprite m_bg;
        int timer;
        System.Collections.Generic.List<string> text;
        System.Collections.Generic.List<string> text2;
        bool leaveScreen;
        RenderSprite m_backButton;
        string m_backButtonText;

        #endregion

        #region Constructor

        public CreditScreen()
            : base( false, true, false )
        {
            m_backButton = SpriteManager.GetSprite("images/keyboardButtons/esc", new Vector2(1000, 620), 1.0f);
            m_backButtonText = "Go Back";
            // Starts invisible, and Update copies the background alpha onto it each frame, so it
            // fades with the screen.
            m_backButton.Alpha = 0.0f;

            timer = 2000;
            leaveScreen = false;

            //<Black Background>
            m_bg = SpriteManager.GetSprite( "blackzone", new Rectangle( 0, 0, 2, 2 ), SceneRenderer.GetScreenDim() / 2, .99f );
            // The background is stretched to the full projection rectangle and then centred by
            // placing it at half its own scale.
            Rectangle rect = SceneRenderer.GetProjectionRect();
            m_bg.SurfaceScale = new Vector2( rect.Width, rect.Height );
            m_bg.Position = m_bg.SurfaceScale / 2;
            // Starting at zero makes the first Update frames fade the screen in.
            m_bg.Alpha = 0.0f;
            m_bg.Color = Color.Black;
            //</Black Background>
            text = new System.Collections.Generic.List<string>();
            // Lines in text are drawn in the large arcade font and lines in text2 in the smaller
            // font; empty strings act as blank spacer rows.
            text2 = new System.Collections.Generic.List<string>();

            //text for graphic/programming
            text.Add("Design and Development");
            text.Add("Jordan Example");
            text.Add("www.designer.example");
            text.Add("");
            //text for music
            text2.Add("Music");
            text2.Add("Sam Rivers");
            text2.Add("www.composer-one.example");
            text2.Add("Licensed under \"Creative Commons Attribution 3.0\"");
            text2.Add("");
            text2.Add("Chris Morgan");
            text2.Add("www.composer-two.example");
            text2.Add("Licensed under \"Creative Commons Attribution 3.0 United States\"");
            text2.Add("");
            text2.Add("XNA Button Pack");
            text2.Add("Pat Lee");
            text2.Add("www.buttons.example");

        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Alpha moves by elapsed milliseconds over 1000, so a full fade takes about one second;
        /// for example, a 16 ms frame adds 0.016.
        /// </summary>
        public override void Update( TimeTracker gameTime )
        {
            if (leaveScreen)
            {
                m_bg.Alpha -= gameTime.GameTime.ElapsedGameTime.Milliseconds / 1000.0f;

                if (m_bg.Alpha <= 0.0f)
                {
                    m_bg.Alpha = 0.0f;

                    // The screen is popped only once the fade-out reaches zero, so the exit is
                    // never abrupt.
                    Game1.PopScreen("");
                }
            }
            else
            {   //Fade In
                m_bg.Alpha += gameTime.GameTime.ElapsedGameTime.Milliseconds / 1000.0f;
                if (m_bg.Alpha > 1.0f)
                {
                    m_bg.Alpha = 1.0f;
                }
            }

            m_backButton.Alpha = m_bg.Alpha;
        }

        public override void Draw( TimeTracker gameTime )
        {
            // The text colour shares the background alpha, so the text fades in and out with it.
            Color c = new Color( 1f, 1f, 1f, m_bg.Alpha );
            SceneRenderer.DrawRenderSprite( m_bg );

            //draw all text
            for (int x = 0; x < text.Count + text2.Count; x++)
            {
                // One index runs across both lists, and x minus text.Count turns it into a text2
                // index.
                if (x < text.Count)
                {
                    //draw really big text
                    float width = SceneRenderer.GetStringWidth(fonts.ArcadeClassic, text[x]);
                    // Each big line sits 45 px below the one before it, starting 250 px above
                    // centre: x=0 gives -250 and x=3 gives -115.
                    SceneRenderer.DrawString(fonts.ArcadeClassic, text[x], SceneRenderer.GetScreenDim() / 2 - new Vector2(width / 2, 250 - (x * 45)), c);
                }
                else
                {
                    //draw normal size text
                    float width = SceneRenderer.GetStringWidth(fonts.BebasNueLarge, text2[x - (text.Count)]);
                    // With four big lines, the second block starts at 200 - 120 = 80 px above
                    // centre, and each line after it sits 30 px lower.
                    SceneRenderer.DrawString(fonts.BebasNueLarge, text2[x - (text.Count)], SceneRenderer.GetScreenDim() / 2 - new Vector2(width / 2, 200 - (text.Count * 30) - ((x - text.Count) * 30)), c);
                }
            }

            m_backButton.Draw(gameTime);
            // The label is drawn 20 px right of and 15 px above the button sprite's position.
            SceneRenderer.DrawString(fonts.BebasNueLarge, m_backButtonText, m_backButton.Position + new Vector2(20, -15), c);

        }

        #endregion

        #region Input

        public override void HandleInput( TimeTracker gameTime )
        {
            // Any of these four presses starts the fade-out. A press during the fade-in reverses
            // it from the current alpha.
            if ( ControlManager.PressedActivate( ControlManager.ActiveMenuIndex ) || ControlManager.PressedBackButton( ControlManager.ActiveMenuIndex ) || ControlManager.PressedStart( ControlManager.ActiveMenuIndex ) || ControlManager.PressedButton( ControlManager.ActiveMenuIndex, Buttons.B) )
            {
                leaveScreen = true;
            }
        }
        #endregion

    }
}
