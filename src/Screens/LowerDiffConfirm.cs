/*
 * A modal confirmation for lowering the difficulty: it draws the explanation over a backdrop with
 * Yes and No buttons, closes itself by popping with "Confirm" or "Cancel", and ignores all input
 * for its first 300 ms.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Renderer;
using Player;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;
using Skeleton;
using PrototypeDefense;

namespace Screens
{
	public class LowerDiffConfirm : Screen
	{
		private RenderSprite m_spr;
		private string text;
		private ButtonManager m_ButtonManager;
		private int quickTimer;
		/// <summary>
		/// Milliseconds, accumulated in Update, that must pass before HandleInput responds at all.
		/// </summary>
		private const int bufferTime = 300;

		public LowerDiffConfirm()
			: base(true, true, false)
		{
			quickTimer = 0;
			m_spr = SpriteManager.GetSprite("images/menus/textback", SceneRenderer.GetScreenDim() / 2, 0.9f);
			text = "This will turn the difficulty to a lower setting on all\n" +
			       "future levels, unless you raise the difficulty again from\n" +
				   "the level selection menu.\n" +
				   "Are you sure you want to lower the difficulty?\n";

			m_ButtonManager = new ButtonManager();
			m_ButtonManager.AddButton(new BouncyButton(SceneRenderer.GetScreenDim() / 2 + new Vector2(0, 90),
			                                           SpriteManager.GetSprite("images/menus/blankbutton"),
													   "Yes", Confirm, new Vector2(1, 0)));
			// Placed at the origin, unlike Yes, which sits 90 below the screen centre.
			m_ButtonManager.AddButton(new BouncyButton(new Vector2(0, 0),
			                                           SpriteManager.GetSprite("images/menus/blankbutton"),
													   "No", Cancel, new Vector2(1, 0)));
			m_ButtonManager.Enter();
		}

		public void Confirm()
		{
			Game1.PopScreen("Confirm");
		}

		public void Cancel()
		{
			Game1.PopScreen("Cancel");
		}

		public override void Draw(TimeTracker gameTime)
		{
			m_spr.Draw(gameTime);
			// Centres the text horizontally on the backdrop and starts it 80 above the backdrop's
			// centre.
			SceneRenderer.DrawString(fonts.MENU_FONT, text, m_spr.Position - new Vector2(SceneRenderer.GetStringWidth(fonts.MENU_FONT, text) / 2, 80), Color.Black);
			m_ButtonManager.Draw(gameTime);
		}

		public override void HandleInput(TimeTracker gameTime)
		{
			if (quickTimer >= bufferTime)
			{
				m_ButtonManager.HandleInput(gameTime);

				// Back or the B button acts the same as choosing No.
				if (ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex) || ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B))
				{
					Cancel();
				}
			}
		}

		public override void Update(TimeTracker gameTime)
		{
			// The counter stops once it reaches the buffer, so it cannot grow without bound.
			if (quickTimer < bufferTime)
			{
				quickTimer += gameTime.ElapsedMilli;
			}
			m_ButtonManager.Update(gameTime);
		}
	}
}
