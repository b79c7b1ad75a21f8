/*
 * Tests the screen stack and the mouse and keyboard input components. The stack tests drive their
 * own GameScreenComponent with 0.1 s frames and a screen that counts its callbacks, checking
 * covering, transitions, exit handling and input focus. The input tests take the real components
 * from the shared game fixture's services and feed them chosen states through Poll. They check
 * that press and release edges last one poll.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Valnebex.Xna.Toolkit.Components;
using Xunit;

namespace Skylight.Tests
{
	/// <summary>
	/// The screen stack rules, run on a GameScreenComponent of its own (no game loop, no device).
	/// </summary>
	public class ScreenStackTests
	{
		/// <summary>
		/// Each overridden callback bumps a counter so a test can assert how often the stack called
		/// it; Exiting and ExitInUpdate let a test hook into exiting.
		/// </summary>
		private sealed class TestScreen : GameScreen
		{
			public int Inputs, Draws, Exitings, Activations, Unloads;
			public Action Exiting;
			public bool ExitInUpdate;

			/// <summary>
			/// The on transition always takes 0.5 s, which is five 0.1 s frames, and each test
			/// picks the off time.
			/// </summary>
			public TestScreen(double offSeconds = 0.5, bool popup = false)
			{
				TransitionOnTime = TimeSpan.FromSeconds(0.5);
				TransitionOffTime = TimeSpan.FromSeconds(offSeconds);
				IsPopup = popup;
			}

			protected override void HandleInput(GameTime gameTime) { Inputs++; }
			protected override void Draw(GameTime gameTime) { Draws++; }
			protected override void UnloadContent() { Unloads++; }
			protected override void OnActivated(EventArgs e) { Activations++; }

			protected override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
			{
				// The base update runs first; ExitInUpdate then asks to exit from inside the same
				// Update, as a screen that leaves on its own would.
				base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
				if (ExitInUpdate) ExitScreen();
			}

			protected override void OnExiting(EventArgs e)
			{
				Exitings++;
				if (Exiting != null) Exiting();
			}
		}

		/// <summary>
		/// It is built with null, so it runs without a game, and xUnit builds a new test class
		/// instance, and so a new stack, for each test.
		/// </summary>
		private readonly GameScreenComponent manager = new GameScreenComponent(null);
		private readonly GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.1));

		/// <summary>
		/// Each call advances the stack by frames × 0.1 s.
		/// </summary>
		private void Step(int frames)
		{
			for (int i = 0; i < frames; i++)
				manager.Update(frame);
		}

		[Fact]
		public void PopupLeavesTheCoveredScreenShownAndTakesTheInput()
		{
			var bottom = new TestScreen();
			var covered = new TestScreen();
			var popup = new TestScreen(popup: true);
			manager.AddScreen(bottom);
			manager.AddScreen(covered);
			manager.AddScreen(popup);
			// Ten frames (1 s) exceed the 0.5 s on transition, so every screen has settled before
			// the checks.
			Step(10);
			manager.Draw(frame);

			// The popup leaves the screen right below it shown, but that screen still covers the
			// bottom one, which is hidden and never drawn; only the top screen took input, in all
			// ten frames.
			Assert.Equal(ScreenState.Hidden, bottom.ScreenState);
			Assert.Equal(ScreenState.Shown, covered.ScreenState);
			Assert.Equal(1f, popup.TransitionAlpha);
			Assert.Equal(new[] { 0, 1, 1 }, new[] { bottom.Draws, covered.Draws, popup.Draws });
			Assert.Equal(new[] { 0, 0, 10 }, new[] { bottom.Inputs, covered.Inputs, popup.Inputs });
		}

		[Fact]
		public void ExitScreenRunsTheOffTransitionBeforeRemoval()
		{
			var screen = new TestScreen(offSeconds: 0.5);
			manager.AddScreen(screen);
			// Six frames (0.6 s) finish the on transition before the exit starts.
			Step(6);
			screen.ExitScreen();
			// Three frames are 0.3 s of the 0.5 s off transition, so the screen is still on the
			// stack and not unloaded.
			Step(3);

			Assert.Equal(1, manager.Count);
			Assert.Equal(ScreenState.TransitionOff, screen.ScreenState);
			Assert.Equal(0, screen.Unloads);

			// Three more frames make 0.6 s, past 0.5 s, so the screen is removed and unloaded
			// exactly once.
			Step(3);
			Assert.Equal(0, manager.Count);
			Assert.Equal(1, screen.Unloads);
		}

		[Fact]
		public void ExitScreenWithoutOffTimeRemovesAtOnceAndTakesNoMoreInput()
		{
			// Like StageResultScreen, which exits from its Update.
			var screen = new TestScreen(offSeconds: 0) { ExitInUpdate = true };
			manager.AddScreen(screen);
			// With zero off time, the exit asked in the first Update removes the screen at once,
			// and the test expects no input handled in that frame.
			Step(1);

			Assert.Equal(0, manager.Count);
			Assert.Equal(1, screen.Unloads);
			Assert.Equal(0, screen.Inputs);
		}

		[Fact]
		public void OnExitingIsRaisedOnceAndNotByRemoveScreen()
		{
			var screen = new TestScreen();
			var other = new TestScreen();
			var removed = new TestScreen();
			manager.AddScreen(screen);
			manager.AddScreen(other);
			manager.AddScreen(removed);
			// A screen taken out with RemoveScreen is expected never to get OnExiting.
			manager.RemoveScreen(removed);
			// Like DifficultySelectScreen: OnExiting tells every screen, itself included, to exit.
			screen.Exiting = () => { foreach (var s in manager.GetScreens()) s.ExitScreen(); };
			// The handler exits every screen, itself included, so ExitScreen is re-entered; that
			// call and the second direct call must not raise OnExiting again.
			screen.ExitScreen();
			screen.ExitScreen();

			Assert.Equal(new[] { 1, 1, 0 }, new[] { screen.Exitings, other.Exitings, removed.Exitings });
		}

		[Fact]
		public void InputGoesOnlyToTheActiveTopScreenAndFocusReturnsOnExit()
		{
			var below = new TestScreen();
			var top = new TestScreen();
			manager.AddScreen(below);
			manager.AddScreen(top);
			// During these three frames only the top screen has focus and takes input.
			Step(3);
			top.ExitScreen();
			Step(1);

			// Once top exits, below regains focus on the next frame: it is activated once and
			// handles its first input, while top takes no more.
			Assert.Equal(3, top.Inputs);
			Assert.Equal(1, below.Inputs);
			Assert.Equal(1, below.Activations);
			Assert.Equal(0, top.Activations);
		}
	}

	/// <summary>
	/// The mouse and keyboard components the real game registers, fed with chosen states.
	/// </summary>
	[Collection("Game")]
	public class InputComponentTests
	{
		private readonly GameFixture fixture;

		public InputComponentTests(GameFixture fixture)
		{
			this.fixture = fixture;
		}

		/// <summary>
		/// Only x, the wheel and the left button vary; y stays 0 and every other button is
		/// released.
		/// </summary>
		private static MouseState Mouse(int x, ButtonState left, int wheel = 0)
		{
			return new MouseState(x, 0, wheel, left, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
		}

		[Fact]
		public void MousePollGivesButtonEdgesAndDeltas()
		{
			var mouse = (MouseComponent)fixture.Game.Services.GetService(typeof(IMouseService));
			var states = new[] { ButtonState.Released, ButtonState.Pressed, ButtonState.Pressed, ButtonState.Released, ButtonState.Released };
			var seen = new MouseButtonState[states.Length];
			for (int i = 0; i < states.Length; i++)
			{
				// Five polls: x grows by 10 and the wheel value falls by 120 each time, while the
				// left button goes released, pressed, pressed, released, released.
				mouse.Poll(Mouse(10 * i, states[i], -120 * i));
				seen[i] = mouse.LeftButton;
			}

			// The first poll has no earlier state to compare with, so only seen[1..] is checked;
			// DeltaX is the last step of 10, and a falling wheel value reads as scroll down.
			Assert.Equal(new[] { MouseButtonState.NewPressed, MouseButtonState.Pressed, MouseButtonState.NewReleased, MouseButtonState.Released }, seen[1..]);
			Assert.Equal(10, mouse.DeltaX);
			Assert.True(mouse.IsScrollWheelDown);
			Assert.False(mouse.IsScrollWheelUp);
		}

		[Fact]
		public void KeyboardNewPressLastsOneFrame()
		{
			var keyboard = (KeyboardComponent)fixture.Game.Services.GetService(typeof(IKeyboardService));
			// An empty first poll makes Space's previous state released, so the next poll sees a
			// new press.
			keyboard.Poll(new KeyboardState());
			keyboard.Poll(new KeyboardState(Keys.Space));
			Assert.True(keyboard.IsNewPressed(Keys.Space));

			keyboard.Poll(new KeyboardState(Keys.Space));
			Assert.False(keyboard.IsNewPressed(Keys.Space));
			Assert.True(keyboard.IsPressed(Keys.Space));

			keyboard.Poll(new KeyboardState());
			Assert.True(keyboard.IsNewReleased(Keys.Space));
			Assert.False(keyboard.IsPressed(Keys.Space));
		}
	}
}
