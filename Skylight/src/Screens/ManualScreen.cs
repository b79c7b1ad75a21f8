/*
 * Shows a paged manual: LoadContent loads a help overlay and the page images, HandleInput turns
 * pages or closes the screen, and Draw paints the current page, overlays the help image and fades
 * with the transition.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Valnebex.Xna.Toolkit.Components;
using Valnebex.Xna.Toolkit.Utilities;
using System.Collections.Generic;

namespace Skylight.Screens
{
	/// <summary>
	/// マニュアルスクリーン
	/// </summary>
	class ManualScreen : MyGameScreen
	{
		Texture2D texHelp;

		int pageNo = 0;
		List<Texture2D> texPages = new List<Texture2D>();

		public ManualScreen()
		{
			TransitionOnTime = TimeSpan.FromSeconds(0.5);
			TransitionOffTime = TimeSpan.FromSeconds(0.5);
		}

		protected override void LoadContent()
		{
			base.LoadContent();
			// The root must be set before the loads below, which resolve names relative to it.
			Content.RootDirectory = "Content/Screens/ManualScreen";
			texHelp = Content.Load<Texture2D>("Help");

			// Eight pages are loaded; the page index wraps back to the first after the last.
			for (int i = 0; i < 8; i++)
			{
				texPages.Add(Content.Load<Texture2D>("Page" + i.ToString()));
			}
		}

		protected override void HandleInput(GameTime gameTime)
		{
			if(Input.LeftButton == MouseButtonState.NewPressed || Input.Keyboard.IsNewPressed(Keys.Space))
			{
				// From the last page, index 7, (7 + 1) % 8 gives 0, the first page.
				pageNo = (pageNo + 1) % texPages.Count;
			}
			else if(Input.RightButton == MouseButtonState.Pressed || Input.Keyboard.IsNewPressed(Keys.Escape))
			{
				ExitScreen();
			}
			base.HandleInput(gameTime);
		}

		protected override void Draw(GameTime gameTime)
		{
			var drawer = Singleton<DrawManager>.Instance;
			var sb = drawer.SpriteBatch;

			sb.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
			sb.Draw(texPages[pageNo], Vector2.Zero, Color.White);
			sb.End();

			sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
			// The help image sits at a fixed pixel position, whatever the viewport size.
			sb.Draw(texHelp, new Vector2(590,540), Color.White);
			sb.End();

			// Darkens the whole screen while it transitions in or out.
			base.ScreenManager.FadeBackBuffer(Color.Black, 1.0f - TransitionAlpha);
		}
	}
}
