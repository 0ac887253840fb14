using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Renderer;

namespace Cutscene
{
    /// <summary>
    /// A cutscene file (Content/cutscenes/*.xml, root element CutsceneData): timed steps, each
    /// list in order of Time (ms after the cutscene starts).
    /// </summary>
    public class CutsceneData
    {
        public List<CutsceneTextBox> TextBoxes = new List<CutsceneTextBox>();
        public List<CutsceneCharacter> Characters = new List<CutsceneCharacter>();
        public List<CutsceneCameraMove> CameraMoves = new List<CutsceneCameraMove>();
    }

    /// <summary>
    /// A panel with text, shown until the next box starts. A box that names a press (any of the
    /// Press lists) stops the cutscene's clock until the player makes that press, then hides.
    /// </summary>
    public class CutsceneTextBox
    {
        public int Time;
        public string Text = "";
        public string Panel = "images/menus/textback";
        /// <summary>Centre of the panel.</summary>
        public Vector2 Position = new Vector2(640, 150);
        /// <summary>Drawn size of the panel in px; zero keeps the image's size.</summary>
        public Vector2 Size = Vector2.Zero;
        public fonts Font = fonts.georgia24;
        /// <summary>Keyboard keys, checked with ControlManager.KeyPressed.</summary>
        public List<Keys> PressKeys = new List<Keys>();
        /// <summary>Pad buttons of the active controller, checked with ControlManager.PressedButton.</summary>
        public List<Buttons> PressButtons = new List<Buttons>();
        /// <summary>Colours 0-3 as ControlManager.GetControlKeyIndex gives them.</summary>
        public List<int> PressColours = new List<int>();
        /// <summary>The guitar's whammy bar.</summary>
        public bool PressWhammy;

        public bool Waits()
        {
            return PressKeys.Count > 0 || PressButtons.Count > 0 || PressColours.Count > 0 || PressWhammy;
        }
    }

    /// <summary>
    /// A character from an outfit that appears at Time and stays, playing one animation.
    /// </summary>
    public class CutsceneCharacter
    {
        public int Time;
        public string Outfit;
        /// <summary>Where its feet stand.</summary>
        public Vector2 Position = new Vector2(640, 600);
        public int Animation;
        public bool Mirror;
        public float Scale = 1;
        public float Depth = -3.1f;
    }

    /// <summary>
    /// A camera move started at Time through SceneRenderer.MoveCamera: Position is the world point
    /// brought to the screen centre over Duration ms.
    /// </summary>
    public class CutsceneCameraMove
    {
        public int Time;
        public Vector2 Position = new Vector2(640, 360);
        public int Duration;
        public float Zoom = 1;
    }
}
