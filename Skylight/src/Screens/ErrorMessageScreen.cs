/*
 * Shows a popup with a centred message image chosen by the error type over a dimmed screen. Any
 * button press closes it. After the damaged-save-data message it also queues the LogoScreen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Valnebex.Xna.Toolkit.Components;
using Valnebex.Xna.Toolkit.Tweening;

namespace Skylight.Screens
{
	/// <summary>
	/// ゲーム中のエラーを表示するステージです。
	/// </summary>
	internal class ErrorMessageScreen : MyGameScreen
	{
		private ErrorMessageType type;

		Texture2D texMessage;

		public ErrorMessageScreen(ErrorMessageType type)
		{
			this.IsPopup = true;
			this.type = type;
		}

		protected override void LoadContent()
		{
			base.LoadContent();
			// The Content manager from MyGameScreen exists only after Initialize, so the root is
			// set here, just before loading.
			this.Content.RootDirectory = "Content/Screens/ErrorMessageScreen";

			switch (type)
			{
				case ErrorMessageType.SaveDataDamaged:
					this.texMessage = this.Content.Load<Texture2D>("SaveDataDamagedMessage");
					break;

				case ErrorMessageType.SaveFailed:
					this.texMessage = this.Content.Load<Texture2D>("SaveFailedMessage");
					break;
			}
		}

		protected override void HandleInput(GameTime gameTime)
		{
			base.HandleInput(gameTime);

			if (this.Input.IsPushAnyButton)
			{
				this.ExitScreen();
				// Only the damaged-data path goes on to the logo screen. A failed save just closes
				// the popup.
				if (type == ErrorMessageType.SaveDataDamaged)
					this.ScreenManager.AddScreen(new LogoScreen());
			}
		}

		protected override void Draw(GameTime gameTime)
		{
			var vp = this.GraphicsDevice.Viewport;
			// Black at alpha 64 of 255, so the screen underneath stays visible.
			this.ScreenManager.FillScreen(new Color(0, 0, 0, 64));

			this.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
			this.SpriteBatch.Draw(texMessage, new Vector2((vp.Width - texMessage.Width) / 2, (vp.Height - texMessage.Height) / 2), Color.White);
			this.SpriteBatch.End();
		}
	}
}
