/*
 * Shows a trophy room screen. The constructor lays out 19 mount sprites at fixed spots: six on the
 * left wall (indices 0–5), seven on the front wall (6–12) and six mirrored on the right wall
 * (13–18). It pairs each mount with either a trophy sprite or a blank head, based on the flags
 * from Game1.GetTrophies(). It fills names and descriptions in the same order, so all four lists
 * share one index. HandleInput moves that single highlighted index cyclically and calls
 * RepositionHighlight to move the glow sprites onto the chosen mount. Draw then renders the room,
 * the glow and the text for the selected entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Renderer;
using PrototypeDefense;

namespace Screens
{
    public class TrophyRoom : Screen
    {
        /// <summary>
        /// Room background, placed at the screen center with depth -100, well below every other
        /// sprite's depth.
        /// </summary>
        RenderSprite m_bg;

        /// <summary>
        /// Glow for the front-wall mounts (indices 6–12), drawn only while one of those is
        /// highlighted.
        /// </summary>
        RenderSprite m_highlight1;
        /// <summary>
        /// Glow for the wall-side mounts (indices 0–5 and 13–18), mirrored horizontally by
        /// RepositionHighlight when the selection is on the right wall.
        /// </summary>
        RenderSprite m_highlight2;

        /// <summary>
        /// Mount sprites in display order; this order defines the trophy index used for the flags,
        /// the sprite asset suffix, the names and the descriptions.
        /// </summary>
        List<RenderSprite> mounts;
        /// <summary>
        /// One sprite per mount, either the earned trophy or a blank head, at the same index as its
        /// mount.
        /// </summary>
        List<RenderSprite> trophies;

        /// <summary>
        /// Title shown for each mount, parallel to mounts; unearned slots all read "Not Achieved
        /// Yet".
        /// </summary>
        List<String> names;
        /// <summary>
        /// Flavor text for earned trophies or the unlock condition for unearned ones, parallel to
        /// mounts.
        /// </summary>
        List<String> descriptions;

        /// <summary>
        /// Selected slot, kept in the range 0 to mounts.Count - 1 by HandleInput so it can index
        /// all four lists safely.
        /// </summary>
        int m_iHighlightedIndex;

        /// <summary>
        /// Escape-key icon at (1000, 620); its position also anchors the "Go Back" label drawn in
        /// Draw.
        /// </summary>
        RenderSprite m_backButton;
        string m_backButtonText;
        public TrophyRoom()
            : base(false, false, false)
        {
            m_backButton = SpriteManager.GetSprite("images/keyboardButtons/esc", new Vector2(1000f, 620f), 1.0f);
            m_backButtonText = "Go Back";

            m_iHighlightedIndex = 0;
            // The four lists must be filled in lockstep, one entry each per mount, because Draw
            // indexes names and descriptions with the same index used for mounts.
            mounts = new List<RenderSprite>();
            trophies = new List<RenderSprite>();
            names = new List<string>();
            descriptions = new List<string>();
            m_bg = SpriteManager.GetSprite("images/trophyroom/room", SceneRenderer.GetScreenDim() / 2f, -100f);
            m_highlight1 = SpriteManager.GetSprite("images/trophyroom/glowfront", SceneRenderer.GetScreenDim() / 2f, -10f);
            m_highlight2 = SpriteManager.GetSprite("images/trophyroom/glowside", SceneRenderer.GetScreenDim() / 2f, -10f);

            // Left-wall mounts form two diagonal rows of three, each step moving right and up by
            // about 70 pixels. Their depth drops by 1.0 per step, with the lower row offset by
            // 0.5.
            mounts.Add(SpriteManager.GetSprite("images/trophyroom/mountside", new Vector2(125f, 285f), 0.0f));
            mounts.Add(SpriteManager.GetSprite("images/trophyroom/mountside", new Vector2(194f, 214f), -1.0f));
            mounts.Add(SpriteManager.GetSprite("images/trophyroom/mountside", new Vector2(264f, 145f), -2.0f));
            mounts.Add(SpriteManager.GetSprite("images/trophyroom/mountside", new Vector2(125f, 485f), -0.5f));
            mounts.Add(SpriteManager.GetSprite("images/trophyroom/mountside", new Vector2(194f, 414f), -1.5f));
            mounts.Add(SpriteManager.GetSprite("images/trophyroom/mountside", new Vector2(264f, 345f), -2.5f));

            // The starting index is 0 and RepositionHighlight is not called here, so the side glow
            // is placed on the first mount by hand. The front glow stays at the screen center, but
            // it is not drawn for index 0.
            m_highlight2.Position = mounts[0].Position;

            // Front-wall mounts: two at x 400 (top and lower row), four more across the top row
            // every 120 pixels, and one in the lower row at x 880. They take indices 6 through 12.
            mounts.Add(SpriteManager.GetSprite("images/trophyroom/mountfront", new Vector2(400f, 130f), -4.0f));
            mounts.Add(SpriteManager.GetSprite("images/trophyroom/mountfront", new Vector2(400f, 290f), -4.0f));


            mounts.Add(SpriteManager.GetSprite("images/trophyroom/mountfront", new Vector2(520f, 130f), -4.5f));
            mounts.Add(SpriteManager.GetSprite("images/trophyroom/mountfront", new Vector2(640f, 130f), -5.0f));
            mounts.Add(SpriteManager.GetSprite("images/trophyroom/mountfront", new Vector2(760f, 130f), -5.5f));
            mounts.Add(SpriteManager.GetSprite("images/trophyroom/mountfront", new Vector2(880f, 130f), -6.0f));
            mounts.Add(SpriteManager.GetSprite("images/trophyroom/mountfront", new Vector2(880f, 290f), -6.5f));

            // Right-wall mounts reuse the side art at x positions mirrored from the left wall.
            // Their depths repeat the left wall's values, but the rows run in the opposite order.
            mounts.Add(SpriteManager.GetSprite("images/trophyroom/mountside", new Vector2(1010f, 145f), -2.0f));
            // Negating only the X scale flips the side mount horizontally so it faces into the
            // room. The Y scale is kept as is.
            mounts.Last().SurfaceScale = new Vector2(-mounts.Last().SurfaceScale.X, mounts.Last().SurfaceScale.Y);
            mounts.Add(SpriteManager.GetSprite("images/trophyroom/mountside", new Vector2(1080f, 214f), -1.0f));
            mounts.Last().SurfaceScale = new Vector2(-mounts.Last().SurfaceScale.X, mounts.Last().SurfaceScale.Y);
            mounts.Add(SpriteManager.GetSprite("images/trophyroom/mountside", new Vector2(1150f, 285f), 0.0f));
            mounts.Last().SurfaceScale = new Vector2(-mounts.Last().SurfaceScale.X, mounts.Last().SurfaceScale.Y);
            mounts.Add(SpriteManager.GetSprite("images/trophyroom/mountside", new Vector2(1010f, 345f), -2.5f));
            mounts.Last().SurfaceScale = new Vector2(-mounts.Last().SurfaceScale.X, mounts.Last().SurfaceScale.Y);
            mounts.Add(SpriteManager.GetSprite("images/trophyroom/mountside", new Vector2(1080f, 414f), -1.5f));
            mounts.Last().SurfaceScale = new Vector2(-mounts.Last().SurfaceScale.X, mounts.Last().SurfaceScale.Y);
            mounts.Add(SpriteManager.GetSprite("images/trophyroom/mountside", new Vector2(1150f, 485f), -0.5f));
            mounts.Last().SurfaceScale = new Vector2(-mounts.Last().SurfaceScale.X, mounts.Last().SurfaceScale.Y);

            // Running position in mounts, used to read the trophy flag, build the asset name
            // "images/trophyroom/trophy" + index and choose the text case.
            int iIndex = 0;

            // The flag array is read at every mount index, so it must hold at least mounts.Count
            // entries, or the loop throws.
            bool[] trophs = Game1.GetTrophies();
            foreach (RenderSprite m in mounts)
            {
                // Places each trophy 2.1 above its mount's depth. For example, a front mount at
                // -4.0 gives -1.9 and a side mount at 0.0 gives 2.1.
                float placementDepth = 2 + m.Depth + .1f;
                if (trophs[iIndex])
                {
                    // Earned slot: the sprite asset is chosen by index, for example index 7 loads
                    // "images/trophyroom/trophy7", centered on the mount.
                    trophies.Add(SpriteManager.GetSprite("images/trophyroom/trophy" + iIndex, m.Position, placementDepth));
                    switch (iIndex)
                    {
                        case 0:
                            names.Add("Snail");
                            descriptions.Add("This is your interpretation of an\naccomplishment? Good job, you passed a tutorial.\n...Go reward yourself with a pastrami sandwich\ntough guy.");
                            break;
                        case 1:
                            names.Add("Alien");
                            descriptions.Add("Nothing says threatening alien menace like\na flap-open trout jaw!");
                            break;
                        case 2:
                            names.Add("Bomber");
                            descriptions.Add("Borne of magma and fire, the Bomber glows with\nancient fires.\nPlease do not touch the display,\nunder threat of eruption");
                            break;
                        case 3:
                            names.Add("Mutant Alien");
                            descriptions.Add("Stronger and healthier than traditional aliens.\nThey look like beach-bums to me.");
                            break;
                        case 4:
                            names.Add("Bull");
                            descriptions.Add("Don't mess with the bulls, or you may in fact\nget the horns");
                            break;
                        case 5:
                            names.Add("Armored Alien");
                            descriptions.Add("They've travelled all across space to find\nus, yet the height of their technology seems to be \na suit of armor.");
                            break;
                        case 6:
                            names.Add("Slime");
                            descriptions.Add("Even in death, we couldn't get that stupid smirk\noff its face");
                            break;
                        case 7:
                            names.Add("Mega Slime");
                            descriptions.Add("We're still trying to figure out how these\nslimes form, but it may end up being one slime\nate six others");
                            break;
                        case 8:
                            names.Add("Speedy Slime");
                            descriptions.Add("Angry like a chimpanzee in a tuxedo, and just\nas dangerous");
                            break;
                        case 9:
                            names.Add("Tank Slime");
                            descriptions.Add("I know you're proud, but did you dismantle a\n tank just for this?");
                            break;
                        case 10:
                            names.Add("Electrobyter");
                            descriptions.Add("... Stinkin slimes...");
                            break;
                        case 11:
                            names.Add("Doug the Digger");
                            descriptions.Add("I know we're supposed to hate them, but they\nare just so cute!");
                            break;
                        case 12:
                            names.Add("Dino Tooth");
                            descriptions.Add("We tried to get the whole head in here, but\nit got stuck in the doorframe.\nWe also broke your lamp, sorry.\n             Regards, The Trophy Installers");
                            break;
                        case 13:
                            names.Add("Jetpack Hero");
                            descriptions.Add("You totally rocked that jetpack dude!");
                            break;
                        case 14:
                            names.Add("Asteroid Belter");
                            descriptions.Add("Never forget... asteroids");
                            break;
                        case 15:
                            names.Add("Winner is You!");
                            descriptions.Add("\"... and the bands played, and the people cheered.\"\n You saved us all, congratulations!");
                            break;
                        case 16:
                            names.Add("Untouchable");
                            descriptions.Add("Won a level past level 7 without taking any damage.\nThat's some fancy fingerwork you got there!");
                            break;
                        case 17:
                            names.Add("Big Freakin Guns");
                            descriptions.Add("Give a man food and he'll be full for a day.\nTeach a man to hunt and he'll need more guns.\nYou've earned all the available guns in the game!");
                            break;
                        case 18:
                            names.Add("Completionist");
                            descriptions.Add("An award for getting all the other awards?\nSure, why not? You earned it!");
                            break;
                        default:
                            names.Add("Slot unused");
                            descriptions.Add("Slot will have a trophy later in development");
                            break;
                    }
                }
                else
                {
                    // Unearned slot: every mount gets the same blank head sprite and title, and
                    // only the description varies, stating what unlocks it.
                    trophies.Add(SpriteManager.GetSprite("images/trophyroom/blankhead", m.Position, placementDepth));
                    names.Add("Not Achieved Yet");
                    switch (iIndex)
                    {
                        case 0:
                            descriptions.Add("Complete tutorial on hard to unlock");
                            break;
                        case 1:
                            descriptions.Add("Complete level 1 on hard to unlock");
                            break;
                        case 2:
                            descriptions.Add("Complete level 2 on hard to unlock");
                            break;
                        case 3:
                            descriptions.Add("Complete level 6 on hard to unlock");
                            break;
                        case 4:
                            descriptions.Add("Complete level 3 on hard to unlock");
                            break;
                        case 5:
                            descriptions.Add("Complete level 12 on hard to unlock");
                            break;
                        case 6:
                            descriptions.Add("Complete level 9 on hard to unlock");
                            break;
                        case 7:
                            descriptions.Add("Complete level 10 on hard to unlock");
                            break;
                        case 8:
                            descriptions.Add("Complete level 11 on hard to unlock");
                            break;
                        case 9:
                            descriptions.Add("Complete level 16 on hard to unlock");
                            break;
                        case 10:
                            descriptions.Add("Complete level 21 on hard to unlock");
                            break;
                        case 11:
                            descriptions.Add("Complete level 23 on hard to unlock");
                            break;
                        case 12:
                            descriptions.Add("Complete level 26 on hard to unlock");
                            break;
                        case 13:
                            descriptions.Add("Win the Jetpack minigame level to unlock");
                            break;
                        case 14:
                            descriptions.Add("Win the Asteroid minigame level to unlock");
                            break;
                        case 15:
                            descriptions.Add("Win the game to unlock");
                            break;
                        case 16:
                            descriptions.Add("Complete level 8 or above without getting hurt\non Normal or Hard to unlock");
                            break;
                        case 17:
                            descriptions.Add("Get all the available weapons in the game to unlock");
                            break;
                        case 18:
                            descriptions.Add("Get every other trophy and win all levels\non Hard to unlock");
                            break;
                        default:
                            descriptions.Add("Rabble rabble roo");
                            break;
                    }
                }
                // Advanced once per mount after both branches, so each list gains exactly one
                // entry per iteration.
                ++iIndex;
            }
        }

        /// <summary>
        /// Draws in a fixed order: background, all mounts, all trophies, one glow, then the text.
        /// The render depths passed at creation are also set per sprite.
        /// </summary>
        public override void Draw(TimeTracker gameTime)
        {
            m_bg.Draw(gameTime);
            foreach (RenderSprite s in mounts)
            {
                s.Draw(gameTime);
            }
            foreach (RenderSprite t in trophies)
            {
                t.Draw(gameTime);
            }
            // Indices 6 to 12 are the front wall, which uses the front glow; every other index
            // uses the side glow.
            if (m_iHighlightedIndex > 5 && m_iHighlightedIndex < 13)
            {
                m_highlight1.Draw(gameTime);
            }
            else
            {
                m_highlight2.Draw(gameTime);
            }

            // Text about highlighted trophy
            float width = SceneRenderer.GetStringWidth(fonts.Normal, names[m_iHighlightedIndex]);
            // Centers the name on x 640 by subtracting half its measured width. For example, a
            // name 200 pixels wide starts at x 540.
            SceneRenderer.DrawString(fonts.Normal, names[m_iHighlightedIndex], new Vector2(640f - width / 2f, 475), new Color(114, 112, 53));
            // Descriptions are left-aligned at x 320 and rely on their embedded line breaks for
            // wrapping, since none is done here.
            SceneRenderer.DrawString(fonts.MicroNormal, descriptions[m_iHighlightedIndex], new Vector2(320, 520), new Color(114, 112, 53));

            // Back Button
            {
                m_backButton.Draw(gameTime);
                // The label sits 20 pixels right of and 15 pixels above the button's position.
                SceneRenderer.DrawString(fonts.MicroNormal, m_backButtonText, m_backButton.Position + new Vector2(20, -15), Color.White);
            }
        }

        /// <summary>
        /// Down and Right both advance the selection, and Up and Left both move it back. Only one
        /// direction is applied per call, because of the else-if.
        /// </summary>
        public override void HandleInput(TimeTracker gameTime)
        {
            if (ControlManager.PressedDown(ControlManager.ActiveMenuIndex) || ControlManager.PressedRight(ControlManager.ActiveMenuIndex))
            {
                ++m_iHighlightedIndex;
                // Wraps past the last mount back to the first, so from 18 the next step is 0.
                if (m_iHighlightedIndex >= mounts.Count)
                {
                    m_iHighlightedIndex = 0;
                }
                RepositionHighlight();
            }
            else if (ControlManager.PressedUp(ControlManager.ActiveMenuIndex) || ControlManager.PressedLeft(ControlManager.ActiveMenuIndex))
            {
                --m_iHighlightedIndex;
                // Wraps before the first mount to the last, so from 0 the previous step is
                // mounts.Count - 1, which is 18.
                if (m_iHighlightedIndex < 0)
                {
                    m_iHighlightedIndex = mounts.Count - 1;
                }
                RepositionHighlight();
            }

            // The back control or the B button leaves the screen. The screen is popped first, and
            // then a MenuScreen is constructed. The new instance is not stored, so any effect of
            // that line comes from the MenuScreen constructor.
            if(ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex) || ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B))
            {
                Game1.PopScreen("");
                new MenuScreen();
            }
        }

        /// <summary>
        /// Moves both glow sprites onto the selected mount and sets the side glow's facing; Draw
        /// decides which glow is visible.
        /// </summary>
        void RepositionHighlight()
        {
            // Indices 13 and up are the mirrored right-wall mounts, so the side glow gets a
            // negative X scale to match. Math.Abs keeps the result correct no matter what the
            // current sign is.
            if (m_iHighlightedIndex > 12)
            {
                m_highlight2.SurfaceScale = new Vector2(-Math.Abs(m_highlight2.SurfaceScale.X), m_highlight2.SurfaceScale.Y);
            }
            else
            {
                m_highlight2.SurfaceScale = new Vector2(Math.Abs(m_highlight2.SurfaceScale.X), m_highlight2.SurfaceScale.Y);
            }
            // Both glows follow the selection, even though only one is drawn, so switching walls
            // needs no extra positioning.
            m_highlight1.Position = mounts[m_iHighlightedIndex].Position;
            m_highlight2.Position = mounts[m_iHighlightedIndex].Position;
        }

        /// <summary>
        /// Left empty: all state changes on this screen happen in HandleInput, and the layout is
        /// fixed after construction.
        /// </summary>
        public override void Update(TimeTracker gameTime)
        {
        }
    }
}
