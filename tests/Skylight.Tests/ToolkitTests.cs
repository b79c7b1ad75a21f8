/*
 * Tests toolkit pieces the game relies on. It checks stage data written to a stream and read back,
 * single-value tweeners, a particle emitter's interval bursts, and a state manager's deferred
 * switch. It also draws a sprite pattern to the back buffer to see how flips combine. Only the
 * drawing test needs the shared game fixture, for its graphics device.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Skylight.Runtime;
using Valnebex.Xna.Toolkit.ParticleSystem;
using Valnebex.Xna.Toolkit.SpriteTool;
using Valnebex.Xna.Toolkit.Tweening;
using Valnebex.Xna.Toolkit.Utilities;
using Xunit;
using Easing = Valnebex.Xna.Toolkit.Tweening.Easing;

namespace Skylight.Tests
{
	public class ToolkitTests
	{
		[Fact]
		public void StageDataSetReadsBackWhatItWritesWithRaisedMinimums()
		{
			// Two stages by three patterns, indexed as [stage, pattern].
			var set = new StageDataSet(2, 3);
			set[1, 2].TotalLines = 40;
			set[1, 2].LimitTime = 120;
			set[1, 2].Appearances.Add("Ufo", new List<Appearance> { new Appearance(new Point(3, 7), AppearanceArea.Side) });
			// These values sit below the minimums, and the test expects 1 line to come back as 2
			// and 5 s as 10.
			set[0, 0].TotalLines = 1;
			set[0, 0].LimitTime = 5;

			var stream = new MemoryStream();
			set.Write(new BinaryWriter(stream));
			// The stream is rewound so the reader starts at the first byte written.
			stream.Position = 0;
			var read = new StageDataSet(new BinaryReader(stream));

			Assert.Equal(2, read.StageCount);
			Assert.Equal(3, read.PatternCount);
			Assert.Equal(40, read[1, 2].TotalLines);
			Assert.Equal(120, read[1, 2].LimitTime);
			var spot = Assert.Single(read[1, 2].Appearances["Ufo"]);
			Assert.Equal(new Point(3, 7), spot.Location);
			Assert.Equal(AppearanceArea.Side, spot.Area);
			Assert.Equal(2, read[0, 0].TotalLines);
			Assert.Equal(10, read[0, 0].LimitTime);
			// A pattern left as it was made reads back unchanged.
			Assert.Equal((set[0, 1].TotalLines, set[0, 1].LimitTime), (read[0, 1].TotalLines, read[0, 1].LimitTime));
		}

		[Fact]
		public void SingleValueTweenerRunsToItsEndAndCompletesOnce()
		{
			var tweener = new Tweener(0f, 10f, 1f, Easing.Linear.EaseIn);
			int completed = 0;
			tweener.TweenCompleted += (sender, e) => completed++;
			tweener.Start();

			// After two half-second updates the value is expected halfway, at 5 of 0 to 10; two
			// more bring it to 10 and complete it.
			tweener.Update(0.5f);
			tweener.Update(0.5f);
			Assert.Equal(5f, tweener.GetPositionByIndex(0), 3);
			tweener.Update(0.5f);
			tweener.Update(0.5f);

			Assert.Equal(10f, tweener.GetPositionByIndex(0), 3);
			Assert.True(tweener.IsCompleted);
			Assert.Equal(1, completed);
		}

		[Fact]
		public void ALoopingTweenerStartsOverAfterItsDuration()
		{
			var tweener = new Tweener(0f, 10f, 1f, Easing.Linear.EaseIn) { IsLooping = true };
			tweener.Start();
			// Six quarter-second updates must leave the value at 2.5 and not completed, because
			// the loop starts over instead of finishing.
			for (int i = 0; i < 6; i++)
				tweener.Update(0.25f);

			Assert.Equal(2.5f, tweener.GetPositionByIndex(0), 3);
			Assert.False(tweener.IsCompleted);
		}

		[Fact]
		public void AnEmitterWithAnIntervalEmitsTheWholeIntervalsParticlesInEachBurst()
		{
			// Capacity is 100; 20 per second with a 1 s interval means bursts of 20 particles
			// rather than one particle every 1/20 s.
			var emitter = new ParticleEmitter(100) { EmissionsPerSecond = 20, EmissionInterval = 1 };
			// A fixed 10 s lifetime keeps every emitted particle alive until the count is read.
			emitter.EmissionParameters.MinLifetime = emitter.EmissionParameters.MaxLifetime = 10;
			emitter.StartEmission();
			var frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60));

			// 59 frames of 1/60 s stay just under the 1 s interval, so nothing has been emitted
			// yet.
			for (int i = 0; i < 59; i++)
				emitter.Update(frame);
			Assert.Equal(0, emitter.ActiveCount);
			// Three more frames pass the interval (62/60 s) and yield one burst of all 20
			// particles.
			for (int i = 0; i < 3; i++)
				emitter.Update(frame);
			Assert.Equal(20, emitter.ActiveCount);
		}

		/// <summary>
		/// Each callback is logged with the state's name so the test can assert the order of calls.
		/// </summary>
		private class RecordingState : State<List<string>>
		{
			private readonly string name;
			public RecordingState(string name) { this.name = name; }
			public override string Name { get { return name; } }
			public override void Enter(List<string> log) { log.Add("enter " + name); }
			public override void Leave(List<string> log) { log.Add("leave " + name); }
			public override void Update(GameTime gameTime, List<string> log, object argument) { log.Add("update " + name); }
		}

		[Fact]
		public void StateManagerSwitchesAtTheEndOfTheUpdateThatAskedForIt()
		{
			var log = new List<string>();
			var manager = new StateManager<List<string>>();
			manager.States.Add(new RecordingState("A"));
			manager.States.Add(new RecordingState("B"));

			manager.ChangeState("A");
			manager.Update(new GameTime(), log, null);
			// Across the two updates the log holds a single update, of A, while B is entered but
			// not yet updated.
			manager.ChangeState("B");
			manager.Update(new GameTime(), log, null);

			Assert.Equal(new[] { "enter A", "update A", "leave A", "enter B" }, log);
			Assert.Equal("B", manager.CurrentState.Name);
			Assert.Equal("A", manager.PreviousState.Name);
			// An unknown state name throws instead of being ignored.
			Assert.Throws<KeyNotFoundException>(() => manager.ChangeState("C"));
		}
	}

	[Collection("Game")]
	public class SpriteDrawTests
	{
		private readonly GameFixture fixture;

		public SpriteDrawTests(GameFixture fixture)
		{
			this.fixture = fixture;
		}

		[Fact]
		public void APartsOwnFlipCombinesWithThePatternsFlip()
		{
			var device = fixture.Game.GraphicsDevice;
			// A 2×2 texture with one distinct colour per texel: red and green on the top row, blue
			// and yellow on the bottom row.
			var texture = new Texture2D(device, 2, 2);
			texture.SetData(new[] { Color.Red, Color.Green, Color.Blue, Color.Yellow });
			var part = new SpritePatternPart(Vector2.Zero, new Rectangle(0, 0, 2, 2), Color.White, 0, SpriteEffects.FlipHorizontally, null);
			// The pattern flips vertically and its only part flips horizontally, so the two flips
			// combine.
			var pattern = new SpritePattern("P", texture, Vector2.Zero, SpriteEffects.FlipVertically, new Rectangle(0, 0, 2, 2), new[] { part }, new Rectangle[0], null);

			var batch = new SpriteBatch(device);
			var at = Vector2.Zero;
			var scale = Vector2.One;
			device.Clear(Color.Black);
			// Opaque blending and point sampling keep each texel's exact colour in the pixel it
			// lands on.
			batch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.PointClamp);
			pattern.Draw(batch, ref at, ref scale, Color.White);
			batch.End();
			// The array is sized for an 800 × 600 back buffer, the size that GetBackBufferData
			// fills here.
			var pixels = new Color[800 * 600];
			device.GetBackBufferData(pixels);
			texture.Dispose();
			batch.Dispose();

			// Turned both ways, the picture's bottom-right texel lands top-left.
			Assert.Equal(new[] { Color.Yellow, Color.Blue }, new[] { pixels[0], pixels[1] });
		}
	}
}
