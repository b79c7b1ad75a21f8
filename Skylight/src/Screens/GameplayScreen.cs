/*
 * Hosts a game in progress. It forwards content loading, input, update and draw to a
 * GameplayManager, which it creates with a reference to this screen. For the first 4 seconds it
 * overlays a "game start" image that grows with a bounce tween and fades out during the last
 * second. The gameplay manager is still updated during that time. Fades to and from black during
 * transitions, and when the screen exits it queues a TotalResultScreen with the final score and
 * rank.
 */
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Valnebex.Xna.Toolkit.Components;
using Valnebex.Xna.Toolkit.Tweening;
using Valnebex.Xna.Toolkit.Utilities;
using Skylight.UI;

namespace Skylight.Screens
{
	/// <summary>
	/// ゲームプレイ中のステージを表示します。
	/// </summary>
	internal class GameplayScreen : MyGameScreen
	{
		/// <summary>
		/// Left edge of the play field in screen pixels; ScreenToField subtracts it.
		/// </summary>
		public const int FieldX = 176;
		public const int FieldY = 0;
		public const int BlockHolderSetX = 704;
		public const int BlockHolderSetY = 80;
		
		private Gameplay.GameplayManager gameplayManager;
		private Texture2D texGameStart;
		private bool isPlaying;
		/// <summary>
		/// Seconds the start banner stays up. During the last second its alpha falls to zero.
		/// </summary>
		private float gameStartWaitTime = 3 + 1.0f;
		/// <summary>
		/// Runs from 0 to 1 over one second with a bounce ease-out, and supplies the banner scale.
		/// </summary>
		private Tweener scaleTweener = new Tweener(0.0f, 1.0f, 1.0f, Easing.Bounce.EaseOut);

		/// <summary>
		/// ゲームプレイスクリーンの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="startStageNo">開始時のステージ番号。</param>
		/// <param name="startRound">開始時のラウンド数。</param>
		/// <param name="difficulty">ゲームの難易度。</param>
		public GameplayScreen(Gameplay.Difficulty difficulty, int startStageNo, int startRound)
		{
			this.TransitionOnTime = TimeSpan.FromSeconds(1.0);
			this.TransitionOffTime = TimeSpan.FromSeconds(1.0);
			this.gameplayManager = new Gameplay.GameplayManager(this, difficulty, startStageNo, startRound);
			this.scaleTweener.Rewind();
		}

		/// <summary>
		/// Reads the score when the screen exits and hands it to the results screen, so every way
		/// of leaving this screen ends on the results.
		/// </summary>
		protected override void OnExiting(EventArgs e)
		{
			base.OnExiting(e);
			Gameplay.ScoreManager scoreManager = this.gameplayManager.ScoreManager;
			this.ScreenManager.AddScreen(new TotalResultScreen(this.gameplayManager.Difficulty, scoreManager.Score, scoreManager.GetTotalRank()));
		}

		protected override void Initialize()
		{
			base.Initialize();
		}

		/// <summary>
		/// Because of the Conditional attribute, calls to this method are removed unless
		/// DEBUG_CONSOLE is defined.
		/// </summary>
		[Conditional("DEBUG_CONSOLE")]
		private void RegisterDebugCommands()
		{
		}

		[Conditional("DEBUG_CONSOLE")]
		private void UnregisterDebugCommands()
		{
		}

		protected override void LoadContent()
		{
			this.gameplayManager.LoadContent();

			base.LoadContent();
			// Set after base.LoadContent and just before the banner is loaded.
			this.Content.RootDirectory = "Content/Screens/GameplayScreen";
			this.texGameStart = Content.Load<Texture2D>("GameStart");
		}

		protected override void UnloadContent()
		{
			this.gameplayManager.UnloadContent();
			base.UnloadContent();
		}

		protected override void HandleInput(GameTime gameTime)
		{
			this.gameplayManager.HandleInput(gameTime, this.Input);
			base.HandleInput(gameTime);
		}

		protected override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			if (!isPlaying)
			{
				float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

				this.scaleTweener.Update(deltaTime);
				this.gameStartWaitTime -= deltaTime;
				// The small tolerance treats a leftover like 0.00005 as finished. The wait is then
				// zeroed so DrawGameStart's alpha never goes negative.
				if(this.gameStartWaitTime <= 0.0001f)
				{
					this.gameStartWaitTime = 0.0f;
					this.isPlaying = true;
				}
			}

			// Runs every frame, also during the start countdown.
			this.gameplayManager.Update(gameTime);
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		}

		protected override void Draw(GameTime gameTime)
		{
			this.gameplayManager.Draw(gameTime);

			if (!isPlaying)
				this.DrawGameStart(gameTime);

			// The fade amount is 1 - TransitionAlpha, so the screen is fully black when the
			// transition starts and clear once it is on.
			if (this.ScreenState == ScreenState.TransitionOn || this.ScreenState == ScreenState.TransitionOff)
				this.ScreenManager.FadeBackBuffer(Color.Black, 1 - this.TransitionAlpha);
		}

		private void DrawGameStart(GameTime gameTime)
		{
			float scale = scaleTweener.GetPositionByIndex(0);

			int width = this.texGameStart.Width;
			int height = this.texGameStart.Height;
			// Fixed screen position of the banner centre; the origin below makes scaling grow from
			// that centre.
			var loc = new Vector2(432, 200);
			var origin = new Vector2(width / 2, height / 2);

			float alpha = 1.0f;
			// Swings between 0 and 1 about 0.8 times a second (5 rad/s), and drives the additive
			// glow pulse.
			float effectAlpha = (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 5) * 0.5f + 0.5f;
			if (this.gameStartWaitTime <= 1.0f)
			{
				// Linear fade: with 0.5 s left, both alphas are halved.
				alpha *= this.gameStartWaitTime;
				effectAlpha *= this.gameStartWaitTime;
			}

			var drawManager = Singleton<DrawManager>.Instance;
			drawManager.Begin();
			drawManager.SpriteBatch.Draw(this.texGameStart, loc, null, new Color(1.0f, 1.0f, 1.0f, alpha), 0.0f, origin, scale, SpriteEffects.None, 0.0f);
			drawManager.End();
			
			drawManager.Begin(BlendState.Additive);
			// Second pass with additive blend: a glow at up to half strength, drawn up to 10%
			// larger than the main image.
			drawManager.SpriteBatch.Draw(this.texGameStart, loc, null, new Color(1.0f, 1.0f, 1.0f, effectAlpha * 0.5f), 0.0f, origin, scale + effectAlpha * 0.1f, SpriteEffects.None, 0.0f);
			drawManager.End();
		}

		/// <summary>
		/// スクリーン座標をフィールド座標に変換します。
		/// </summary>
		/// <param name="pt">座標を指定します。</param>
		public static Point ScreenToField(Point pt)
		{
			// Only X shifts, because the field's top edge (FieldY) is at 0.
			return new Point(pt.X - FieldX, pt.Y);
		}
	}
}
