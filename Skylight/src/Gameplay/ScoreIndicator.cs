/*
 * Shows rising, flashing score numbers as popups taken from a fixed pool of 32 reusable objects.
 * Show takes a popup from the free stack and appends it to the active list; when the stack is
 * empty it restarts the oldest active popup instead. Update moves each active popup and returns
 * finished ones to the stack, and Draw renders the active list in order. No popups are created
 * after construction, so the active list and the stack together always hold the same 32.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Valnebex.Xna.Toolkit.Utilities;

namespace Skylight.Gameplay
{
	/// <summary>
	/// スコアインジケータ
	/// </summary>
	class ScoreIndicator
	{
		class Indicator
		{
			SpriteFont font;
			Vector2 position;
			float velocity;
			string text;
			Vector2 origin;
			Color color;

			public void Start(SpriteFont font, Vector2 pos, int number, Color color)
			{
				this.font = font;
				this.position = pos;
				this.velocity = 5.0f;
				this.text = string.Format("{0}", number);
				// Half the measured text size is used as the draw origin, so the number is centred
				// on position.
				this.origin = font.MeasureString(text) / 2.0f;
				this.color = color;
			}

			public bool Update()
			{
				if (velocity <= 0.0001f)
				{
					return false;
				}
				position.Y += -velocity;
				// Velocity starts at 5 and is multiplied by 0.88 on each call. After 85 moving
				// calls it is about 0.0000961, so the 86th call returns false. The total rise is
				// close to 5 / 0.12, about 41.7 pixels.
				velocity *= 0.88f;

				return true;
			}

			public void Draw(DrawManager drawer, float totalGameTime)
			{
				// Alpha swings between 0 and 1 along a sine of game time, repeating about every
				// 0.157 seconds (2π/40), which makes the number flash.
				float alpha = (float)Math.Sin(totalGameTime * 40.0f) * 0.5f + 0.5f;
				Color flashColor = new Color(color, alpha);
				SpriteBatch batch = drawer.SpriteBatch;

				batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
				drawer.SetAllTextureFilter(0, TextureFilter.Point);
				// The first pass draws a half-transparent grey copy at 0.75 scale. The second pass
				// adds the flashing colour on top with additive blending.
				batch.DrawString(font, text, position, new Color(128, 128, 128, 128), 0.0f, origin, 0.75f, SpriteEffects.None, 0.0f);
				batch.End();

				batch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
				drawer.SetAllTextureFilter(0, TextureFilter.Point);
				batch.DrawString(font, text, position, 
					flashColor, 
					0.0f, origin, 0.75f, SpriteEffects.None, 0.0f);

				batch.End();
			}
		}

		const int AllocIndicatorNum = 32;

		SpriteFont font;
		//スタックと、使用の配列を持つ。
		Stack<Indicator> freeStack = new Stack<Indicator>();
		List<Indicator> indicators = new List<Indicator>();

		public ScoreIndicator(SpriteFont font)
		{
			this.font = font;
			for (int i = 0; i < AllocIndicatorNum; i++)
			{
				freeStack.Push(new Indicator());
			}
		}

		public void Show(Vector2 position, int number, Color color)
		{
			if (freeStack.Count > 0)
			{
				Indicator ind = freeStack.Pop();
				ind.Start(font, position, number, color);
				indicators.Add(ind);
			}
			else
			{
				// When the pool is empty the oldest active popup is restarted and moved to the
				// end as the newest, so the list never grows past the pool size.
				if (indicators.Count > 0)
				{
					Indicator ind = indicators[0];
					ind.Start(font, position, number, color);
					indicators.RemoveAt(0);
					indicators.Add(ind);
				}
			}
		}

		public void Update()
		{
			for (int i = 0; i < indicators.Count; i++)
			{
				Indicator ind = indicators[i];
				if (!ind.Update())
				{
					// A finished popup leaves the active list and goes back on the free stack,
					// where Show can pop it again.
					indicators.Remove(ind);
					freeStack.Push(ind);
				}
			}
		}

		public void Draw(GameTime gameTime)
		{
			DrawManager drawer = Singleton<DrawManager>.Instance;
			float totalGameTime = (float)gameTime.TotalGameTime.TotalSeconds;

			for (int i = 0; i < indicators.Count; i++)
			{
				indicators[i].Draw(drawer, totalGameTime);
			}
		}
	}
}
