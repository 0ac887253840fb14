using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Renderer
{
    public enum PlayerControllerType
    {
        Keyboard, GuitarHero, GuitarHeroLeft, Drums, Xbox
    }

    /// <summary>
    /// The numbers ControlManager.ControllerType() answers.
    /// </summary>
    public static class ControllerTypes
    {
        public const int CONT_XBOX = 0, CONT_XBOXOMNI = 3, CONT_XBOXDRUM = 1, CONT_XBOXKEYBOARD = 4;
    }

    /// <summary>
    /// Input from the four gamepads (indices 0-3) and the keyboard (index 4), read once a frame by
    /// UpdateInput. Pressed* and KeyPressed are true on the frame a button goes down; -1 is no
    /// device. ControllerType() is the instrument the player picked: 0 guitar, 1 drums, 2 pad,
    /// 3 left-handed guitar, 4 keyboard; it decides which buttons are the four colour slots.
    /// </summary>
    public static class ControlManager
    {
        private const int KeyboardIndex = 4;

        /// <summary>
        /// Pad buttons of colour slots 0-3 for each controller type. Guitars (and the keyboard
        /// type) go green, red, yellow, blue; the left-handed guitar reverses that; drum pads go
        /// red, yellow, blue, green; a pad's face buttons go X, Y, A, B.
        /// </summary>
        private static readonly Buttons[][] sm_slotButtons = new Buttons[][]
        {
            new Buttons[] { Buttons.A, Buttons.B, Buttons.Y, Buttons.X },
            new Buttons[] { Buttons.B, Buttons.Y, Buttons.X, Buttons.A },
            new Buttons[] { Buttons.X, Buttons.Y, Buttons.A, Buttons.B },
            new Buttons[] { Buttons.X, Buttons.Y, Buttons.B, Buttons.A },
            new Buttons[] { Buttons.A, Buttons.B, Buttons.Y, Buttons.X }
        };

        private static readonly Keys[] sm_slotKeys = new Keys[] { Keys.D1, Keys.D2, Keys.D3, Keys.D4 };

        private static GamePadState[] sm_padStates, sm_lastPadStates;
        private static KeyboardState sm_keyState, sm_lastKeyState;
        private static int sm_iControllerType;

        /// <summary>
        /// The device that drives the menus, -1 until the title screen detects one.
        /// </summary>
        public static int ActiveMenuIndex { get; set; }

        public static bool HasKeyboard
        {
            get
            {
                return true;
            }
        }

        public static void Initialize()
        {
            sm_padStates = new GamePadState[4];
            sm_lastPadStates = new GamePadState[4];
            sm_iControllerType = ControllerTypes.CONT_XBOXKEYBOARD;
            ActiveMenuIndex = -1;
        }

        /// <summary>
        /// Keeps last frame's states and reads this frame's.
        /// </summary>
        public static void UpdateInput(GameTime gameTime)
        {
            for (int i = 0; i < 4; i++)
            {
                sm_lastPadStates[i] = sm_padStates[i];
                sm_padStates[i] = GamePad.GetState((PlayerIndex)i);
            }
            sm_lastKeyState = sm_keyState;
            sm_keyState = Keyboard.GetState();
        }

        /// <summary>
        /// The device that pressed A or Start (Space or Enter on the keyboard) this frame, else -1.
        /// </summary>
        public static int DetectInput()
        {
            for (int i = 0; i < 4; i++)
            {
                if (PressedButton(i, Buttons.A) || PressedButton(i, Buttons.Start))
                {
                    return i;
                }
            }
            if (KeyPressed(Keys.Space) || KeyPressed(Keys.Enter))
            {
                return KeyboardIndex;
            }
            return -1;
        }

        public static bool ControlConn(int i)
        {
            if (i == KeyboardIndex)
            {
                return true;
            }
            return i >= 0 && i < 4 && sm_padStates[i].IsConnected;
        }

        /// <summary>
        /// The pad's player; the keyboard and no device count as player one.
        /// </summary>
        public static PlayerIndex GetPlayerIndex(int i)
        {
            if (i >= 0 && i < 4)
            {
                return (PlayerIndex)i;
            }
            return PlayerIndex.One;
        }

        public static void SetController(PlayerControllerType t)
        {
            switch (t)
            {
                case PlayerControllerType.GuitarHero:
                    sm_iControllerType = 0;
                    break;
                case PlayerControllerType.Drums:
                    sm_iControllerType = 1;
                    break;
                case PlayerControllerType.Xbox:
                    sm_iControllerType = 2;
                    break;
                case PlayerControllerType.GuitarHeroLeft:
                    sm_iControllerType = 3;
                    break;
                default:
                    sm_iControllerType = 4;
                    break;
            }
        }

        public static int ControllerType()
        {
            return sm_iControllerType;
        }

        /// <summary>
        /// A on a pad, Space on the keyboard.
        /// </summary>
        public static bool PressedActivate(int i)
        {
            return PressedButton(i, Buttons.A);
        }

        /// <summary>
        /// Start on a pad, Enter on the keyboard.
        /// </summary>
        public static bool PressedStart(int i)
        {
            return PressedButton(i, Buttons.Start);
        }

        /// <summary>
        /// Back on a pad, Escape on the keyboard.
        /// </summary>
        public static bool PressedBackButton(int i)
        {
            return PressedButton(i, Buttons.Back);
        }

        public static bool PressedUp(int i)
        {
            return PressedButton(i, Buttons.DPadUp) || PressedButton(i, Buttons.LeftThumbstickUp);
        }

        public static bool PressedDown(int i)
        {
            return PressedButton(i, Buttons.DPadDown) || PressedButton(i, Buttons.LeftThumbstickDown);
        }

        public static bool PressedLeft(int i)
        {
            return PressedButton(i, Buttons.DPadLeft) || PressedButton(i, Buttons.LeftThumbstickLeft);
        }

        public static bool PressedRight(int i)
        {
            return PressedButton(i, Buttons.DPadRight) || PressedButton(i, Buttons.LeftThumbstickRight);
        }

        /// <summary>
        /// The button went down this frame on pad i. For the keyboard A is Space, B and Back are
        /// Escape, X and Start are Enter and the DPad is the arrows; other buttons are never
        /// pressed there.
        /// </summary>
        public static bool PressedButton(int i, Buttons b)
        {
            if (i == KeyboardIndex)
            {
                return KeyPressed(KeyFor(b));
            }
            return i >= 0 && i < 4 && sm_padStates[i].IsButtonDown(b) && sm_lastPadStates[i].IsButtonUp(b);
        }

        public static bool KeyPressed(Keys k)
        {
            return sm_keyState.IsKeyDown(k) && sm_lastKeyState.IsKeyUp(k);
        }

        public static bool KeyHeld(Keys k)
        {
            return sm_keyState.IsKeyDown(k);
        }

        /// <summary>
        /// Colour slot 0-3 is held down: keys 1-4 on the keyboard, or that slot's button on a pad.
        /// </summary>
        public static bool HoldingInstrumentButton(int i, int colour)
        {
            if (i == KeyboardIndex)
            {
                return KeyHeld(sm_slotKeys[colour]);
            }
            return i >= 0 && i < 4 && sm_padStates[i].IsButtonDown(sm_slotButtons[sm_iControllerType][colour]);
        }

        /// <summary>
        /// The colour slot 0-3 struck this frame, -1 for none, or 4 for a wrong press: two colours
        /// struck at once, or a guitar's fifth (orange) fret.
        /// </summary>
        public static int GetControlKeyIndex(int i)
        {
            int index = -1;
            for (int slot = 0; slot < 4; slot++)
            {
                bool struck;
                if (i == KeyboardIndex)
                {
                    struck = KeyPressed(sm_slotKeys[slot]);
                }
                else
                {
                    struck = PressedButton(i, sm_slotButtons[sm_iControllerType][slot]);
                }
                if (struck)
                {
                    index = (index < 0) ? slot : 4;
                }
            }
            if ((sm_iControllerType == 0 || sm_iControllerType == 3) && PressedButton(i, Buttons.LeftShoulder))
            {
                index = 4;
            }
            return index;
        }

        /// <summary>
        /// A guitar's whammy bar (the right stick's X axis) was pushed past half way this frame.
        /// </summary>
        public static bool WhammyHit(int i)
        {
            return i >= 0 && i < 4 && sm_padStates[i].ThumbSticks.Right.X > 0.5f && sm_lastPadStates[i].ThumbSticks.Right.X <= 0.5f;
        }

        private static Keys KeyFor(Buttons b)
        {
            switch (b)
            {
                case Buttons.A:
                    return Keys.Space;
                case Buttons.B:
                case Buttons.Back:
                    return Keys.Escape;
                case Buttons.X:
                case Buttons.Start:
                    return Keys.Enter;
                case Buttons.DPadUp:
                    return Keys.Up;
                case Buttons.DPadDown:
                    return Keys.Down;
                case Buttons.DPadLeft:
                    return Keys.Left;
                case Buttons.DPadRight:
                    return Keys.Right;
                default:
                    return Keys.None;
            }
        }
    }
}
