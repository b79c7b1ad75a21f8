using System;
using Xunit;

namespace Skylight.Tests
{
	/// <summary>
	/// Runs the real SkylightGame, as Main starts it, in a window (Xvfb in CI), for the tests that need
	/// a graphics device, the content archive or the screen stack. One game per test run.
	/// </summary>
	public sealed class GameFixture : IDisposable
	{
		internal SkylightGame Game { get; }

		public GameFixture()
		{
			Game = (SkylightGame)Activator.CreateInstance(typeof(SkylightGame), true);
			Game.RunOneFrame();
		}

		/// <summary>Runs the game loop for the given number of frames (1/60 s each).</summary>
		public void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++)
				Game.RunOneFrame();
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
