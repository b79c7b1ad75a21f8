/*
 * Shows an options screen where two gauges edit the profile's music and sound-effect volumes, and
 * each control slides horizontally into place on open and back out on close. A small state machine
 * drives it: ScreenOpen animates the controls in, ScreenMain takes input, and ScreenClose saves
 * the profile, animates the controls out and exits. Each tweener, each control and each layout
 * entry share one name key, and UpdateUIPosition relies on that key to move every control. Volume
 * changes reach the audio player at once but are stored only by the save on close.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Valnebex.Xna.Toolkit.Components;
using Valnebex.Xna.Toolkit.Tweening;
using Valnebex.Xna.Toolkit.Tweening.Easing;
using Valnebex.Xna.Toolkit.Utilities;
using Skylight.Audio;
using Skylight.UI;

namespace Skylight.Screens
{
	internal class OptionsScreen : MyGameScreen
	{
		/// <summary>
		/// Each of these strings is both a state's Name and the key passed to ChangeState, so the
		/// two uses must stay in step.
		/// </summary>
		const string ScreenOpen = "ScreenOpen";
		const string ScreenClose = "ScreenClose";
		const string ScreenMain = "ScreenMain";

		abstract class State : Valnebex.Xna.Toolkit.Utilities.State<OptionsScreen>
		{
		}

		sealed class ScreenOpenState : State
		{
			public override string Name
			{
				get { return ScreenOpen; }
			}

			public override void Enter(OptionsScreen that)
			{
				// Rewinding restarts every slide, so each entry replays the full motion.
				foreach (var tweener in that.motionTweeners.Values)
				{
					tweener.Rewind();
				}
			}

			public override void Update(GameTime gameTime, OptionsScreen that, object argument)
			{
				var dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
				that.UpdateUIPosition(dt);

				// All five tweeners share the 0.3 second duration, so the title finishing stands
				// for all of them. Changing one duration would need this check changed too.
				if (that.motionTweeners["Title"].IsCompleted)
				{
					that.state.ChangeState(ScreenMain);
				}
			}
		}

		sealed class ScreenCloseState : State
		{
			public override string Name
			{
				get { return ScreenClose; }
			}

			public override void Enter(OptionsScreen that)
			{
				foreach (var tweener in that.motionTweeners.Values)
				{
					// Reversing before rewinding makes the same tweeners replay the opening motion
					// backwards.
					tweener.Reverse();
					tweener.Rewind();
				}
				// The profile is written only here, so gauge changes are saved on leaving, whether
				// through the back button or a right click.
				SkylightGame.Instance.GameProfile.Save();
			}

			public override void Update(GameTime gameTime, OptionsScreen that, object argument)
			{
				var dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
				that.UpdateUIPosition(dt);

				if (that.motionTweeners["Title"].IsCompleted)
				{
					that.ExitScreen();
				}
			}
		}

		sealed class ScreenMainState : State
		{
			public override string Name
			{
				get { return ScreenMain; }
			}

			public override void HandleInput(GameTime gameTime, OptionsScreen that, object argument)
			{
				// A right-button release starts the close, yet the controls still receive this
				// frame's input.
				if (that.Input.RightButton == MouseButtonState.NewReleased)
				{
					that.state.ChangeState(ScreenClose);
				}
				that.uiControls.HandleInput(gameTime, that.Input);
			}

			public override void Update(GameTime gameTime, OptionsScreen that, object argument)
			{
			}
		}

		ScreenBackground background;
		Dictionary<string, Point> layout;
		UIControlCollection uiControls = new UIControlCollection();
		Dictionary<string, Tweener> motionTweeners = new Dictionary<string, Tweener>();

		StateManager<OptionsScreen> state = new StateManager<OptionsScreen>();

		public OptionsScreen()
		{
			TransitionOnTime = TimeSpan.FromSeconds(0.3f);
			TransitionOffTime = TimeSpan.FromSeconds(0.3f);

			// Every state is registered before ChangeState, because the manager finds states by
			// Name.
			state.States.Add(new ScreenOpenState());
			state.States.Add(new ScreenCloseState());
			state.States.Add(new ScreenMainState());
			state.ChangeState(ScreenOpen);
		}

		protected override void LoadContent()
		{
			base.LoadContent();
			// The root is set after base.LoadContent and before any Load, so the asset names below
			// resolve under this screen's folder.
			Content.RootDirectory = "Content/Screens/OptionsScreen";

			background = new ScreenBackground(Content.Load<Texture2D>("Background"));
			layout = Content.Load<Dictionary<string, Point>>("Layout");
			var vp = GraphicsDevice.Viewport;
			// Each tweener is built from the viewport width and its control's layout X and is
			// stored under the control's name; no control's Y is tweened.
			motionTweeners.Add("Title", new Tweener(vp.Width, layout["Title"].X, 0.3f, Quintic.EaseOut));
			motionTweeners.Add("MainWindow", new Tweener(vp.Width, layout["MainWindow"].X, 0.3f, Quintic.EaseOut));
			motionTweeners.Add("MusicVolGauge", new Tweener(vp.Width, layout["MusicVolGauge"].X, 0.3f, Quintic.EaseOut));
			motionTweeners.Add("SeVolGauge", new Tweener(vp.Width, layout["SeVolGauge"].X, 0.3f, Quintic.EaseOut));
			motionTweeners.Add("BackButton", new Tweener(vp.Width, layout["BackButton"].X, 0.3f, Quintic.EaseOut));

			InitializeUIControls(Content);
		}

		void InitializeUIControls(ContentManager content)
		{
			var profile = SkylightGame.Instance.GameProfile;
			var commonContent = GlobalContentManager.GetContentManager("UI");

			var title = new UIImage("Title", content.Load<Texture2D>("OptionsTitle"));
			var mainWindow = new UIImage("MainWindow", content.Load<Texture2D>("MainWindow"));
			var musicVolGauge = new UIGauge("MusicVolGauge", profile.MusicVolume, content.Load<Texture2D>("Gauge"), Color.White);
			var seVolGauge = new UIGauge("SeVolGauge", profile.SoundEffectVolume, content.Load<Texture2D>("Gauge"), Color.White);
			var backButton = new UIButton("BackButton", commonContent.Load<Texture2D>("BackButton"), Color.White);
			
			title.Location = layout["Title"];
			mainWindow.Location = layout["MainWindow"];
			musicVolGauge.Location = layout["MusicVolGauge"];
			seVolGauge.Location = layout["SeVolGauge"];
			backButton.Location = layout["BackButton"];
			backButton.Click += backButton_Click;

			musicVolGauge.ValueChanged += (sender, e) => 
			{
				// The new value goes to the profile and to the audio player straight away, so the
				// change is heard while the screen is still open.
				profile.MusicVolume = ((UIGauge)sender).Value;
				Singleton<AudioPlayer>.Instance.SetMusicVolume(profile.MusicVolume);
			};

			seVolGauge.ValueChanged += (sender, e) =>
			{
				profile.SoundEffectVolume = ((UIGauge)sender).Value;
				Singleton<AudioPlayer>.Instance.SetSoundEffectVolume(profile.SoundEffectVolume);
			};

			uiControls.Add(title);
			uiControls.Add(mainWindow);
			uiControls.Add(musicVolGauge);
			uiControls.Add(seVolGauge);
			uiControls.Add(backButton);
		}

		void backButton_Click(object sender, UIClickEventArgs e)
		{
			if (e.LeftButton)
			{
				state.ChangeState(ScreenClose);
			}
		}

		protected override void HandleInput(GameTime gameTime)
		{
			base.HandleInput(gameTime);

			background.HandleInput(Input);
			// Only ScreenMain forwards input to the controls, so the controls ignore clicks while
			// they slide.
			state.HandleInput(gameTime, this, null);
		}

		protected override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

			background.Update(gameTime);
			uiControls.Update(gameTime);
			state.Update(gameTime, this, null);
		}

		protected override void Draw(GameTime gameTime)
		{
			background.Draw(gameTime);
			uiControls.Draw(gameTime);
			state.Draw(gameTime, this, null);

			if (ScreenState == ScreenState.TransitionOn || ScreenState == ScreenState.TransitionOff)
			{
				// The fade uses 1 - TransitionAlpha: fully black at alpha 0 and clear at alpha 1.
				ScreenManager.FadeBackBuffer(Color.Black, 1f - TransitionAlpha);
			}
		}

		void UpdateUIPosition(float dt)
		{
			// For each name, the tweener advances by dt, and the control takes its layout point
			// with X replaced by the tweened value while Y stays as laid out. Point is a struct,
			// so the edit touches a copy and layout keeps its entry. The cast truncates, so 512.7
			// becomes 512.
			foreach (var pair in motionTweeners)
			{
				pair.Value.Update(dt);
				string name = pair.Key;
				Point point = layout[name];
				point.X = (int)motionTweeners[name].GetPositionByIndex(0);
				uiControls[name].Location = point;
			}
		}
	}
}
