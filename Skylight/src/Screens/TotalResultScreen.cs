/*
 * Shows a finished run's total score and rank image, and decides once, in the constructor, whether
 * that score enters the saved ranking for its difficulty. Score and rank slide in from the right
 * while a rank-in or new-record banner pulses below them. A left click exits, and exiting pushes
 * either name entry or a fresh title screen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Valnebex.Xna.Toolkit.Components;
using Valnebex.Xna.Toolkit.Utilities;
using Skylight.Audio;
using Skylight.Gameplay;

namespace Skylight.Screens
{
	class TotalResultScreen : MyGameScreen
	{
		enum RankinType
		{
			None,
			Rankin,
			NewRecord,
		}

		public TotalResultScreen(Difficulty difficulty,
			int totalScore, string totalRank)
		{
			this.difficulty = difficulty;
			this.totalScore = totalScore;
			this.totalRank = totalRank;

			TransitionOnTime = TimeSpan.FromSeconds(1.0);
			TransitionOffTime = TimeSpan.FromSeconds(1.0);

			// ランキング判定
			RankingData ranking = (SkylightGame.Instance.GameProfile.Ranking);
			bool isNewRecord = false;
			// CheckRankIn says whether the score places and fills isNewRecord and rankingNumber.
			// The position goes on to NameEntryScreen, and the flag picks the banner.
			if (ranking.CheckRankIn(difficulty, totalScore, out isNewRecord, out rankingNumber))
			{
				// ランクイン演出
				// 1位の場合は新記録(New Record)
				rankinType = isNewRecord ? RankinType.NewRecord : RankinType.Rankin;
			}
			else
			{
				rankinType = RankinType.None;
			}
		}

		protected override void OnExiting(EventArgs e)
		{
			base.OnExiting(e);

			if (rankinType != RankinType.None)
			{
				ScreenManager.AddScreen(new NameEntryScreen(difficulty, rankingNumber, totalScore, totalRank));
			}
			else
			{
				// タイトルに戻る
				ScreenManager.AddScreen(new TitleScreen());
			}
		}

		protected override void LoadContent()
		{
			base.LoadContent();
			Content.RootDirectory = "Content/Screens/TotalResultScreen";

			// 素材を読み込む
			texResult = Content.Load<Texture2D>("Result");
			texRankin = Content.Load<Texture2D>("Rankin");
			texNewRecord = Content.Load<Texture2D>("NewRecord");

			// 別のロードされたもの
			var content = GlobalContentManager.GetContentManager("Gameplay");
			font = content.Load<SpriteFont>("RankingFont");
			texRank = content.Load<Texture2D>("Ranks/" + totalRank);

			// その他数値ずれ修正
			scorePadding = (int)
				(font.MeasureString("99999999").X - font.MeasureString(totalScore.ToString()).X);
		}

		protected override void HandleInput(GameTime gameTime)
		{
			base.HandleInput(gameTime);

			// ランキング判定へ
			if (Input.LeftButton == MouseButtonState.NewPressed)
			{
				ExitScreen();
			}
		}

		protected override void Update(GameTime gameTime, bool otherScreenHasFocus,
			bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

			// スライド位置を更新
			slidePosition *= 0.85f;
			if (slidePosition <= 0.1f)
				slidePosition = 0;
		}

		protected override void Draw(GameTime gameTime)
		{
			var dm = Singleton<DrawManager>.Instance;
			var sb = dm.SpriteBatch;
			dm.Begin();

			// Draw result
			sb.Draw(texResult,
				new Vector2(0, 150),
				Color.White);
			sb.DrawString(font, totalScore.ToString(),
				new Vector2(350 + scorePadding + (int)(slidePosition * 0.25f), 272),
				Color.White);
			sb.Draw(texRank,
				new Vector2(450 + (int)slidePosition, 343),
				Color.White);

			// Draw rankin
			if (rankinType != RankinType.None)
			{
				// The pulse runs from 0 to 1 with a period of about 0.63 s, so the banner's alpha
				// swings between 0.5 and 1.
				float pulse = ((float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 10) * 0.5f) + 0.5f;
				var colour = new Color(1f, 1f, 1f, 0.5f + pulse * 0.5f);
				if (rankinType == RankinType.NewRecord)
				{
					sb.Draw(texNewRecord,
						new Vector2(
							(SkylightGame.ScreenWidth - texNewRecord.Width) / 2,
							400),
						colour);
				}
				else if (rankinType == RankinType.Rankin)
				{
					sb.Draw(texRankin,
						new Vector2(
							(SkylightGame.ScreenWidth - texRankin.Width) / 2,
							400),
						colour);
				}
			}

			dm.End();

			if (ScreenState == ScreenState.TransitionOn || ScreenState == ScreenState.TransitionOff)
			{
				// フェード
				ScreenManager.FadeBackBuffer(Color.Black, 1 - TransitionAlpha);
			}
		}

		#region --- Field ---
		int rankingNumber = -1;

		SpriteFont font;
		Texture2D texResult, texRankin, texNewRecord, texRank;

		Difficulty difficulty;
		int totalScore;
		string totalRank;
		RankinType rankinType;

		int scorePadding;

		//--
		float slidePosition = 800;
		#endregion
	}
}
