/*
 * Lets the player pick one armor item for the next round while previewing the highlighted item's
 * character, name and description. Names, descriptions and character models are keyed by item
 * number 0 to 4. The None button is always added, but each other item gets a button only when
 * Game1 reports a count above zero, so button positions need not match item numbers; each button
 * carries its own pair of handlers with the item number fixed. Highlighting a button switches the
 * preview through its outfit handler, and activating it pops the screen with the item number as
 * text.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Renderer;
using PrototypeDefense;

namespace Screens
{
    public class ItemSelectScreen : Screen
    {

        ButtonManager m_ButtonManager;
        bool m_bRoundActive;
        RenderSprite m_bg;
        Dictionary<int, Skeleton.CharacterManager> m_characters;
        Skeleton.CharacterManager m_curCharacter;
        Dictionary<int, string> m_names;
        Dictionary<int, string> m_descs;
        int m_startCountdown;

        string m_curName;
        string m_curDesc;
        string m_secondaryText;



        List<int> m_lActivatedButtons;

        public ItemSelectScreen()
            : base(false, false, false)
        {
            m_secondaryText = "Note: Whichever armor is selected will be used in\nthe next round only to protect your frontmost squad.\nThis will use up one count of this armor.";

            m_lActivatedButtons = new List<int>();

            // The keys 0 to 4 line up with the item indices that the Game1.GetItemCount calls and
            // the SetArmor handlers use.
            m_names = new Dictionary<int, string>(4);
            m_descs = new Dictionary<int, string>(4);

            m_names.Add(0, "None");
            m_names.Add(1, "Cutout Row");
            m_names.Add(2, "Bomb Row");
            m_names.Add(3, "Bull Helmet");
            m_names.Add(4, "Armor Helmet");
            
            m_descs.Add(0, "Unprotected, only wimps\nuse armor!");
            m_descs.Add(1, "Leaves a row of cutout units in\nfront of your squads to slow down\nenemy progression");
            m_descs.Add(2, "Explodes immediately on damage,\nhurting any enemy in the area\nfoolish enough to set them off");
            m_descs.Add(3, "Causes damage to any enemy that\ndamages your front row.");
            m_descs.Add(4, "Halves he damage dealt to your\nfront row.");



            m_bg = SpriteManager.GetSprite("images/menus/armorSelectScreen", SceneRenderer.GetScreenDim() / 2f, -1f);

            m_startCountdown = 9999;
            m_bRoundActive = false;

            m_ButtonManager = new ButtonManager();

            m_characters = new Dictionary<int, Skeleton.CharacterManager>();
            m_characters.Add(0, new Skeleton.CharacterManager("outfits/allies/laser/outfit"));
            m_characters.Add(1, new Skeleton.CharacterManager("outfits/enemies/cardboard/outfit"));
            m_characters.Add(2, new Skeleton.CharacterManager("outfits/others/bombrow/outfit"));
            m_characters.Add(3, new Skeleton.CharacterManager("outfits/others/bullhelm/outfit"));
            m_characters.Add(4, new Skeleton.CharacterManager("outfits/others/armorhelm/outfit"));

            // The first button gets an absolute position, 390 right of and 250 above screen
            // center; later buttons get only the offset (0, -15).
            m_ButtonManager.AddButton(new HighlightButton(
                SceneRenderer.GetScreenDim() / 2f -new Vector2(-390,250),
                SpriteManager.GetSprite("images/menus/unitbutton", Vector2.Zero, 0.5f),
                m_names[0],
                new HighlightButton.SelectFunc(SetNoArmor),
                new HighlightButton.SelectFunc(NoneOutfit)));
            

            // With counts 0, 3, 0, 1 for items 1 to 4, the buttons are None, Cutouts x3 and Armor
            // Helm x1 at positions 0, 1 and 2. The Armor Helm button at position 2 still reports
            // item 4.
            if (Game1.GetItemCount(1) > 0)
            {
                m_ButtonManager.AddButton(new HighlightButton(
                new Vector2(0, -15),
                SpriteManager.GetSprite("images/menus/unitbutton", Vector2.Zero, 0.5f),
                "Cutouts x" + Game1.GetItemCount(1),
                new HighlightButton.SelectFunc(SetCutouts),
                new HighlightButton.SelectFunc(CardboardOutfit)));
            }

            if (Game1.GetItemCount(2) > 0)
            {

                m_ButtonManager.AddButton(new HighlightButton(
                 new Vector2(0, -15),
                 SpriteManager.GetSprite("images/menus/unitbutton", Vector2.Zero, 0.5f),
                 m_names[2] + " x" + Game1.GetItemCount(2),
                 new HighlightButton.SelectFunc(SetBombRow),
                 new HighlightButton.SelectFunc(BombRowOutfit)));
            }
            if (Game1.GetItemCount(3) > 0)
            {
                m_ButtonManager.AddButton(new HighlightButton(
                     new Vector2(0, -15),
                     SpriteManager.GetSprite("images/menus/unitbutton", Vector2.Zero, 0.5f),
                     "Bull Helm x" + Game1.GetItemCount(3),
                     new HighlightButton.SelectFunc(SetBullHelm),
                     new HighlightButton.SelectFunc(BullHelmOutfit)));
            }
            
            if (Game1.GetItemCount(4) > 0)
            {
                m_ButtonManager.AddButton(new HighlightButton(
                     new Vector2(0, -15),
                     SpriteManager.GetSprite("images/menus/unitbutton", Vector2.Zero, 0.5f),
                     "Armor Helm x" + Game1.GetItemCount(4),
                     new HighlightButton.SelectFunc(SetArmorHelm),
                     new HighlightButton.SelectFunc(ArmorHelmOutfit)));
            }



            m_ButtonManager.Enter();
            // Setting the preview to item 0 fills the current name, description and character
            // before the first Draw, matching the selected None button.
            SetOutfit(0);

      }

        /// <summary>
        /// Copies the item's name, description and character into the current fields and places the
        /// character at a per-item position; any number outside 0 to 4 throws from the dictionary
        /// lookup. Items 0 and 1 sit at x 230 and the rest at x 280, so item 2, for example, lands
        /// at (280, 370).
        /// </summary>
        public void SetOutfit(int i)
        {
            m_curName = m_names[i];
            m_curDesc = m_descs[i];
            m_curCharacter = m_characters[i];
            Vector2 offset = new Vector2(230f, 400.0f);
  
            if (i == 1)
            {
                offset = new Vector2(230f, 450.0f);
            }
            else if (i == 2)
            {
                offset = new Vector2(280f, 370.0f);
            }
            else if (i == 3)
            {
                offset = new Vector2(280f, 330f);
            }
            else if (i == 4)
            {
                offset = new Vector2(280f, 330f);
            }
            
            m_curCharacter.WorldPosition = offset;
            m_curCharacter.SetAnimation(0, 0);
        }

        /// <summary>
        /// The item number is passed as the popped screen's result text, for example "3" for the
        /// bull helmet.
        /// </summary>
        public void SetArmor(int i)
        {
            Game1.PopScreen(i.ToString());
        }

        /// <summary>
        /// These five handlers and the five below give each button a parameterless callback bound
        /// to a fixed item number.
        /// </summary>
        public void NoneOutfit()
        {
            SetOutfit(0);
        }
        public void CardboardOutfit()
        {
            SetOutfit(1);
        }
        public void BombRowOutfit()
        {
            SetOutfit(2);
        }
        public void BullHelmOutfit()
        {
            SetOutfit(3);
        }
        public void ArmorHelmOutfit()
        {
            SetOutfit(4);
        }
       
        public void SetNoArmor()
        {
            SetArmor(0);
        }
        public void SetCutouts()
        {
            SetArmor(1);
        }
        public void SetBombRow()
        {
            SetArmor(2);
        }
        public void SetBullHelm()
        {
            SetArmor(3);
        }
        public void SetArmorHelm()
        {
            SetArmor(4);
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_ButtonManager.Draw(gameTime);

            m_bg.Draw(gameTime);

            // Button 0 is always the None button, so the preview character is hidden while it is
            // selected.
            if (m_ButtonManager.SelectedIndex != 0) { 
            m_curCharacter.DrawUpdater(gameTime);
            m_curCharacter.Draw(gameTime);
            }

            SceneRenderer.DrawString(fonts.arialStandard, m_curName, new Vector2(440, 150), Color.Black);
            SceneRenderer.DrawString(fonts.arialStandard, m_curDesc, new Vector2(440, 200), Color.Black);

            SceneRenderer.DrawString(fonts.arialStandard, m_secondaryText, new Vector2(180, 450), Color.Black);

        }

        public override void HandleInput(TimeTracker gameTime)
        {
            // Input waits while any button is still moving, so nothing can be chosen during button
            // motion.
            if (!m_bRoundActive && !m_ButtonManager.IsMoving())
            {
                if (ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex) ||
                    ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B))
                {
                    // Backing out returns "0", the same result as choosing no armor.
                    Game1.PopScreen("0");
                }

                m_ButtonManager.HandleInput(gameTime);
            }
        }

        public override void Update(TimeTracker gameTime)
        {
            // Only the buttons update here; the preview character advances through DrawUpdater in
            // Draw.
            m_ButtonManager.Update(gameTime);
        }
    }
}
