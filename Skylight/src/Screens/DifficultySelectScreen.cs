/*
 * Shows a popup that dims the screen beneath it and lets the player pick a difficulty before
 * starting play. Two arrow buttons cycle the difficulty, and the Start button sets isGoToGameplay
 * and exits the screen. OnExiting then closes every screen and opens a GameplayScreen with the
 * chosen difficulty, stage and round. Releasing the right mouse button exits the popup without
 * starting play. Outside trial mode, keyboard sequences (S plus a digit, or R plus two digits) set
 * the starting stage and round, using the digit table that the static constructor fills.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Valnebex.Xna.Extensions;
using Valnebex.Xna.Toolkit.Components;
using Valnebex.Xna.Toolkit.Utilities;
using Skylight.Audio;
using SoundEffect = Skylight.Audio.SoundEffect;
using Skylight.Gameplay;
using Skylight.UI;

namespace Skylight.Screens
{
    internal class DifficultySelectScreen : MyGameScreen
	{
		#region fields

		/// <summary>
		/// Holds the arrow and Start buttons that LoadContent creates; the collection receives
		/// input, update and draw calls only while play has not been chosen.
		/// </summary>
		private UIControlCollection controls = new UIControlCollection();

		private Texture2D texPanel;
		private Dictionary<Difficulty, Texture2D> texDifficulty;
		/// <summary>
		/// Starting round passed to GameplayScreen; it stays 1 unless the R command sets it.
		/// </summary>
		private int playRound = 1;
		private bool isGoToGameplay;
		private Difficulty difficulty = Difficulty.Normal;

		/// <summary>
		/// Position in the R-digit-digit sequence: 0 waits for R, 1 waits for the tens digit, 2
		/// waits for the units digit.
		/// </summary>
		private int roundCommandState;
		/// <summary>
		/// Zero-based starting stage passed to GameplayScreen; the S command clamps it to 0..6.
		/// </summary>
		private int playStage = 0;
		private int stageCommandState;

		/// <summary>
		/// 数字キーとの対応
		/// </summary>
		private static readonly Dictionary<Keys, int> NumKeys
			= new Dictionary<Keys, Int32>();

		#endregion

		static DifficultySelectScreen()
		{
			// Both the top-row keys and the numeric keypad keys map to the same digit values, so
			// either can be used for the stage and round commands.
			NumKeys.Add(Keys.D0, 0);
			NumKeys.Add(Keys.D1, 1);
			NumKeys.Add(Keys.D2, 2);
			NumKeys.Add(Keys.D3, 3);
			NumKeys.Add(Keys.D4, 4);
			NumKeys.Add(Keys.D5, 5);
			NumKeys.Add(Keys.D6, 6);
			NumKeys.Add(Keys.D7, 7);
			NumKeys.Add(Keys.D8, 8);
			NumKeys.Add(Keys.D9, 9);
			NumKeys.Add(Keys.NumPad0, 0);
			NumKeys.Add(Keys.NumPad1, 1);
			NumKeys.Add(Keys.NumPad2, 2);
			NumKeys.Add(Keys.NumPad3, 3);
			NumKeys.Add(Keys.NumPad4, 4);
			NumKeys.Add(Keys.NumPad5, 5);
			NumKeys.Add(Keys.NumPad6, 6);
			NumKeys.Add(Keys.NumPad7, 7);
			NumKeys.Add(Keys.NumPad8, 8);
			NumKeys.Add(Keys.NumPad9, 9);
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public DifficultySelectScreen()
		{
			TransitionOnTime = TimeSpan.FromSeconds(0.2);
			TransitionOffTime = TimeSpan.FromSeconds(0.2);
			// As a popup, the screen leaves the screen beneath it visible, and Draw only darkens
			// it by half.
			IsPopup = true;
		}

		protected override void LoadContent()
		{
			base.LoadContent();

			// Set after base.LoadContent and before any Load call, because every asset name below
			// is resolved against this folder.
			this.Content.RootDirectory = "Content/Screens/DifficultySelectScreen";

			// create our contents
			texPanel
				= this.Content.Load<Texture2D>("SelectPanel");

			this.texDifficulty = new Dictionary<Difficulty, Texture2D>();
			this.texDifficulty.Add(Difficulty.Normal, this.Content.Load<Texture2D>("Normal"));
			this.texDifficulty.Add(Difficulty.Hard, this.Content.Load<Texture2D>("Hard"));
			this.texDifficulty.Add(Difficulty.Expert, this.Content.Load<Texture2D>("Expert"));

			Texture2D texLeftArrow
				= this.Content.Load<Texture2D>("ArrowL");
			Texture2D texRightArrow
				= this.Content.Load<Texture2D>("ArrowR");

			// Add "Leftarrow" button
			UIControl control
				= new UIButton("DifficultyArrowL", texLeftArrow, Color.White, 1f, 1.1f);
			// The Y coordinate is taken as the bottom edge: subtracting the texture height places
			// the arrow's bottom at y = 320.
			control.Location =
				new Point(300, 320 - texLeftArrow.Height);
			control.Click +=
				new EventHandler<UIClickEventArgs>(DifficultyArrow_Click);
			this.controls.Add(control);

			// Add "Rightarrow" button
			control
				= new UIButton("DifficultyArrowR", texRightArrow, Color.White, 1f, 1.1f);
			control.Location =
				new Point(479, 320 - texRightArrow.Height);
			control.Click +=
				new EventHandler<UIClickEventArgs>(DifficultyArrow_Click);
			this.controls.Add(control);

			// Add "Start" button
			Texture2D texStartButton
				= this.Content.Load<Texture2D>("StartButton");
			control
				= new UIButton("Start", texStartButton, Color.White, 1f, 1.1f);
			control.Location =
				new Point(322, 405 - texStartButton.Height);
			// Only a left click starts play; the flag makes OnExiting launch gameplay and stops
			// further control input and updates.
			control.Click += delegate(object sender, UIClickEventArgs e)
			{
				if (e.LeftButton)
				{
					this.isGoToGameplay = true;
					this.ExitScreen();
				}
			};
			this.controls.Add(control);
		}

		/// <summary>
		/// Shared by both arrows, told apart by button name. The right arrow steps
		/// Normal→Hard→Expert→Normal and any other button steps the reverse way. Clicks with other
		/// mouse buttons are ignored.
		/// </summary>
		private void DifficultyArrow_Click(object sender, UIClickEventArgs e)
		{
			if (e.LeftButton)
			{
				UIButton button = sender as UIButton;
				if (button.Name == "DifficultyArrowR")
				{
					switch (difficulty)
					{
						case Difficulty.Normal:
							difficulty = Difficulty.Hard;
							break;
						case Difficulty.Hard:
							difficulty = Difficulty.Expert;
							break;
						case Difficulty.Expert:
							difficulty = Difficulty.Normal;
							break;
					}
				}
				else
				{
					switch (difficulty)
					{
						case Difficulty.Normal:
							difficulty = Difficulty.Expert;
							break;
						case Difficulty.Hard:
							difficulty = Difficulty.Normal;
							break;
						case Difficulty.Expert:
							difficulty = Difficulty.Hard;
							break;
					}
				}
			}
		}

		protected override void OnExiting(EventArgs e)
		{
			base.OnExiting(e);

			// A right-button exit leaves the flag false, so only the Start button reaches this
			// branch.
			if (this.isGoToGameplay)
			{
				AudioPlayer audioPlayer = Singleton<AudioPlayer>.Instance;
				audioPlayer.StopMusic();

				// Exits every screen, this one included, so that the new GameplayScreen is the
				// only screen added afterwards.
				foreach (GameScreen screen in this.ScreenManager.GetScreens())
				{
					screen.ExitScreen();
				}
				this.ScreenManager.AddScreen(new GameplayScreen(this.difficulty, playStage, playRound));
			}
		}

		protected override void HandleInput(GameTime gameTime)
		{
			// The stage command runs before the round command in the same frame, so a key that
			// cancels one sequence can start the other.
			if (!Game.IsTrial)
			{
				HandleStageCommand();
				HandleRoundCommand();
			}

			// Once Start is chosen, right-click and the buttons are ignored while the screen
			// transitions off.
			if (!this.isGoToGameplay)
			{
				// The controls take input until the right button is released, which closes the
				// popup.
				if (this.Input.RightButton != MouseButtonState.NewReleased)
				{
					controls.HandleInput(gameTime, this.Input);
				}
				else
				{
					this.ExitScreen();
				}
			}

			base.HandleInput(gameTime);
		}

		protected override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

			if (!this.isGoToGameplay)
			{
				controls.Update(gameTime);
			}
		}

		protected override void Draw(GameTime gameTime)
		{
            float alpha = base.TransitionAlpha;

			// Darkens the screen beneath by up to 50%, scaled by the transition alpha.
			ScreenManager.FadeBackBuffer(Color.Black, alpha * 0.5f);

            // Draw SpriteBatch
			SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

			// Centers the panel on the screen using integer division.
			Vector2 origin
				= new Vector2(
					(SkylightGame.ScreenWidth - this.texPanel.Width) / 2,
					(SkylightGame.ScreenHeight - this.texPanel.Height) / 2);

			this.SpriteBatch.Draw(
				this.texPanel,
				origin,
				new Color(1.0f, 1.0f, 1.0f, alpha));

			this.SpriteBatch.Draw(
				this.texDifficulty[this.difficulty],
				new Vector2(339.0f, 300.0f),
				new Color(1.0f, 1.0f, 1.0f, alpha));

			this.SpriteBatch.End();

			// Buttons appear only when the transition is complete, so they are hidden while fading
			// in and out.
			if (alpha >= 1.0f)
			{
				controls.Draw(gameTime);
			}

			// ゲーム開始時の明転
			if (this.isGoToGameplay)
			{
				this.ScreenManager.FadeBackBuffer(Color.Black, 1.0f - alpha);
			}
		}

		/// <summary>
		/// Typing R and then two digits sets the round to tens × 10 + units; for example R, 1, 2
		/// gives 1 × 10 + 2 = 12. Any non-digit key pressed in states 1 or 2 cancels the sequence
		/// and resets the round to 1.
		/// </summary>
		private void HandleRoundCommand()
		{
			switch (this.roundCommandState)
			{
				case 0:
					if (this.Input.Keyboard.IsNewPressed(Keys.R))
					{
						this.playRound = 1;
						this.roundCommandState = 1;
					}
					break;
				case 1:
					foreach (Keys key in EnumHelper.GetValues<Keys>())
					{
						if (this.Input.Keyboard.IsNewPressed(key))
						{
							if (NumKeys.ContainsKey(key))
							{
								this.roundCommandState = 2;
								// The first digit becomes the tens: pressing 3 gives 30 until the
								// units digit is added.
								this.playRound = NumKeys[key] * 10;
							}
							else
							{
								this.roundCommandState = 0;
								this.playRound = 1;
							}
						}
					}
					break;
				case 2:
					foreach (Keys key in EnumHelper.GetValues<Keys>())
					{
						if (this.Input.Keyboard.IsNewPressed(key))
						{
							if (NumKeys.ContainsKey(key))
							{
								this.roundCommandState = 0;
								// Completes the round, for example 30 + 5 = 35; R, 0, 0 yields
								// round 0.
								this.playRound += NumKeys[key];

								Singleton<AudioPlayer>.Instance.Play(SoundEffect.Coin);
							}
							else
							{
								this.roundCommandState = 0;
								this.playRound = 1;
							}
						}
					}
					break;
			}
		}

		/// <summary>
		/// Typing S and then one digit selects the stage. Digit 1 means stage 0, and the result is
		/// clamped to 0..6, so 0 also gives 0, while 8 and 9 give 6. A non-digit key cancels the
		/// sequence and resets the stage to 0.
		/// </summary>
		private void HandleStageCommand()
		{
			switch (this.stageCommandState)
			{
				case 0:
					if (this.Input.Keyboard.IsNewPressed(Keys.S))
					{
						this.playStage = 0;
						this.stageCommandState = 1;
					}
					break;
				case 1:
					foreach (Keys key in EnumHelper.GetValues<Keys>())
					{
						if (this.Input.Keyboard.IsNewPressed(key))
						{
							if (NumKeys.ContainsKey(key))
							{
								this.stageCommandState = 0;
								this.playStage = NumKeys[key] - 1;
								if (this.playStage < 0) this.playStage = 0;
								if (this.playStage > 6) this.playStage = 6;

								Singleton<AudioPlayer>.Instance.Play(SoundEffect.LevelUp);
							}
							else
							{
								this.stageCommandState = 0;
								this.playStage = 0;
							}
						}
					}
					break;
			}
		}
	}
}
