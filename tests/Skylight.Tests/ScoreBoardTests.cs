/*
 * Tests the score board's counting display and the boss's scoring on contact. Both tests step
 * frames of a fixed 1/60 s and read private members by reflection.
 */
using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Skylight.Gameplay;
using Xunit;

namespace Skylight.Tests
{
	[Collection("Game")]
	public class ScoreBoardTests
	{
		/// <summary>
		/// This is one 60 Hz frame with zero total time, so each update is driven only by the
		/// elapsed 1/60 s.
		/// </summary>
		static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60));

		public ScoreBoardTests(GameFixture fixture)
		{
		}

		[Fact]
		public void BoardCountsUpToTheScore()
		{
			var board = new ScoreBoard(null);
			// The displayed value is private, so reflection reads it, and renaming that field
			// breaks this test.
			var shown = typeof(ScoreBoard).GetField("shownScore", BindingFlags.NonPublic | BindingFlags.Instance);
			board.AddScore(700);
			board.AddScore(800);

			board.Update(Frame);
			// After one frame the board shows part of the 700 + 800 = 1500 total, neither nothing
			// nor all of it.
			Assert.InRange((int)shown.GetValue(board), 1, 1499);

			for (int i = 0; i < 120; i++)
				board.Update(Frame);
			Assert.Equal(1500, (int)shown.GetValue(board));
		}

		[Fact]
		public void BossScoresOncePerTouch()
		{
			// Trial play starts at stage 1; the boss stage is set up behind that check.
			var gm = new GameplayManager(null, Difficulty.Normal, 5, 1);
			typeof(GameplayManager).GetMethod("ReadyNewStage", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(gm, new object[] { 5 });
			Assert.True(gm.stageManager.IsBossStage);

			var torino = gm.actorManager.Torino;
			var boss = new Boss(torino, gm.ScoreManager, gm);
			int score = gm.ScoreManager.Score;

			// The 64 px head starts centred on field-local (256, 300): stand Torino's box on it.
			Point c = torino.CollisionBounds.Center;
			// The pixel gap between Torino's box centre and the head centre is rounded to whole
			// 32-pixel cells, and the row is offset by the view's top row.
			int x = (int)Math.Round((256 - c.X) / 32.0), y = torino.Field.View.Top + (int)Math.Round((300 - c.Y) / 32.0);
			torino.SetFieldMap(x, y);
			boss.Update(Frame);
			Assert.Equal(score + 1000, gm.ScoreManager.Score);

			// Staying on the head for five more frames must add nothing.
			for (int i = 0; i < 5; i++)
				boss.Update(Frame);
			Assert.Equal(score + 1000, gm.ScoreManager.Score);

			// Moving him to the view's bottom row, away from the head, ends the touch, so the next
			// contact scores again.
			torino.SetFieldMap(0, torino.Field.View.Bottom - 1);
			boss.Update(Frame);
			torino.SetFieldMap(x, y);
			boss.Update(Frame);
			Assert.Equal(score + 2000, gm.ScoreManager.Score);

			boss.Draw(Frame);
		}
	}
}
