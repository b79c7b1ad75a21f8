/*
 * Runs the title screen as a small state machine. Initialize registers four states in one
 * StateManager and starts in ClickToStart, and the screen's HandleInput, Update and Draw forward
 * to whichever state is current after the title background is drawn. ClickToStart pulses a label
 * and pushes a story demo after ten idle seconds, and a left click moves to Main, where the menu
 * buttons bounce in and take clicks. A right click in Main runs MenuBack, which slides the buttons
 * away and returns to ClickToStart. Ranking, Options and Manual go through ScreenChange, which
 * fades to black before pushing that screen, while Play and Exit act at once.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Valnebex.Xna.Extensions;
using Valnebex.Xna.Toolkit.Components;
using Valnebex.Xna.Toolkit.Tweening;
using Valnebex.Xna.Toolkit.Utilities;
using Skylight.Audio;
using Skylight.Gameplay;
using Skylight.UI;

namespace Skylight.Screens
{
	class TitleScreen : MyGameScreen
	{
		#region --- State ---

		/// <summary>
		/// Because the states are nested, each one reaches TitleScreen's private members through
		/// the that argument, which is how they switch states and move buttons.
		/// </summary>
		abstract class State : State<TitleScreen> { }

		class ClickToStartState : State
		{
			public override string Name
			{
				get { return "ClickToStart"; }
			}

			/// <summary>
			/// Runs on every entry, including returns from MenuBack, so the demo countdown and the
			/// label pulse start over. It relies on the textures being loaded already. The label is
			/// centred with integer division: an 800 px title and a 300 px label give x = 250.
			/// </summary>
			public override void Enter(TitleScreen that)
			{
				// Start story demo timer
				storyDemoTimer.Start(StoryDemoWait);
				// Rewind
				clickToStartTweener.IsAutoRewind = true;
				clickToStartTweener.Rewind();
				// Initialize
				clickToStartPos = new Vector2(
					(that.texTitle.Width - that.texClickToStart.Width) / 2,
					450);
				// Play
				Singleton<AudioPlayer>.Instance.Play(Music.Title);
				base.Enter(that);
			}

			public override void HandleInput(GameTime gameTime, TitleScreen that, object argument)
			{
				// Change state
				if (that.Input.LeftButton == MouseButtonState.NewPressed)
				{
					that.state.ChangeState("Main");
				}

				base.HandleInput(gameTime, that, argument);
			}

			public override void Update(GameTime gameTime, TitleScreen that, object argument)
			{
				// Swing the "Click to start" label
				clickToStartTweener.Update((float)gameTime.ElapsedGameTime.TotalSeconds);

				// Play story demo
				if (that.IsActive)
				{
					// The countdown only advances while the screen is active. When it finishes,
					// the timer is restarted before the demo is pushed, so another demo is due ten
					// active seconds later. The demo gets this screen's ContentManager, into which
					// LoadContent preloaded the story textures.
					storyDemoTimer.Update(gameTime.ElapsedGameTime.TotalSeconds, finished =>
					{
						if (finished)
						{
							// Start story demo timer
							storyDemoTimer.Start(StoryDemoWait);
							// Play story demo
							that.ScreenManager.AddScreen(new StoryDemoScreen(that.Content));
						}
					});
				}
			}

			public override void Draw(GameTime gameTime, TitleScreen that, object argument)
			{
				// Tween index 0 is used directly as alpha. It runs from 0.2 to 1 over 0.75 s and
				// rewinds automatically, so the label keeps pulsing and never fully vanishes.
				var position = clickToStartTweener.GetPositionByIndex(0);
				var color = new Color(new Vector4(1, 1, 1, position));

				that.DrawClickToStart(clickToStartPos, color);
			}

			#region --- parameters ---
			const double StoryDemoWait = 10;

			Vector2 clickToStartPos;

			ActionTimer storyDemoTimer = new ActionTimer();

			Tweener clickToStartTweener = new Tweener(0.2f, 1, 0.75f, Easing.Sine.EaseInOut);
			#endregion
		}

		// MainState
		class MainState : State
		{
			public override string Name
			{
				get { return "Main"; }
			}

			public override void Enter(TitleScreen that)
			{
				bounceTweener.Rewind();
				base.Enter(that);
			}

			public override void HandleInput(GameTime gameTime, TitleScreen that, object argument)
			{
				if (that.Input.RightButton == MouseButtonState.NewPressed)
				{
					// 右クリックでタイトルに戻る
					that.state.ChangeState("MenuBack");
				}

				foreach (var button in that.buttons)
				{
					button.HandleInput(gameTime, that.Input);
				}

				base.HandleInput(gameTime, that, argument);
			}

			public override void Update(GameTime gameTime, TitleScreen that, object argument)
			{
				// Update Bounce tweener
				bounceTweener.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
				// The bounce runs from -100 to 0 over one second with elastic easing. The same
				// offset is added to every button's layout position, so the whole menu drops in
				// together from 100 px above.
				float bounceOffset = bounceTweener.GetPositionByIndex(0);

				// Update buttons
				that.UpdateButtons(gameTime, new Vector2(0, bounceOffset));
			}

			public override void Draw(GameTime gameTime, TitleScreen that, object argument)
			{
				// Draw buttons
				that.DrawButtons(gameTime);

				base.Draw(gameTime, that, argument);
			}

			#region --- parameters ---
			Tweener bounceTweener = new Tweener(-100, 0, 1, Easing.Elastic.EaseOut);
			#endregion
		}

		// MenuBackState
		class MenuBackState : State
		{
			public override string Name
			{
				get { return "MenuBack"; }
			}

			public override void Enter(TitleScreen that)
			{
				// Reset tweener
				fadeoutTweener.Rewind();

				base.Enter(that);
			}

			/// <summary>
			/// Update leaves the buttons at alpha 0, so restoring white here keeps them visible the
			/// next time Main draws them.
			/// </summary>
			public override void Leave(TitleScreen that)
			{
				// Color = 白
				that.SetButtonsColor(Color.White);

				base.Leave(that);
			}

			/// <summary>
			/// The offset falls from 100 to 0 over half a second. Each button's y is layout +
			/// offset - 100 and its alpha is offset / 100, so at offset 50 the buttons sit 50 px
			/// above their layout at half opacity.
			/// </summary>
			public override void Update(GameTime gameTime, TitleScreen that, object argument)
			{
				// Update MenuFadeout tweener
				fadeoutTweener.Update((float)gameTime.ElapsedGameTime.TotalSeconds);

				// ボタンのオフセットを求める
				float buttonOffset = fadeoutTweener.GetPositionByIndex(0);

				// ボタンの状態を更新
				that.UpdateButtons(gameTime, new Vector2(0, buttonOffset - 100));

				// ボタンの色
				that.SetButtonsColor(new Color(new Vector4(1, 1, 1, buttonOffset / 100)));

				// "ステートを遷移"するタイミング
				if (fadeoutTweener.IsCompleted)
				{
					that.state.ChangeState("ClickToStart");
				}
			}

			public override void Draw(GameTime gameTime, TitleScreen that, object argument)
			{
				// ボタンの描画
				that.DrawButtons(gameTime);

				base.Draw(gameTime, that, argument);
			}

			#region --- parameters ---
			Tweener fadeoutTweener = new Tweener(100, 0, 0.5f, Easing.Back.EaseIn);
			#endregion
		}

		// ScreenChangeState
		class ScreenChangeState : State
		{
			/// <summary>
			/// ChangeScreen writes this before the state is entered, and it is reset to "" once the
			/// target is pushed, so each request adds at most one screen.
			/// </summary>
			string nextScreen;
			public string NextScreen
			{
				get { return nextScreen; }
				set { nextScreen = value; }
			}

			public override string Name
			{
				get { return "ScreenChange"; }
			}

			// Enter
			public override void Enter(TitleScreen that)
			{
				// Reset tweener
				fadeoutTweener.Rewind();
				buttonMotionTweener.Rewind();

				base.Enter(that);
			}

			// Leave
			public override void Leave(TitleScreen that)
			{
				// Color = 白
				that.SetButtonsColor(Color.White);

				base.Leave(that);
			}

			// Update
			public override void Update(GameTime gameTime, TitleScreen that, object argument)
			{
				// nextScreenにNULLか””が入っている場合
				if (string.IsNullOrEmpty(nextScreen)) return;

				// Fadeoutが終了次第、Screenを移動する
				if (fadeoutTweener.IsCompleted)
				{
					switch (nextScreen)
					{
						case "RankingScreen":
							that.ScreenManager.AddScreen(new RankingScreen(Difficulty.Normal, -1));
							break;

						case "OptionsScreen":
							that.ScreenManager.AddScreen(new OptionsScreen());
							break;

						case "ManualScreen":
							that.ScreenManager.AddScreen(new ManualScreen());
							break;
					}

					// 空にする
					nextScreen = "";
				}

				// Update tweener
				var elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
				fadeoutTweener.Update(elapsedTime);
				buttonMotionTweener.Update(elapsedTime);

				// ボタンのオフセットを求める
				float buttonOffset = buttonMotionTweener.GetPositionByIndex(0);

				// ボタンの状態を更新
				that.UpdateButtons(gameTime, new Vector2(0, buttonOffset - 100));

				// ボタンの色
				that.SetButtonsColor(new Color(new Vector4(1, 1, 1, buttonOffset / 100)));
			}

			// Draw
			public override void Draw(GameTime gameTime, TitleScreen that, object argument)
			{
				// ボタンの描画
				that.DrawButtons(gameTime);

				// フェードアウト
				float fadeoutPos = fadeoutTweener.GetPositionByIndex(0);
				// The fade tween runs from 1 to 0, so 1 - fadeoutPos darkens the back buffer from
				// clear to black over half a second.
				that.ScreenManager.FadeBackBuffer(Color.Black, 1 - fadeoutPos);

				base.Draw(gameTime, that, argument);
			}

			#region --- parameters ---
			Tweener fadeoutTweener = new Tweener(1, 0, 0.5f, Easing.Linear.EaseIn);
			Tweener buttonMotionTweener = new Tweener(100, 0, 0.5f, Easing.Back.EaseIn);
			#endregion
		}
		#endregion

		enum MenuButton
		{
			Play,
			Ranking,
			Options,
			Manual,
			Exit,
		}

		public TitleScreen()
		{
			TransitionOnTime = System.TimeSpan.FromSeconds(0.5f);
			TransitionOffTime = System.TimeSpan.FromSeconds(0.5f);
		}

		/// <summary>
		/// States are looked up by their Name strings, so every ChangeState call must use a name
		/// that matches one of these exactly.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();

			// Stateを登録
			state.States.Add(new ClickToStartState());
			state.States.Add(new MainState());
			state.States.Add(new MenuBackState());
			state.States.Add(new ScreenChangeState());

			// ClickToStartで開始
			state.ChangeState("ClickToStart");
		}

		protected override void LoadContent()
		{
			base.LoadContent();
			Content.RootDirectory = "Content/Screens/TitleScreen";

			// Load menu layout
			buttonPositions = Content.Load<Point[]>("MenuButtonsLayout");

			// Load menu buttons
			var buttonEnums = EnumHelper.GetValues<MenuButton>();
			buttons = new UIButton[buttonEnums.Length];
			// One button is built per MenuButton value in declaration order, and button i takes
			// buttonPositions[i], so the layout asset needs at least five points in the same
			// order. Each button starts 20 px above its point until UpdateButtons first moves it.
			for (int i = 0; i < buttonEnums.Length; i++)
			{
				var menuButton = buttonEnums[i];

				string assetName = "MenuButtons/" + menuButton + "Button";
				Texture2D texture = Content.Load<Texture2D>(assetName);
				var button = new UIButton(
					menuButton.ToString(),
					texture,
					Color.White);
				button.Location = new Point(
					buttonPositions[i].X,
					buttonPositions[i].Y - 20);
				buttons[i] = button;
			}

			// Handlers are attached by index, so indices 0 to 4 must stay Play, Ranking, Options,
			// Manual and Exit, as in MenuButton.
			buttons[0].Click += MenuButtonPlay_Click;

			buttons[1].Click += MenuButtonRanking_Click;

			buttons[2].Click += MenuButtonOptions_Click;

			buttons[3].Click += MenuButtonManual_Click;

			buttons[4].Click += MenuButtonExit_Click;

			// Background 素材を読み込む
			texTitle = Content.Load<Texture2D>("Title");
			texClickToStart = Content.Load<Texture2D>("ClickToStart");

			// Story 素材を読み込む
			Content.Load<Texture2D>("StoryDemoBG");
			Content.Load<Texture2D>("Story");
		}

		/// <summary>
		/// NextScreen is set before the switch so the state already sees it. The string must match
		/// a case in ScreenChangeState.Update.
		/// </summary>
		private void ChangeScreen(string nextScreen)
		{
			// Overwrite next screen name
			var screenChangeState = (ScreenChangeState)state.States["ScreenChange"];
			screenChangeState.NextScreen = nextScreen;
			state.ChangeState(screenChangeState);
		}

		void MenuButtonPlay_Click(object sender, UIClickEventArgs e)
		{
			if (e.LeftButton == true)
			{
				// 難易度選択画面へ遷移
				ScreenManager.AddScreen(new DifficultySelectScreen());
			}
		}

		void MenuButtonRanking_Click(object sender, UIClickEventArgs e)
		{
			if (e.LeftButton == true)
			{
				ChangeScreen("RankingScreen");
			}
		}

		void MenuButtonOptions_Click(object sender, UIClickEventArgs e)
		{
			if (e.LeftButton == true)
			{
				ChangeScreen("OptionsScreen");
			}
		}

		void MenuButtonManual_Click(object sender, UIClickEventArgs e)
		{
			if (e.LeftButton == true)
			{
				ChangeScreen("ManualScreen");
			}
		}

		void MenuButtonExit_Click(object sender, UIClickEventArgs e)
		{
			if (e.LeftButton == true)
			{
				Exit();
			}
		}

		/// <summary>
		/// ScreenChange ends frozen after pushing its screen, so on reactivation the title returns
		/// to Main and the buttons bounce in again. Other states are left as they were.
		/// </summary>
		protected override void OnActivated(System.EventArgs e)
		{
			base.OnActivated(e);

			if (state.CurrentState.Name == "ScreenChange")
			{
				state.ChangeState("Main");
			}
		}

		protected override void HandleInput(Microsoft.Xna.Framework.GameTime gameTime)
		{
			base.HandleInput(gameTime);

			state.HandleInput(gameTime, this, null);
		}

		protected override void Update(Microsoft.Xna.Framework.GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

			state.Update(gameTime, this, null);
		}

		/// <summary>
		/// The title is drawn opaque every frame as the backdrop beneath the state. ScreenChange is
		/// excluded from the transition fade because it darkens the back buffer itself.
		/// </summary>
		protected override void Draw(GameTime gameTime)
		{
			// Draw title
			var spriteBatch = SpriteBatch;
			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
			spriteBatch.Draw(
				texTitle,
				Vector2.Zero,
				Color.White);

			spriteBatch.End();

			// Draw state
			state.Draw(gameTime, this, null);

			if (state.CurrentState.Name != "ScreenChange")
			{
				// Fade!
				ScreenManager.FadeBackBuffer(Color.Black, 1 - TransitionAlpha);
			}
		}

		private void Exit()
		{
			// Exit all screens
			foreach (var screen in ScreenManager.GetScreens())
			{
				screen.ExitScreen();
			}

			// ゲーム終了時にデータのセーブ
			SkylightGame.Instance.GameProfile.Save();
		}


		private void DrawClickToStart(Vector2 position, Color color)
		{
			SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
			SpriteBatch.Draw(
				texClickToStart,
				position,
				color);
			SpriteBatch.End();
		}

		/// <summary>
		/// Places each button at its layout point plus a shared offset, truncated to whole pixels.
		/// The layout points are never changed, so offsets do not accumulate.
		/// </summary>
		void UpdateButtons(GameTime gameTime, Vector2 offset)
		{
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i].Update(gameTime);
				buttons[i].Location = new Point(
					(int)(buttonPositions[i].X + offset.X),
					(int)(buttonPositions[i].Y + offset.Y));
			}
		}

		/// <summary>
		/// Offsets come as x, y pairs per button, so button 2 reads offsets[4] and offsets[5]. The
		/// array needs twice as many entries as there are buttons.
		/// </summary>
		void UpdateButtons(GameTime gameTime, float[] offsets)
		{
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i].Update(gameTime);
				buttons[i].Location = new Point(
					(int)(buttonPositions[i].X + offsets[i * 2 + 0]),
					(int)(buttonPositions[i].Y + offsets[i * 2 + 1]));
			}
		}

		void SetButtonsColor(Color color)
		{
			foreach (var button in buttons) button.Color = color;
		}

		void DrawButtons(GameTime gameTime)
		{
			foreach (var button in buttons)
			{
				button.Draw(gameTime);
			}
		}

		#region --- field ---
		StateManager<TitleScreen> state = new StateManager<TitleScreen>();

		//----
		Texture2D texTitle, texClickToStart;
		UIButton[] buttons;
		Point[] buttonPositions;
		#endregion
	}
}
