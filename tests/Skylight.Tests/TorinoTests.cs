using System;
using Microsoft.Xna.Framework;
using Skylight.Gameplay;
using Skylight.Gameplay.Actors;
using Skylight.Runtime;
using Valnebex.Xna.Toolkit.Utilities;
using Xunit;

namespace Skylight.Tests
{
	/// <summary>
	/// Torino on the field, ActorManager and ScoreManager that GameplayManager joins (Normal, round 1, trial stage).
	/// He starts at column 0, row 254, on the floor row 255, walking right.
	/// </summary>
	[Collection("Game")]
	public class TorinoTests
	{
		private const int Wall = 1;
		private static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60));

		private readonly GameplayManager gameplay;
		private readonly ActorManager actors;
		private readonly Field field;
		private readonly ScoreManager score;
		private readonly Torino torino;

		public TorinoTests(GameFixture fixture)
		{
			gameplay = new GameplayManager(null, Difficulty.Normal, 1, 1);
			actors = gameplay.actorManager;
			field = actors.Field;
			score = gameplay.ScoreManager;
			torino = actors.Torino;
			actors.Clear(); // drops the actors of the stage's first line, so only a test's own actors move
		}

		/// <summary>Updates the actors frame by frame until the condition holds; false after the time limit.</summary>
		private bool RunUntil(Func<bool> done, double seconds = 10)
		{
			for (int i = 0; i < seconds * 60; i++)
			{
				actors.Update(Frame);
				if (done()) return true;
			}
			return false;
		}

		private Actor Add(ActorClass actorClass, int x, int y)
		{
			var actor = actors.AddActor(actorClass);
			actor.SetFieldMap(x, y);
			return actor;
		}

		[Fact]
		public void ClimbsAOneBlockStepScoresItAndFallsOffTheOtherSide()
		{
			field[254, 1] = Wall;

			Assert.True(RunUntil(() => torino.Position == new Vector2(1, 253)));
			Assert.Equal(2, score.CurrentSteps);
			Assert.Equal(10, score.Score);

			// Off the block he falls back to the floor; the best step stays.
			Assert.True(RunUntil(() => torino.Position == new Vector2(2, 254)));
			Assert.Equal(2, score.CurrentSteps);

			torino.NotifyStageClear();
			RunUntil(() => false, 1);
			Assert.Equal(new Vector2(2, 254), torino.Position);
		}

		[Fact]
		public void TurnsAtAWallTwoBlocksHighAndAtTheFieldEdge()
		{
			field[254, 3] = field[253, 3] = Wall;
			float min = 0, max = 0;
			int turns = 0;
			float last = 0;
			int heading = 1;
			RunUntil(() =>
			{
				float x = torino.Position.X;
				min = Math.Min(min, x);
				max = Math.Max(max, x);
				if (Math.Sign(x - last) == -heading) { heading = -heading; turns++; }
				last = x;
				return false;
			}, 8);

			Assert.Equal(0, min);
			Assert.Equal(2, max);
			Assert.True(turns >= 2);
			Assert.Equal(254, torino.Position.Y);
		}

		[Fact]
		public void DiesFallingOutOfTheViewIsRebornImmuneAndIsLostWithNoLivesLeft()
		{
			field.StageManager = null;
			field.Scroll(1.0f); // the view moves up a row and the floor row below it is cleared
			field[250, 5] = Wall;

			Assert.True(RunUntil(() => score.Left == 2));
			Assert.Equal(new Vector2(5, 249), torino.Position); // the lowest place in the view to stand
			Assert.True(torino.IsImmune);
			Assert.Equal(Field.Rows - 1 - 249, score.CurrentSteps);
			Assert.False(torino.IsLose);

			score.Left = 0;
			Assert.True(RunUntil(() => torino.IsLose));
			Assert.Equal(0, score.Left);
		}

		[Fact]
		public void AnEnemyKillsHimUnlessGod()
		{
			Add(ActorClass.Toge, 2, 254);
			torino.IsGod = true;
			Assert.True(RunUntil(() => torino.Position.X >= 3));
			Assert.Equal(3, score.Left);

			torino.IsGod = false;
			field[254, 5] = field[253, 5] = Wall; // he turns back onto the spikes
			Assert.True(RunUntil(() => score.Left == 2));
			Assert.True(torino.IsImmune);
			Assert.Equal(new Vector2(0, 254), torino.Position);

			// Immune, he walks through the spikes unharmed.
			Assert.True(RunUntil(() => torino.Position.X >= 3));
			Assert.Equal(2, score.Left);
		}

		[Fact]
		public void ABirdFlyingIntoHimCostsALife()
		{
			Add(ActorClass.Bird, 8, 254); // a left bird: it flies left once he is within three rows

			Assert.True(RunUntil(() => score.Left == 2));
			Assert.True(torino.IsImmune);
		}

		[Fact]
		public void TimeUpBeforeAnyScrollBreaksTheFloorAndHisFallsCostLivesUntilGameOver()
		{
			var state = GameFixture.Field<StateManager<GameplayManager>>(gameplay, "state");
			// A second left: then the breaker sweeps the floor under him, from the view's last row up.
			typeof(GameplayManager).GetProperty("PlayTime").SetValue(gameplay, TimeSpan.FromSeconds(1));
			for (int i = 0; i < 60 * 60 && state.CurrentState?.Name != "GameOver"; i++)
				gameplay.Update(Frame);

			Assert.Equal("GameOver", state.CurrentState.Name);
			Assert.True(torino.IsLose);
		}

		[Fact]
		public void CollectsStarsAndEggs()
		{
			var items = new[] { Add(ActorClass.Star100, 1, 254), Add(ActorClass.Star300, 2, 254), Add(ActorClass.Egg, 3, 254) };

			Assert.True(RunUntil(() => Array.TrueForAll(items, x => !x.IsActive)));
			Assert.Equal(900, score.Score);
			Assert.Equal(4, score.Left); // the egg is a life
		}

		[Fact]
		public void ClimbingAboveTheMiddleScrollsTheField()
		{
			for (int k = 1; k <= 10; k++)
				field[255 - k, k] = Wall;

			Assert.True(RunUntil(() => torino.Position == new Vector2(10, 244)));
			Assert.Equal(11, score.CurrentSteps);
			Assert.True(RunUntil(() => field.ViewTop < Field.ViewStartRow, 0.5));
			Assert.InRange(torino.Position.Y - field.ViewTop, Field.ViewRows / 2 - 1, Field.ViewRows - 1);
		}
	}
}
