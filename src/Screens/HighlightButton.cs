/*
 * A button that shows a text label and, while selected, a highlight sprite behind it. Activation
 * plays a select sound and then runs the supplied callback, and selection runs a second callback.
 * Each update moves the sprite to the button's global position, and the label is anchored to the
 * sprite.
 */
using Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using PrototypeDefense;
using Microsoft.Xna.Framework.Graphics;

namespace Screens
{
    public class HighlightButton : Button
    {
        public delegate void SelectFunc();
        string m_text;
        RenderSprite m_spr;

        SelectFunc m_activation;
        SelectFunc m_selectFunc;

        bool m_bSelected;

        float m_fStringWidth;

        public HighlightButton(Vector2 pos, RenderSprite spr, string s, SelectFunc fActivate, SelectFunc fSelect)
            : base(pos)
        {
            m_bSelected = false;
            m_spr = spr;
            m_text = s;
            m_activation = fActivate;
            m_selectFunc = fSelect;
            Position = pos;
            m_spr.Position = GlobalPosition;
            // The button's height is taken from the highlight sprite's height.
            m_fHeight = m_spr.SurfaceScale.Y;
            // The width is measured once, since m_text is fixed after construction; Draw uses half
            // of it to centre the label.
            m_fStringWidth = SceneRenderer.GetStringWidth(fonts.TitleFont, m_text);
        }

        public override void Activate()
        {
            SoundEffect snd = SoundManager.GetSoundEffect("sounds/menus/select");
            SoundManager.AddSoundToPlay(snd, .5f, 0, 0);
            m_activation();
        }

        public override void Draw(TimeTracker gameTime)
        {
            if (m_bSelected)
                m_spr.Draw(gameTime);
            Color c = Color.Black;
            // In this method, Disabled affects only the label colour.
            if (Disabled)
                c = Color.DarkRed;
            // This centres the text horizontally on the sprite and lifts it 25 units.
            SceneRenderer.DrawString(fonts.TitleFont, m_text, m_spr.Position -
                                                                new Vector2(m_fStringWidth / 2, 25),
                                                                c, new Vector2(1, 1));

        }

        public override void Deselect()
        {
            m_bSelected = false;
        }

        public override void Select(bool firstSelect)
        {
            m_bSelected = true;
            // The callback runs on every Select call, whether or not firstSelect is set.
            m_selectFunc();
        }

        public override void Enter(int index)
        {
        }

        public override void Exit(int index)
        {
        }

        public override void Update(TimeTracker gameTime)
        {
            // This keeps the highlight on the button if its global position changes.
            m_spr.Position = GlobalPosition;
        }

        public override bool IsMoving()
        {
            return false;
        }
    }
}
