/*
 * Shows a row of six animated characters on a backdrop, initializes a music track on construction,
 * and lets the player switch every character to the same animation with a control key. HandleInput
 * maps the pressed key to an animation index and applies it to all of them. The back button pops
 * this screen and constructs a MenuScreen. Update does nothing; each character's animation
 * advances in Draw, where DrawUpdater runs just before Draw.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Renderer;
using PrototypeDefense;

namespace Screens
{

    public class DanceScreen : Screen
    {
        private List<Skeleton.CharacterManager> m_characters;
        private RenderSprite m_bg;

        public DanceScreen()
            : base(false, false, false)
        {
            MusicPlayer.Mp3MusicPlayer.Initialize("music/audionaughtix/techtalk", true, false);

            // Characters are spaced 200 units apart, from x 200 to x 1200, on a common y of 460,
            // and each starts on animation 0.
            m_characters = new List<Skeleton.CharacterManager>();
            m_bg = SpriteManager.GetSprite("images/backdrops/bg", SceneRenderer.GetScreenDim() / 2f, 0f);
            
            m_characters.Add(new Skeleton.CharacterManager("outfits/enemies/alien/outfit"));
            m_characters.Last().WorldPosition = new Vector2(200, 460);
            m_characters.Last().SetAnimation(0, 0);
            
            m_characters.Add(new Skeleton.CharacterManager("outfits/enemies/bull/outfit"));
            m_characters.Last().WorldPosition = new Vector2(400, 460);
            m_characters.Last().SetAnimation(0, 0);
            
            m_characters.Add(new Skeleton.CharacterManager("outfits/allies/laser/outfit"));
            m_characters.Last().WorldPosition = new Vector2(600, 460);
            m_characters.Last().SetAnimation(0, 0);
                        
            m_characters.Add(new Skeleton.CharacterManager("outfits/allies/pizza/outfit"));
            m_characters.Last().WorldPosition = new Vector2(800, 460);
            m_characters.Last().SetAnimation(0, 0);
           
            m_characters.Add(new Skeleton.CharacterManager("outfits/allies/pyro/outfit"));
            m_characters.Last().WorldPosition = new Vector2(1000, 460);
            m_characters.Last().SetAnimation(0, 0);
           
            m_characters.Add(new Skeleton.CharacterManager("outfits/enemies/bigAlien/outfit"));
            m_characters.Last().WorldPosition = new Vector2(1200, 460);
            m_characters.Last().SetAnimation(0, 0);
         

        }

        public override void Draw(TimeTracker gameTime)
        {

            m_bg.Draw(gameTime);

            for (int i = 0; i < m_characters.Count(); i++)
            {
                m_characters[i].DrawUpdater(gameTime);
                m_characters[i].Draw(gameTime);
            }
       
        }

        public override void Update(TimeTracker gameTime)
        {

        }

        
        public override void HandleInput(TimeTracker gameTime)
        {
            // A negative index means no control key was pressed this frame, so the animations are
            // left unchanged.
            int index = ControlManager.GetControlKeyIndex(ControlManager.ActiveMenuIndex);
            if (index >= 0)
            {
                foreach (Skeleton.CharacterManager c in m_characters)
                {
                    c.SetAnimation(index, 200);
                }
            }
            if (ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex))
            {
                Game1.PopScreen("");
                new MenuScreen();
            }

        }
    }
}
