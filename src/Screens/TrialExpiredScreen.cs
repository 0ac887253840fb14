/*
 * A trial-expired screen with a backdrop and PURCHASE and EXIT buttons. Update counts up a timer,
 * and button input is ignored until it reaches 1000 ms, so a press carried over from the previous
 * screen does nothing. Update also closes the screen as soon as Game1.IsTrial returns false.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PrototypeDefense;
using Renderer;
using Skeleton;

namespace Screens
{
    public class TrialExpiredScreen : Screen
    {
        private RenderSprite m_backdrop;
        private ButtonManager m_buttonManager;
        private int quickTimer;

        public TrialExpiredScreen()
            : base(false, false, false)
        {
            quickTimer = 0;
            m_backdrop = SpriteManager.GetSprite("images/backdrops/trialExpire", SceneRenderer.GetScreenDim() / 2f, 0);
            m_buttonManager = new ButtonManager();

            RenderSprite image = SpriteManager.GetSprite("images/menus/blankbutton", Vector2.Zero, 0.999f);
            image.Color = Color.Lime;
            // Subtracting (0, -150) places PURCHASE 150 units below screen centre.
            m_buttonManager.AddButton(new BouncyButton(SceneRenderer.GetScreenDim() / 2f - new Vector2(0, -150), image, "PURCHASE", Purchase, new Vector2(1f, 0)));
            m_buttonManager.AddButton(new BouncyButton(new Vector2(0,0), SpriteManager.GetSprite("images/menus/blankbutton", Vector2.Zero, 0.999f), "EXIT", Exit, new Vector2(1f, 0)));
            m_buttonManager.Enter();
        }

        public void Exit()
        {
            Game1.ExitGame();
        }

        public void Purchase()
        {
            Game1.ShowPurchaseScreen(ControlManager.ActiveMenuIndex);
        }
        public override void Draw(TimeTracker gameTime)
        {
            m_backdrop.Draw(gameTime);
            m_buttonManager.Draw(gameTime);
        }
        public override void HandleInput(TimeTracker gameTime)
        {
            // Input is only handled once a full second has built up in Update.
            if(quickTimer >= 1000)
                m_buttonManager.HandleInput(gameTime);
        }
        public override void Update(TimeTracker gameTime)
        {
            // The timer stops adding once it reaches 1000, so it can pass 1000 by at most one
            // frame's time.
            if (quickTimer < 1000)
            {
                quickTimer += gameTime.ElapsedMilli;
            }
            m_buttonManager.Update(gameTime);
            // This is checked every frame, so the screen closes itself once the game stops
            // reporting a trial, for example after a purchase through the PURCHASE button.
            if (!Game1.IsTrial())
                Game1.PopScreen("");

        }
    }
}
