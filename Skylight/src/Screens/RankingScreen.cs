/*
 * Shows the ranking table for one difficulty at a time, with three tabs to choose the difficulty
 * and one newly entered record flashing. DifficultyTab keeps a static list of tabs and a static
 * CurrentDifficulty. Clicking a closed tab opens it, closes the others and sets CurrentDifficulty,
 * which DrawRecord reads every frame. The screen moves its title, window and records by a
 * horizontal offset that shrinks while transitioning on and grows while transitioning off. On exit
 * a TitleScreen is added if none remains among the screens.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Valnebex.Xna.Extensions;
using Valnebex.Xna.Toolkit.Components;
using Valnebex.Xna.Toolkit.Utilities;
using Skylight.Gameplay;
using Skylight.UI;

namespace Skylight.Screens
{
	internal class RankingScreen : MyGameScreen
	{
		/// <summary>
		/// 難易度切り替えタブ
		/// </summary>
		private class DifficultyTab : UIButton
		{
			private enum State
			{
				Opened,
				Opening,
				Closed,
				Closing
			}

			/// <summary>
			/// A closed tab sits at Y 554, and an opened one is raised by SlideDistance to 534.
			/// </summary>
			private const int ClosedTabY = 554;
			private const int SlideDistance = 20;
			private Difficulty difficulty;
			private float slidePosition;

			/// <summary>
			/// All tabs share this list so that a click on one can close the others.
			/// </summary>
			private static List<DifficultyTab> tabs = new List<DifficultyTab>();

			/// <summary>
			/// The ranking screen sets this in its constructor and reads it in DrawRecord.
			/// </summary>
			public static Difficulty CurrentDifficulty { get; set; }

			State state = State.Closed;

			public DifficultyTab(Difficulty difficulty, Texture2D texture, int x, bool opened)
				: base(difficulty.ToString(), texture, Color.White, 1f, 1f)
			{
				this.difficulty = difficulty;
				Location = new Point(x, ClosedTabY - (opened ? SlideDistance : 0));
				if (opened)
				{
					state = State.Opened;
					slidePosition = SlideDistance;
				}
				// A tab made by a newly opened ranking screen replaces the one of its difficulty.
				tabs.RemoveAll(tab => tab.difficulty == difficulty);
				tabs.Add(this);
			}

			private void NotifyCloseOtherTab()
			{
				foreach (var tab in tabs)
				{
					// Every other tab is told to close, even one already closed. With
					// slidePosition at 0, such a tab returns to Closed on its next update.
					if (tab != this)
					{
						tab.Close();
					}
				}
			}

			private void Open()
			{
				state = State.Opening;
				// Opening restarts from 1 whatever the current offset, so a tab clicked while
				// still closing first drops to Y 553 and then rises.
				slidePosition = 1f;
				CurrentDifficulty = difficulty;
			}

			private void Close()
			{
				state = State.Closing;
			}

			protected override void OnClick(UIClickEventArgs e)
			{
				base.OnClick(e);
				if (e.LeftButton)
				{
					// Clicks on an opened or opening tab do nothing.
					if (state == State.Closed || state == State.Closing)
					{
						Open();
						NotifyCloseOtherTab();
					}
				}
			}

			public override void Update(GameTime gameTime)
			{
				base.Update(gameTime);

				if (state == State.Opening)
				{
					// Growing by 1.8 from 1 gives 1.8, 3.24, 5.83, 10.5 and 18.9, then 34 is
					// clamped to 20, so the tab is fully open on the sixth update.
					slidePosition *= 1.8f;
					if(slidePosition >= SlideDistance)
					{
						slidePosition = SlideDistance;
						state = State.Opened;
					}
					Location = new Point(Location.X, ClosedTabY - (int)slidePosition);
				}
				else if (state == State.Closing)
				{
					// Shrinking by 0.8 from 20 brings the integer offset to 0 on the 14th update
					// (0.88). The state turns Closed only once the value is below 0.0001, many
					// updates later, and until then a click can reopen the tab.
					slidePosition *= 0.8f;
					if (slidePosition <= 0.0001f)
					{
						slidePosition = 0f;
						state = State.Closed;
					}
					Location = new Point(Location.X, ClosedTabY - (int)slidePosition);
				}
			}
		}

		//表示データ
		private ScreenBackground background;	//背景
		private Texture2D texTitle;
		private Texture2D texWindow;
		private SpriteFont font;
		/// <summary>
		/// This offset is added to the X of the title, the window and every record.
		/// </summary>
		private float slidePosition;				//可変スライド量
		private UIControlCollection controls = new UIControlCollection();	//UIコントロール
		private Vector2 scoreStringMaxSize;
		/// <summary>
		/// At -1 no row matches, so nothing flashes unless a ranking number is passed in.
		/// </summary>
		private int attentionRankingNumber = -1;
		private Difficulty attentionDifficulty;

		public RankingScreen(Difficulty initialShowTab, int rankingNumber)
		{
			TransitionOnTime = TimeSpan.FromSeconds(0.3);
			TransitionOffTime = TimeSpan.FromSeconds(0.5);
			attentionDifficulty = initialShowTab;
			attentionRankingNumber = rankingNumber;
			DifficultyTab.CurrentDifficulty = initialShowTab;
		}

		protected override void OnExiting(EventArgs e)
		{
			base.OnExiting(e);

			var screens = ScreenManager.GetScreens();
			foreach (var screen in screens)
			{
				if (screen is TitleScreen)
				{
					return;
				}
			}

			//終了時にスタックにタイトルシーンがなかったら挿入する
			ScreenManager.AddScreen(new TitleScreen());
		}

		protected override void LoadContent()
		{
			base.LoadContent();
			Content.RootDirectory = "Content/Screens/RankingScreen";

			background = new ScreenBackground(Content.Load<Texture2D>("Background"));
			texTitle = Content.Load<Texture2D>("Title");
			texWindow = Content.Load<Texture2D>("Window");
			font = GlobalContentManager.GetContentManager("Gameplay").Load<SpriteFont>("RankingFont");

			// The offset starts at 800, and TransitionOn multiplies it by 0.8 each update: 800,
			// 640, 512 and so on.
			slidePosition = 800f;
			scoreStringMaxSize = font.MeasureString("99999999");

			AddDifficultyTab(Difficulty.Normal, 80);
			AddDifficultyTab(Difficulty.Hard, 210);
			AddDifficultyTab(Difficulty.Expert, 340);

			var commonContents = GlobalContentManager.GetContentManager("UI");
			var backButton = new UIButton("Back", commonContents.Load<Texture2D>("BackButton"), Color.White, 1f, 1.2f);
			backButton.Location = new Point(635, 524);
			backButton.Click += (sender, e) => { ExitScreen(); };
			controls.Add(backButton);
		}

		private void AddDifficultyTab(Difficulty difficulty, int x)
		{
			// The texture name is the difficulty plus "Tab", and only the tab for the attention
			// difficulty starts opened.
			var tab = new DifficultyTab(difficulty, Content.Load<Texture2D>(difficulty.ToString() + "Tab"), x, attentionDifficulty == difficulty);
			controls.Add(tab);
		}

		protected override void HandleInput(GameTime gameTime)
		{
			base.HandleInput(gameTime);
			if (Input.RightButton == MouseButtonState.NewReleased)
			{
				// A right click resets the offset to 2, so the slide-out grows 2, 3, 4.5 and so
				// on. The back button exits without this reset, so the slide grows from whatever
				// offset remained. The controls get no input in that frame.
				slidePosition = 2f;
				ExitScreen();
			}
			else
			{
				controls.HandleInput(gameTime, Input);
			}
			background.HandleInput(Input);
		}

		protected override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

			background.Update(gameTime);

			// The background keeps animating while covered, but the slide and the controls stay
			// frozen.
			if (otherScreenHasFocus || coveredByOtherScreen)
			{
				return;
			}

			if (ScreenState == ScreenState.TransitionOn)
			{
				slidePosition *= 0.8f;
			}
			else if (ScreenState == ScreenState.TransitionOff)
			{
				// While the screen is Active the offset is left alone, so whatever remains after
				// the slide-in stays in place.
				slidePosition *= 1.5f;
			}

			controls.Update(gameTime);
		}

		protected override void Draw(GameTime gameTime)
		{
			var drawer = Singleton<DrawManager>.Instance;
			var spriteBatch = drawer.SpriteBatch;
			background.Draw(gameTime);

			drawer.Begin();
			// Y is derived from the texture heights, so the title's bottom edge sits at 75 and the
			// window's at 505.
			spriteBatch.Draw(texTitle, new Vector2(40 + slidePosition, 75 - texTitle.Height), Color.White);
			spriteBatch.Draw(texWindow, new Vector2(35 + slidePosition, 505 - texWindow.Height), Color.White);
			DrawRecord(gameTime, spriteBatch);
			drawer.End();

			// The controls are drawn after End, outside this batch.
			controls.Draw(gameTime);

			if (ScreenState == ScreenState.TransitionOn || ScreenState == ScreenState.TransitionOff)
			{
				ScreenManager.FadeBackBuffer(Color.Black, 1f - TransitionAlpha);
			}
		}

		private void DrawRecord(GameTime gameTime, SpriteBatch sb)
		{
			var difficulty = DifficultyTab.CurrentDifficulty;
			var ranking = SkylightGame.Instance.GameProfile.Ranking;

			for (int i = 0; i < RankingData.MaxRecords; i++)
			{
				//各データの取得
				string name;
				int score;
				string rank;
				ranking.GetScoreData(difficulty, i, out name, out score, out rank);
				// Empty entries are skipped but keep their row, since Y depends on i.
				if (string.IsNullOrEmpty(name))
				{
					continue;
				}

				//新規入賞した順位のデータは指定の色で表示する
				var color = Color.White;
				if (attentionDifficulty == difficulty && attentionRankingNumber == i)
				{
					// Sine at 10 radians per second is mapped into 0..1, giving an alpha between
					// 0.5 and 1 on a yellow colour. The row pulses about 1.6 times a second.
					float blendRate = (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 10.0) * 0.5f + 0.5f;
					color = new Color(1f, 1f, 0.2f, blendRate * 0.5f + 0.5f);
				}

				var nameSize = font.MeasureString(name);

				//各スタッツ描画
				sb.DrawString(font, name, new Vector2(155 + slidePosition, 150 + 34 * i), color, 0f, Vector2.Zero, 0.8f, SpriteEffects.None, 0f);
				// "{0,8}" right-aligns the score to eight characters, so 12345 becomes three
				// spaces followed by 12345. Only this X casts the offset to int.
				sb.DrawFixedPitchString(font, string.Format("{0,8}", score), new Vector2(410 + (int)slidePosition, 150 + 34 * i), color, '9', 0.8f);
				// Ranks starting with 'N' are shown as dashes.
				if (rank[0] == 'N')
				{
					rank = "----";
				}
				// "{0,3}" left-pads shorter ranks to three characters, while the four-dash
				// replacement is wider.
				sb.DrawString(font, string.Format("{0,3}", rank), new Vector2(640 + slidePosition, 150 + 34 * i), color, 0f, Vector2.Zero, 0.8f, SpriteEffects.None, 0f);
			}
		}
	}
}
