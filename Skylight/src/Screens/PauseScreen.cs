/*
 * Popup pause menu over the game: a centred window with one "ExitGame" button, all faded by the
 * transition alpha. Escape or a new right-click resumes play through the GameplayManager's
 * TogglePause. The button ends the game through QuitGame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Valnebex.Xna.Toolkit.Components;
using Valnebex.Xna.Toolkit.Utilities;
using Skylight.Gameplay;
using Skylight.UI;

namespace Skylight.Screens
{
	/// <summary>
	/// ポーズメニューの画面を表示します。
	/// </summary>
	internal class PauseScreen : MyGameScreen
	{
		private GameplayManager gameplayManager;

		private Texture2D texWindow;

		/// <summary>
		/// Holds the menu buttons. LoadContent fills it, and it gets input, update and draw calls
		/// from this screen.
		/// </summary>
		private UIControlCollection controls = new UIControlCollection();

		/// <summary>
		/// ポーズメニュースクリーンの新しいインスタンスを初期化します。
		/// </summary>
		public PauseScreen(GameplayManager gameplayManager)
		{
			this.gameplayManager = gameplayManager;
			this.TransitionOnTime = TimeSpan.FromSeconds(0.25);
			this.TransitionOffTime = TimeSpan.FromSeconds(0.25);
			this.IsPopup = true;
		}

		protected override void LoadContent()
		{
			base.LoadContent();
			this.Content.RootDirectory = "Content/Screens/PauseScreen";

			this.texWindow = this.Content.Load<Texture2D>("PauseWindow");

			// The last two arguments are 1.0 and 1.1; their use is inside UIButton.
			UIButton exitButton = new UIButton("ExitGame", this.Content.Load<Texture2D>("ExitGame"), Color.White, 1.0f, 1.1f);
			exitButton.Click += exitButton_Click;
			exitButton.Location = new Point(320, 290);
			exitButton.Color = Color.White;
			controls.Add(exitButton);
		}
		
		void exitButton_Click(object sender, UIClickEventArgs e)
		{
			this.ExitScreen();
			this.gameplayManager.QuitGame();
			// Sets the music volume back to the saved profile value when leaving the game this
			// way.
			Singleton<Audio.AudioPlayer>.Instance.SetMusicVolume(SkylightGame.Instance.GameProfile.MusicVolume);
		}

		protected override void HandleInput(GameTime gameTime)
		{
			base.HandleInput(gameTime);

			this.controls.HandleInput(gameTime, this.Input);

			if (Input.Pause || Input.RightButton == MouseButtonState.NewPressed)
			{
				// Resumes play before closing, so the gameplay side and the menu agree on the
				// pause state.
				this.gameplayManager.TogglePause();
				this.ExitScreen();
			}
		}

		protected override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
			// Button hover and animation stop while another screen covers this one.
			if (coveredByOtherScreen) return;

			this.controls.Update(gameTime);
		}

		protected override void Draw(GameTime gameTime)
		{
			var vp = this.GraphicsDevice.Viewport;
			var pos = new Vector2((vp.Width - texWindow.Width) / 2, (vp.Height - texWindow.Height) / 2);

			float alpha = this.TransitionAlpha;

			// The backdrop darkens up to half black as the menu fades in.
			this.ScreenManager.FadeBackBuffer(Color.Black, alpha * 0.5f);

			Color c = new Color(1.0f, 1.0f, 1.0f, alpha);
			this.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
			this.SpriteBatch.Draw(this.texWindow, pos, c);
			this.SpriteBatch.End();

			// Each frame the button colour keeps its RGB and takes the current transition alpha,
			// so the buttons fade with the window.
			foreach (var button in controls)
			{
				if (button is UIButton)
					(button as UIButton).Color = new Color((button as UIButton).Color, alpha);
			}

			this.controls.Draw(gameTime);
		}
	}
}
