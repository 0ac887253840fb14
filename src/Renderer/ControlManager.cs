using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Renderer
{
    public enum PlayerControllerType
    {
        Keyboard, GuitarHero, GuitarHeroLeft, Drums, Xbox
    }

    public static class ControllerTypes
    {
        public const int CONT_XBOX = 0, CONT_XBOXOMNI = 3, CONT_XBOXDRUM = 1, CONT_XBOXKEYBOARD = 4;
    }

    public static class ControlManager
    {
        public static int ActiveMenuIndex { get; set; }
        public static bool HasKeyboard { get { return true; } }
        public static void Initialize() { }
        public static void UpdateInput(GameTime gameTime) { }
        public static int DetectInput() { return -1; }
        public static bool ControlConn(int i) { return false; }
        public static PlayerIndex GetPlayerIndex(int i) { return PlayerIndex.One; }
        public static void SetController(PlayerControllerType t) { }
        public static int ControllerType() { return 4; }
        public static bool PressedActivate(int i) { return false; }
        public static bool PressedStart(int i) { return false; }
        public static bool PressedBackButton(int i) { return false; }
        public static bool PressedUp(int i) { return false; }
        public static bool PressedDown(int i) { return false; }
        public static bool PressedLeft(int i) { return false; }
        public static bool PressedRight(int i) { return false; }
        public static bool PressedButton(int i, Buttons b) { return false; }
        public static bool KeyPressed(Keys k) { return false; }
        public static bool KeyHeld(Keys k) { return false; }
        public static bool HoldingInstrumentButton(int i, int colour) { return false; }
        public static int GetControlKeyIndex(int i) { return -1; }
        public static bool WhammyHit(int i) { return false; }
    }
}
