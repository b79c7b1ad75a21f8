/*
 * Drives a screen-wide iris transition. A tween moves a scale value between 50 and 0.05, and Draw
 * uses that value to size the source rectangle of a peephole texture stretched over the whole
 * viewport. StartOpen or StartClose must be called before Update, Draw or IsCompleted, because
 * they create the tweener those members use.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Valnebex.Xna.Toolkit.Tweening;
using Valnebex.Xna.Toolkit.Tweening.Easing;
using Valnebex.Xna.Toolkit.Utilities;

namespace Skylight.Gameplay
{
	/// <summary>
	/// ●口。
	/// </summary>
	class StarPeephole
	{
		public bool IsClosing { get; private set; }

		Texture2D texStarPeephole;

		Tweener peepholeTweener;
		public bool IsCompleted
		{
			get { return peepholeTweener.IsCompleted; }
		}

		public StarPeephole()
		{
			texStarPeephole = GlobalContentManager.GetContentManager("Gameplay").Load<Texture2D>("StarPeephole");
		}

		public void StartOpen(float duration)
		{
			IsClosing = false;
			peepholeTweener = new Tweener(50.0f, 0.05f, duration, Exponential.EaseOut);
			peepholeTweener.Rewind();
		}

		public void StartClose(float duration)
		{
			IsClosing = true;
			peepholeTweener = new Tweener(0.05f, 50.0f, duration, Exponential.EaseIn);
			peepholeTweener.Rewind();
		}

		public void Update(GameTime gameTime)
		{
			peepholeTweener.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
		}

		public void Draw(GameTime gameTime)
		{
			var drawer = Singleton<DrawManager>.Instance;
			var vp = drawer.GraphicsDevice.Viewport;
			var sb = drawer.SpriteBatch;

			drawer.Begin(BlendState.NonPremultiplied, SpriteSortMode.Deferred);

			//size = Screen * PeepholeScale.
			//pos = (Screen - size) / 2.

			//画面中央から。
			sb.GraphicsDevice.SamplerStates[0] = new SamplerState { AddressU = TextureAddressMode.Border, AddressV = TextureAddressMode.Border, BorderColor = Color.Black };
			// Once closing has finished, a 4 by 4 black square is also drawn at the screen centre.
			if (IsClosing && peepholeTweener.IsCompleted)
			{
				drawer.FillRectangle(
					new Rectangle(vp.Width / 2 - 2, vp.Height / 2 - 2, 4, 4),
					Color.Black
					);
			}

			int w = vp.Width;
			int h = vp.Height;
			float scale = peepholeTweener.GetPositionByIndex(0);

			// The source rectangle is the screen size times scale, centred on the texture. At
			// scale 50 the texture covers only 1/50 of the screen and border sampling fills the
			// rest with black. At 0.05 a small central patch of the texture fills the screen.
			var srcRect = new Rectangle(
				(int)(-(w * scale - texStarPeephole.Width) / 2.0f),
				(int)(-(h * scale - texStarPeephole.Height) / 2.0f),
				(int)(w * scale),
				(int)(h * scale));

			sb.Draw(texStarPeephole, new Rectangle(0, 0, w, h), srcRect, Color.White);
			drawer.End();
		}
	}
}
