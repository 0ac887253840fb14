/*
 * Runs the pre-round unit picking screen: a button previews a unit's name, description and
 * animated character, and picking adds that weapon type to the caller's list and a half-size copy
 * of the character to a row along the bottom. Each non-laser pick disables its button and records
 * the index, and RemoveLastWeapon undoes picks in reverse from those records. At four or more
 * picks a confirm screen is created, and the string given to OnRegainFocus confirms, cancels the
 * last pick or sets an armor level. After confirmation Update counts down 1000 ms and pops the
 * screen with "UnitsChosen".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Skeleton;
using PrototypeDefense;

namespace Screens
{
    public class RoundStartScreen : Screen
    {
        /// <summary>
        /// Holds one HighlightButton per available weapon in the order added, so SelectedIndex
        /// values follow that order; the laser button is always first.
        /// </summary>
        private ButtonManager m_ButtonManager;
        /// <summary>
        /// Set by the "Confirm" result; stops menu input handling and lets Update run the start
        /// countdown.
        /// </summary>
        private bool m_bRoundActive;
        private RenderSprite m_bg;
        /// <summary>
        /// The list passed in as weapRef, changed in place, so the caller sees every pick and
        /// removal.
        /// </summary>
        private List<WeaponTypes> m_lWeaps;
        /// <summary>
        /// Preview characters, one per weapon type; SetWeapon also reads their resource filenames
        /// to build the bottom-row copies.
        /// </summary>
        private Dictionary<WeaponTypes, CharacterManager> m_characters;
        /// <summary>
        /// Bottom-row characters, added and removed together with each pick.
        /// </summary>
        private List<CharacterManager> m_chosenCharacters;
        private CharacterManager m_curCharacter;
        private Dictionary<WeaponTypes, String> m_names;
        private Dictionary<WeaponTypes, String> m_descs;
        /// <summary>
        /// Stays at 9999 until the round is confirmed; the first active Update clamps it to 1000
        /// ms, which is then counted down.
        /// </summary>
        private int m_startCountdown;
        private String m_curName;
        private String m_curDesc;
        /// <summary>
        /// Stack of button indices disabled by non-laser picks, popped in step with
        /// RemoveLastWeapon.
        /// </summary>
        private List<int> m_lActivatedButtons;
        private RoundManager m_manager;
        private RenderSprite m_itemButton;
        private string m_itemButtonText;
        private RenderSprite m_returnButton;
        private string m_returnButtonText;

        public RoundStartScreen(List<WeaponTypes> weapRef, List<WeaponTypes> enabled, RoundManager manager)
            : base(false, false, false)
        {
            // Keyboard players get key images for the item and return hints; other controller
            // types get the small button images.
            if (ControlManager.ControllerType() != ControllerTypes.CONT_XBOXKEYBOARD)
                m_itemButton = SpriteManager.GetSprite("images/Buttons-Small/small_face_x", new Vector2(900, 600), 1.0f);
            else
                m_itemButton = SpriteManager.GetSprite("images/keyboardButtons/enter", new Vector2(900, 600), 1.0f);
            m_itemButtonText = "Select Armor";

            if (ControlManager.ControllerType() != ControllerTypes.CONT_XBOXKEYBOARD)
                m_returnButton = SpriteManager.GetSprite("images/Buttons-Small/small_back", new Vector2(900, 630), 1.0f);
            else
                m_returnButton = SpriteManager.GetSprite("images/keyboardButtons/esc", new Vector2(900, 630), 1.0f);
            m_returnButtonText = " Return to Menu";

            // With no item of kinds 1 to 4, the item hint is hidden by alpha 0, which Draw checks;
            // HandleInput makes the same count check before opening the item screen.
            if (Game1.GetItemCount(1) <= 0
                && Game1.GetItemCount(2) <= 0
                && Game1.GetItemCount(3) <= 0
                && Game1.GetItemCount(4) <= 0)
                m_itemButton.Alpha = 0.0f;

            m_manager = manager;
            m_lActivatedButtons = new List<int>();
            this.m_names = new Dictionary<WeaponTypes, string>(9);
            this.m_descs = new Dictionary<WeaponTypes, string>(9);

            // Names, descriptions and characters need an entry for every weapon type a button can
            // preview or pick, or the dictionary lookups in SetOutfit and SetWeapon throw.
            this.m_names.Add(WeaponTypes.WEAP_LASER, "Laser Grunt");
            this.m_names.Add(WeaponTypes.WEAP_MEDIC, "Medic");
            this.m_names.Add(WeaponTypes.WEAP_LIGHTNING, "Shock Trooper");
            this.m_names.Add(WeaponTypes.WEAP_MORTAR, "Mortar Launcher");
            this.m_names.Add(WeaponTypes.WEAP_EXPLOSIVE, "Energy Explosives");
            this.m_names.Add(WeaponTypes.WEAP_FIRE, "Pyromaniac");
            this.m_names.Add(WeaponTypes.WEAP_PUNCTURE, "Puncture Laser");
            this.m_names.Add(WeaponTypes.WEAP_PUSH, "Psychic Push");
            this.m_names.Add(WeaponTypes.WEAP_STICKY, "Pizza Man");
            this.m_names.Add(WeaponTypes.WEAP_CHARGER, "Satellite Charger");
            this.m_names.Add(WeaponTypes.WEAP_BLIND, "Blinding Light");

            this.m_descs.Add(WeaponTypes.WEAP_LASER, "The bread and butter grunt,\nready to fight off foes with his\ntrusty laser. Don't worry, they're\nexpendable.");
            this.m_descs.Add(WeaponTypes.WEAP_MEDIC, "Got banged up and no time to\nspare? The field medic will have\nyour squad cleaned up in no time. \nAnd no, we don't know why they're\n dressed like ninjas either.");
            this.m_descs.Add(WeaponTypes.WEAP_LIGHTNING, "Shocks groups of enemies standing\nnear each other. These guys are\nlike a walking Van de Graaff\nGenerator. As a side-note, those\nhats also stop the aliens from \nreading their thoughts...");
            this.m_descs.Add(WeaponTypes.WEAP_MORTAR, "A volley of explosives rain down on\nyour foes. Deals good damage, but\nonly hits further away foes.");
            this.m_descs.Add(WeaponTypes.WEAP_EXPLOSIVE, "A strong explosive projectile\nactivated when hit by laser plasma.\nWe could have made collision\nmines that explode on contact, but\nthese are much easier to load\nwithout losing an arm.");
            this.m_descs.Add(WeaponTypes.WEAP_FIRE, "Look, you know what a pyromaniac\ndoes. They start fires. Just try\nto keep them aimed at the enemy\nand not us.");
            this.m_descs.Add(WeaponTypes.WEAP_PUNCTURE, "A higher-energy variation of the\ntraditional laser, able to\npuncture through enemies to \ndamage many simultaneously. Our\nscientists didn't trust the laser\nmarines with these, so we're using\nscientists now!");
            this.m_descs.Add(WeaponTypes.WEAP_PUSH, "Enemies getting a bit too close for\ncomfort? The Psychic Push are \nagents trained in telekinesis, able\nto delay your foes, keeping most\nenemies at bay.");
            this.m_descs.Add(WeaponTypes.WEAP_STICKY, "It's a pizza guy with cheese bombs.\nThey'll slow down the enemy.\nDo I really have to explain\neverything to you?");
            this.m_descs.Add(WeaponTypes.WEAP_CHARGER, "Satellite that charges up!");
            this.m_descs.Add(WeaponTypes.WEAP_BLIND, "VERY strong flashlight!");

            this.m_chosenCharacters = new List<CharacterManager>(4);
            this.m_lWeaps = weapRef;
            m_bg = SpriteManager.GetSprite("images/menus/unitSelectScreen", SceneRenderer.GetScreenDim() / 2, -1);
            this.m_startCountdown = 9999;
            this.m_bRoundActive = false;
            this.m_ButtonManager = new ButtonManager();
            this.m_characters = new Dictionary<WeaponTypes, CharacterManager>();
            this.m_characters.Add(WeaponTypes.WEAP_LASER, new CharacterManager("outfits/allies/laser/outfit"));
            this.m_characters.Add(WeaponTypes.WEAP_MEDIC, new CharacterManager("outfits/allies/medic/outfit"));
            this.m_characters.Add(WeaponTypes.WEAP_LIGHTNING, new CharacterManager("outfits/allies/electric/outfit"));
            this.m_characters.Add(WeaponTypes.WEAP_MORTAR, new CharacterManager("outfits/allies/mortar/outfit"));
            this.m_characters.Add(WeaponTypes.WEAP_EXPLOSIVE, new CharacterManager("outfits/allies/rocker/outfit"));
            this.m_characters.Add(WeaponTypes.WEAP_FIRE, new CharacterManager("outfits/allies/pyro/outfit"));
            this.m_characters.Add(WeaponTypes.WEAP_PUNCTURE, new CharacterManager("outfits/allies/redlaser/outfit"));
            this.m_characters.Add(WeaponTypes.WEAP_PUSH, new CharacterManager("outfits/allies/physcic/outfit"));
            this.m_characters.Add(WeaponTypes.WEAP_STICKY, new CharacterManager("outfits/allies/pizza/outfit"));
            this.m_characters.Add(WeaponTypes.WEAP_CHARGER, new CharacterManager("outfits/enemies/alien/outfit"));
            this.m_characters.Add(WeaponTypes.WEAP_BLIND, new CharacterManager("outfits/enemies/bomber/outfit"));

            // The laser button is added regardless of enabled; each other button appears only if
            // its type is in enabled. Every button carries a SetXxx method that adds the unit and
            // an XxxOutfit method that changes the preview.
            m_ButtonManager.AddButton(new HighlightButton(SceneRenderer.GetScreenDim() / 2 - new Vector2(-390, 270), SpriteManager.GetSprite("images/menus/unitbutton", new Vector2(0, 0), 0.5f), "Laser", SetLaserWeapon, LaserOutfit));
           
            if (enabled.Contains(WeaponTypes.WEAP_MEDIC))
                m_ButtonManager.AddButton(new HighlightButton(new Vector2(0, -15), SpriteManager.GetSprite("images/menus/unitbutton", new Vector2(0, 0), 0.5f), "Medic", SetMedicWeapon, MedicOutfit));
            
            if (enabled.Contains(WeaponTypes.WEAP_LIGHTNING))
                m_ButtonManager.AddButton(new HighlightButton(new Vector2(0, -15), SpriteManager.GetSprite("images/menus/unitbutton", new Vector2(0, 0), 0.5f), "Shocker", SetChain, ChainOutfit));
            
            if (enabled.Contains(WeaponTypes.WEAP_MORTAR))
                m_ButtonManager.AddButton(new HighlightButton(new Vector2(0, -15), SpriteManager.GetSprite("images/menus/unitbutton", new Vector2(0, 0), 0.5f), "Mortar", SetMortar, MortarOutfit));
            
            if (enabled.Contains(WeaponTypes.WEAP_EXPLOSIVE))
                m_ButtonManager.AddButton(new HighlightButton(new Vector2(0, -15), SpriteManager.GetSprite("images/menus/unitbutton", new Vector2(0, 0), 0.5f), "Explosives", SetExplosiveActivator, ExplosiveOutfit));
            
            if (enabled.Contains(WeaponTypes.WEAP_FIRE))
                m_ButtonManager.AddButton(new HighlightButton(new Vector2(0, -15), SpriteManager.GetSprite("images/menus/unitbutton", new Vector2(0, 0), 0.5f), "Pyro", SetPetrol, PetrolOutfit));
            
            if (enabled.Contains(WeaponTypes.WEAP_PUNCTURE))
                m_ButtonManager.AddButton(new HighlightButton(new Vector2(0, -15), SpriteManager.GetSprite("images/menus/unitbutton", new Vector2(0, 0), 0.5f), "Puncturer", SetPierce, PierceOutfit));
            
            if (enabled.Contains(WeaponTypes.WEAP_PUSH))
                m_ButtonManager.AddButton(new HighlightButton(new Vector2(0, -15), SpriteManager.GetSprite("images/menus/unitbutton", new Vector2(0, 0), 0.5f), "Psychic", SetPush, PushOutfit));
            
            if (enabled.Contains(WeaponTypes.WEAP_STICKY))
                m_ButtonManager.AddButton(new HighlightButton(new Vector2(0, -15), SpriteManager.GetSprite("images/menus/unitbutton", new Vector2(0, 0), 0.5f), "Sticky", SetSticky, StickyOutfit));
            
            if (enabled.Contains(WeaponTypes.WEAP_CHARGER))
                m_ButtonManager.AddButton(new HighlightButton(new Vector2(0, -15), SpriteManager.GetSprite("images/menus/unitbutton", new Vector2(0, 0), 0.5f), "Charger", SetCharger, ChargerOutfit));
            
            if (enabled.Contains(WeaponTypes.WEAP_BLIND))
                m_ButtonManager.AddButton(new HighlightButton(new Vector2(0, -15), SpriteManager.GetSprite("images/menus/unitbutton", new Vector2(0, 0), 0.5f), "Blind", SetBlind, BlindOutfit));
            m_ButtonManager.Enter();
            // Gives m_curCharacter a value before the first Draw, which uses it without a null
            // check.
            SetOutfit(WeaponTypes.WEAP_LASER);   
        }

        /// <summary>
        /// Looks up the weapon's name, description and shared preview character, places the
        /// character at (230,400) and restarts it on animation 0.
        /// </summary>
        public void SetOutfit(WeaponTypes weap)
        {
            this.m_curName = this.m_names[weap];
            this.m_curDesc = this.m_descs[weap];
            this.m_curCharacter = this.m_characters[weap];
            this.m_curCharacter.WorldPosition = new Vector2(230, 400);
            this.m_curCharacter.SetAnimation(0, 0);
            this.m_curCharacter.RecalcPos();
        }

        /// <summary>
        /// Appends the pick and builds a new half-scale character from the preview's resource file,
        /// so each bottom-row copy animates on its own. The first sits at (254,600) and each later
        /// one 170 to the right of the previous, so the third is at (594,600).
        /// </summary>
        public void SetWeapon(WeaponTypes weap)
        {
            this.m_lWeaps.Add(weap);
            Vector2 pos = new Vector2(254, 600);
            if (this.m_chosenCharacters.Count > 0)
                pos = this.m_chosenCharacters.Last().WorldPosition + new Vector2(170, 0);
            this.m_chosenCharacters.Add(new CharacterManager(this.m_characters[weap].GetResourceFilename()));
            this.m_chosenCharacters.Last().SetWorldScale(0.5f);
            this.m_chosenCharacters.Last().WorldPosition = pos;
            this.m_chosenCharacters.Last().SetAnimation(0, 0);
            this.m_chosenCharacters.Last().RecalcPos();
            // Laser is never disabled and can be picked again; any other type disables the button
            // at SelectedIndex and records that index for undo.
            if (weap != WeaponTypes.WEAP_LASER)
            {
                m_lActivatedButtons.Add(m_ButtonManager.SelectedIndex);
                m_ButtonManager.DisableButton(m_ButtonManager.SelectedIndex);
            }
        }

        /// <summary>
        /// Does nothing on an empty list; otherwise removes the last pick and its bottom-row
        /// character.
        /// </summary>
        public void RemoveLastWeapon()
        {
            if (this.m_lWeaps.Count > 0)
            {
                // Re-enables only when the last type compares greater than WEAP_LASER, while
                // SetWeapon disables for any type other than WEAP_LASER; the two stay in step only
                // if every other weapon type orders after WEAP_LASER.
                if (this.m_lWeaps.Last() > WeaponTypes.WEAP_LASER)
                {
                    m_ButtonManager.EnableButton(m_lActivatedButtons.Last());
                    m_lActivatedButtons.RemoveAt(m_lActivatedButtons.Count-1);
                }

                this.m_lWeaps.RemoveAt(this.m_lWeaps.Count - 1);
                this.m_chosenCharacters.RemoveAt(this.m_chosenCharacters.Count - 1);
            }
        }

        /// <summary>
        /// Preview callbacks, one per button, each passing its weapon type to SetOutfit.
        /// </summary>
        public void LaserOutfit()
        {
            this.SetOutfit(WeaponTypes.WEAP_LASER);
        }

        public void MedicOutfit()
        {
            this.SetOutfit(WeaponTypes.WEAP_MEDIC);
        }

        public void ChainOutfit()
        {
            this.SetOutfit(WeaponTypes.WEAP_LIGHTNING);
        }

        public void MortarOutfit()
        {
            this.SetOutfit(WeaponTypes.WEAP_MORTAR);
        }

        public void ExplosiveOutfit()
        {
            this.SetOutfit(WeaponTypes.WEAP_EXPLOSIVE);
        }
        
        public void PetrolOutfit()
        {            
            this.SetOutfit(WeaponTypes.WEAP_FIRE);
        }

        public void PierceOutfit()
        {
            this.SetOutfit(WeaponTypes.WEAP_PUNCTURE);
        }

        public void PushOutfit()
        {
            this.SetOutfit(WeaponTypes.WEAP_PUSH);
        }

        public void StickyOutfit()
        {
            this.SetOutfit(WeaponTypes.WEAP_STICKY);
        }

        public void ChargerOutfit()
        {
            this.SetOutfit(WeaponTypes.WEAP_CHARGER);
        }

        public void BlindOutfit()
        {
            this.SetOutfit(WeaponTypes.WEAP_BLIND);
        }

        /// <summary>
        /// Pick callbacks, one per button, each passing its weapon type to SetWeapon.
        /// </summary>
        public void SetLaserWeapon()
        {
            this.SetWeapon(WeaponTypes.WEAP_LASER);
        }

        public void SetMedicWeapon()
        {
            this.SetWeapon(WeaponTypes.WEAP_MEDIC);
        }

        public void SetChain()
        {
            this.SetWeapon(WeaponTypes.WEAP_LIGHTNING);
        }

        public void SetMortar()
        {
            this.SetWeapon(WeaponTypes.WEAP_MORTAR);
        }

        public void SetExplosiveActivator()
        {
            this.SetWeapon(WeaponTypes.WEAP_EXPLOSIVE);
        }
        
        public void SetPetrol()
        {
            this.SetWeapon(WeaponTypes.WEAP_FIRE);
        }

        public void SetPierce()
        {
            this.SetWeapon(WeaponTypes.WEAP_PUNCTURE);
        }

        public void SetPush()
        {
            this.SetWeapon(WeaponTypes.WEAP_PUSH);
        }

        public void SetSticky()
        {
            this.SetWeapon(WeaponTypes.WEAP_STICKY);
        }

        public void SetCharger()
        {
            this.SetWeapon(WeaponTypes.WEAP_CHARGER);
        }

        public void SetBlind()
        {
            this.SetWeapon(WeaponTypes.WEAP_BLIND);
        }

        /// <summary>
        /// Draws the item hint only while visible, then the return hint, buttons, background, the
        /// previewed character and the picked row, and last the name and description text at fixed
        /// positions.
        /// </summary>
        public override void Draw(TimeTracker gameTime)
        {
            if (m_itemButton.Alpha > 0)
            {
                m_itemButton.Draw(gameTime);
                SceneRenderer.DrawString(fonts.GAME_FONT, m_itemButtonText, m_itemButton.Position + new Vector2(20, -15), Color.White);
            }
            m_returnButton.Draw(gameTime);
            SceneRenderer.DrawString(fonts.GAME_FONT, m_returnButtonText, m_returnButton.Position + new Vector2(20, -15), Color.White);

            m_ButtonManager.Draw(gameTime);
            m_bg.Draw(gameTime);
            this.m_curCharacter.DrawUpdater(gameTime);
            this.m_curCharacter.Draw(gameTime);
            foreach (CharacterManager character in this.m_chosenCharacters)
            {
                character.DrawUpdater(gameTime);
                character.Draw(gameTime);
            }
            SceneRenderer.DrawString(fonts.GAME_FONT, m_curName, new Vector2(440, 150), Color.Black);
            SceneRenderer.DrawString(fonts.GAME_FONT, m_curDesc, new Vector2(440, 200), Color.Black);
        }

        public override void HandleInput(TimeTracker gameTime)
        { 
            // No menu input while the round is starting or while the buttons are moving.
            if (!this.m_bRoundActive && !m_ButtonManager.IsMoving())
            {
                // X or Enter opens the item screen only if some item count is positive; on that
                // call neither B nor button navigation is handled.
                if (ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.X)
                    || ControlManager.KeyPressed(Keys.Enter))
                {
                    if (Game1.GetItemCount(1) > 0 ||
                         Game1.GetItemCount(2) > 0 ||
                         Game1.GetItemCount(3) > 0 ||
                         Game1.GetItemCount(4) > 0)
                        new ItemSelectScreen();
                }
                else
                {
                    if (ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B))
                    {
                        this.RemoveLastWeapon();
                    }
                    this.m_ButtonManager.HandleInput(gameTime);
                }
                // Back pops the screen with "Exit" whatever else was pressed.
                if (ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex))
                {
                    Game1.PopScreen("Exit");
                }
            }
            // Checked on every call, even while buttons are moving, so reaching four picks creates
            // a ConfirmUnitScreen whose answer comes back through OnRegainFocus.
            if (this.m_lWeaps.Count >= 4 && !this.m_bRoundActive)
            {
                new ConfirmUnitScreen();
            }
        }

        public override void Update(TimeTracker gameTime)
        {
            // Buttons keep updating in every state, so the countdown below can start once they
            // stop moving after Exit.
            m_ButtonManager.Update(gameTime);
            if (this.m_bRoundActive && !m_ButtonManager.IsMoving())
            {
                // The first active frame clamps the 9999 start to 1000; later frames subtract
                // elapsed ms, and the call after it reaches 0 or below pops the screen. With 16 ms
                // frames that is 63 frames of counting.
                if (this.m_startCountdown > 1000)
                {
                    this.m_startCountdown = 1000;
                }
                else if (this.m_startCountdown <= 0)
                {
                    Game1.PopScreen("UnitsChosen");
                }
                else
                {
                    this.m_startCountdown -= gameTime.ElapsedMilli;
                }
            }
        }

        /// <summary>
        /// Maps the focus-regain string: "0" to "4" pass that armor level to the round manager,
        /// "Confirm" starts the round, "Cancel" undoes the last pick, and any other string is
        /// ignored.
        /// </summary>
        public override void OnRegainFocus(String applicatorInfo)
        {
            if (applicatorInfo.Equals("0"))
            {    
                m_manager.SetArmor(0);
            }
            else if (applicatorInfo.Equals("1"))
            {
                m_manager.SetArmor(1);
            }
            else if (applicatorInfo.Equals("2"))
            {
                m_manager.SetArmor(2);
            }
            else if (applicatorInfo.Equals("3"))
            {
                m_manager.SetArmor(3);
            }
            else if (applicatorInfo.Equals("4"))
            {
                m_manager.SetArmor(4);
            }
            else if (applicatorInfo.Equals("Confirm"))
            {
                // Once active, HandleInput ignores menu keys and stops creating the confirm
                // screen; the fading music and exiting buttons lead into the countdown in Update.
                m_bRoundActive = true;
                MusicPlayer.Mp3MusicPlayer.FadeOut();
                m_ButtonManager.Exit();
            }
            else if (applicatorInfo.Equals("Cancel"))
            {
                // Removing one pick drops a count of four to three, so HandleInput stops creating
                // the confirm screen until another pick is made.
                RemoveLastWeapon();
            }  
        }
    }
}
