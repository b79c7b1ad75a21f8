using System;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using Valnebex.Xna.Toolkit.Components;
using Xunit;

namespace Skylight.Tests
{
	/// <summary>
	/// Runs the real SkylightGame, as Main starts it, in a window (Xvfb in CI), for the tests that need
	/// a graphics device, the content archive or the screen stack. One game per test run. Input goes
	/// through the game's own mouse and keyboard components, fed with the states a test sets instead
	/// of the devices.
	/// </summary>
	public sealed class GameFixture : IDisposable
	{
		internal SkylightGame Game { get; }

		/// <summary>The mouse and keyboard the next frames see.</summary>
		public MouseState MouseState;
		public KeyboardState KeyboardState;

		private readonly MouseComponent mouse;
		private readonly KeyboardComponent keyboard;

		public GameFixture()
		{
			Game = (SkylightGame)Activator.CreateInstance(typeof(SkylightGame), true);
			Game.RunOneFrame(); // Initialize adds the components
			mouse = Game.Components.OfType<MouseComponent>().Single();
			keyboard = Game.Components.OfType<KeyboardComponent>().Single();
			mouse.Enabled = keyboard.Enabled = false;
			Game.Components.Add(new InputFeed(this));
		}

		/// <summary>
		/// Polls the set states before every update, as the components poll the devices: a slow frame runs
		/// several updates, and a press must be new in the first of them only.
		/// </summary>
		private sealed class InputFeed : Microsoft.Xna.Framework.GameComponent
		{
			private readonly GameFixture fixture;

			public InputFeed(GameFixture fixture) : base(fixture.Game)
			{
				this.fixture = fixture;
				UpdateOrder = int.MinValue;
			}

			public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
			{
				fixture.mouse.Poll(fixture.MouseState);
				fixture.keyboard.Poll(fixture.KeyboardState);
			}
		}

		/// <summary>Runs the game loop for the given number of frames (1/60 s each).</summary>
		public void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++)
				Game.RunOneFrame();
		}

		/// <summary>Steps until the condition holds; false if it did not within the frames given.</summary>
		public bool StepUntil(Func<bool> condition, int maxFrames = 600)
		{
			for (int i = 0; i < maxFrames && !condition(); i++)
				Step();
			return condition();
		}

		/// <summary>Moves the pointer to (x, y), then presses and releases a button over two frames.</summary>
		public void Click(int x, int y, bool right = false)
		{
			Point(x, y);
			var down = right ? ButtonState.Released : ButtonState.Pressed;
			MouseState = new MouseState(x, y, 0, down, ButtonState.Released, right ? ButtonState.Pressed : ButtonState.Released, ButtonState.Released, ButtonState.Released);
			Step();
			Point(x, y);
		}

		/// <summary>Moves the pointer to (x, y) with no button held, for one frame.</summary>
		public void Point(int x, int y)
		{
			MouseState = new MouseState(x, y, 0, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
			Step();
		}

		/// <summary>Presses and releases a key over two frames.</summary>
		public void Press(Keys key)
		{
			KeyboardState = new KeyboardState(key);
			Step();
			KeyboardState = new KeyboardState();
			Step();
		}

		/// <summary>A private field of the game's own objects, read as the tests need it.</summary>
		internal static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		/// <summary>The screens from bottom to top.</summary>
		public GameScreen[] Screens
		{
			get { return Game.ScreenManager.GetScreens(); }
		}

		public void Dispose()
		{
			Game.Dispose();
		}
	}

	[CollectionDefinition("Game")]
	public class GameCollection : ICollectionFixture<GameFixture>
	{
	}
}
