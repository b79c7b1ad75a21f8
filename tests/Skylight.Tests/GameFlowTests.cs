/*
 * Plays the game through the shared fixture from the title menu to the end of play, driving it
 * with clicks and key presses at the screens' layout positions. xUnit builds a fresh instance for
 * every test while the game itself persists, so the constructor clears the input states and resets
 * the game first. The helpers chain together: OpenDifficultySelect walks from the logo to the
 * difficulty screen, StartGame picks up the GameplayManager from the new screen, and ClearStage
 * completes a stage through the score manager. Private timers, fields and properties are read or
 * set by reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Skylight.Audio;
using Skylight.Gameplay;
using Skylight.Runtime;
using Skylight.Screens;
using Valnebex.Xna.Toolkit.Utilities;
using Xunit;

namespace Skylight.Tests
{
	/// <summary>
	/// A game as the user plays it, from the title menu to the title again, driven through the game's
	/// own mouse and keyboard (positions from the screens' layouts, 800x600). It runs as the trial.
	/// </summary>
	[Collection("Game")]
	public class GameFlowTests
	{
		private readonly GameFixture fixture;

		public GameFlowTests(GameFixture fixture)
		{
			this.fixture = fixture;
			// Input is cleared before Reset, so no button or key left held by an earlier test
			// reaches the restarted game.
			fixture.MouseState = new MouseState();
			fixture.KeyboardState = new KeyboardState();
			fixture.Game.Reset();
		}

		/// <summary>
		/// An empty screen stack gives false rather than an index error.
		/// </summary>
		private bool Top<T>() where T : class
		{
			var screens = fixture.Screens;
			return screens.Length > 0 && screens[screens.Length - 1] is T;
		}

		private bool Only<T>() where T : class
		{
			return fixture.Screens.Length == 1 && Top<T>();
		}

		/// <summary>Logo (clicked away), title, click to start, the menu's Play button.</summary>
		private void OpenDifficultySelect()
		{
			// The first click dismisses the logo; the click at 721 starts the title, and the click
			// at 723 presses Play.
			fixture.Click(400, 300);
			Assert.True(fixture.StepUntil(() => Only<TitleScreen>()));
			fixture.Step(40);
			fixture.Click(400, 300);
			fixture.Step(60);
			fixture.Click(350, 270);
			// The difficulty screen must appear within two frames of the click.
			Assert.True(fixture.StepUntil(() => Top<DifficultySelectScreen>(), 2));
			fixture.Step(20);
		}

		private GameplayManager StartGame()
		{
			fixture.Click(400, 385);
			// The gameplay screen must end up alone, so index 0 is that screen.
			Assert.True(fixture.StepUntil(() => Only<GameplayScreen>()));
			var screen = fixture.Screens[0];
			return GameFixture.Field<GameplayManager>(screen, "gameplayManager");
		}

		/// <summary>Climbs the stage's lines as Torino's step-ups report them, then waits for the result.</summary>
		private void ClearStage(GameplayManager gameplay)
		{
			// Calls NotifyStepUp until CurrentSteps reaches TotalLines: a 30-line stage from zero
			// takes 30 calls, and a stage already reached takes none.
			while (gameplay.ScoreManager.CurrentSteps < gameplay.stageManager.TotalLines)
				gameplay.ScoreManager.NotifyStepUp();
			int score = gameplay.ScoreManager.Score;
			Assert.True(fixture.StepUntil(() => Top<StageResultScreen>(), 240));
			// Bonuses are added when the result is shown, so the score must rise above its value
			// before the wait.
			Assert.True(gameplay.ScoreManager.Score > score); // the result's bonuses
		}

		[Fact]
		public void PlayOpensDifficultySelectWhoseArrowsPickTheDifficultyAndStartBeginsGameplay()
		{
			OpenDifficultySelect();
			// Two clicks on the arrow at x 497 and one on the arrow at x 318 must leave Hard
			// selected.
			fixture.Click(497, 300);
			fixture.Click(497, 300);
			fixture.Click(318, 300);

			var gameplay = StartGame();

			Assert.Equal(Difficulty.Hard, gameplay.Difficulty);
		}

		[Fact]
		public void EscapePausesAndThePauseWindowsExitGoesToTheTotalResultThenTheTitle()
		{
			OpenDifficultySelect();
			var gameplay = StartGame();
			fixture.Step(60);

			fixture.Press(Keys.Escape);
			Assert.True(fixture.StepUntil(() => Top<PauseScreen>(), 2));
			Assert.True(gameplay.Paused);
			fixture.Step(20);
			fixture.Click(400, 310);

			Assert.True(fixture.StepUntil(() => Only<TotalResultScreen>(), 180));
			fixture.Step(70);
			fixture.Click(400, 300);
			Assert.True(fixture.StepUntil(() => Only<TitleScreen>(), 180));
		}

		[Fact]
		public void EscapeAgainResumesThePausedGameAndItsClock()
		{
			OpenDifficultySelect();
			var gameplay = StartGame();
			fixture.Press(Keys.Escape);
			Assert.True(fixture.StepUntil(() => Top<PauseScreen>(), 2));
			var time = gameplay.PlayTime;
			fixture.Step(30);
			// The play clock must stay frozen for the 30 paused frames.
			Assert.Equal(time, gameplay.PlayTime);

			fixture.Press(Keys.Escape);
			Assert.True(fixture.StepUntil(() => Only<GameplayScreen>(), 60));
			Assert.False(gameplay.Paused);
			fixture.Step(30);
			// PlayTime counts down, so after 30 running frames it is smaller than before.
			Assert.True(gameplay.PlayTime < time);
		}

		[Fact]
		public void TheLastMinuteStartsTheHurryUpAndTimeUpHalvesTheBreakInterval()
		{
			OpenDifficultySelect();
			var gameplay = StartGame();
			var playTime = typeof(GameplayManager).GetProperty("PlayTime");
			// The break interval is read from the private waitTimer of the private block breaker.
			var breaker = GameFixture.Field<ActionTimer>(GameFixture.Field<object>(gameplay, "blockBreaker"), "waitTimer");
			var music = GameFixture.Field<Cue>(Singleton<AudioPlayer>.Instance, "currentMusicCue");
			// Samples RemainingTime once per frame and keeps the largest value, which gives the
			// timer's interval.
			double Longest(int frames)
			{
				double longest = 0;
				for (int i = 0; i < frames; i++, fixture.Step())
					longest = Math.Max(longest, breaker.RemainingTime);
				return longest;
			}

			// 60.5 s of play time is left, so the last minute begins within the next frames.
			playTime.SetValue(gameplay, TimeSpan.FromSeconds(60.5));
			Assert.False(breaker.IsRunning);
			Assert.InRange(Longest(90), 0.25, 0.30);
			Assert.True(breaker.IsRunning);
			Assert.Equal(3.0f, music.GetVariable("Pitch")); // a quarter of the -12..12 semitones

			// 0.1 s is left, so 30 frames (0.5 s) run the clock out, and it must stop at zero
			// rather than go negative.
			playTime.SetValue(gameplay, TimeSpan.FromSeconds(0.1));
			fixture.Step(30);
			Assert.Equal(TimeSpan.Zero, gameplay.PlayTime);
			Assert.InRange(Longest(60), 0.1, 0.15);
		}

		[Fact]
		public void AClickHeldOnTorinoWalledInOnBothSidesFreesHim()
		{
			OpenDifficultySelect();
			var gameplay = StartGame();
			var torino = gameplay.actorManager.Torino;
			var field = torino.Field;
			// Torino stands at column 8, row 254, with walls in columns 7 and 9 on rows 253 and
			// 254.
			torino.SetFieldMap(8, 254);
			field[254, 7] = field[253, 7] = field[254, 9] = field[253, 9] = BlockTile.WallTile;
			Assert.False(fixture.StepUntil(() => torino.Position.X != 8, 60));

			// On him: the field starts at x 176 and the view's top row 237 at y 0, 32 px a cell.
			int x = 176 + 8 * 32 + 16, y = (254 - 237) * 32 + 16;
			// The held point works out to (448, 560): 176 + 8 * 32 + 16 across, and (254 - 237) *
			// 32 + 16 down.
			fixture.MouseState = new MouseState(x, y, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
			fixture.Step(9);
			fixture.Point(x, y);

			// The blocks beside him fade out; the floor stays.
			Assert.Equal(0, field[254, 7] + field[253, 7] + field[254, 9] + field[253, 9]);
			// Row 255 under Torino must keep its block.
			Assert.NotEqual(0, field[255, 8]);
			Assert.True(fixture.StepUntil(() => Math.Abs(torino.Position.X - 8) > 1, 120));
		}

		[Fact]
		public void TheTrialPlaysStageIndex1TwiceWithItsResultsThenEndsAtTheTotalResult()
		{
			OpenDifficultySelect();
			var gameplay = StartGame();

			for (int round = 1; round <= 2; round++)
			{
				Assert.Equal(1, gameplay.stageManager.CurrentStageNo);
				Assert.Equal(round, gameplay.Round);
				ClearStage(gameplay);
				fixture.Click(400, 300);
				fixture.Click(400, 300);
				if (round == 1)
					fixture.Click(400, 300); // during the closing iris: not one more stage
				Assert.True(fixture.StepUntil(() => !fixture.Screens.Any(s => s is StageResultScreen), 60));
			}

			Assert.True(fixture.StepUntil(() => Only<TotalResultScreen>(), 180));
			// After two rounds the game is still on stage index 1, at round 2.
			Assert.Equal((1, 2), (gameplay.stageManager.CurrentStageNo, gameplay.Round));
			Assert.Equal(gameplay.ScoreManager.Score, GameFixture.Field<int>(fixture.Screens[0], "totalScore"));
		}

		/// <summary>Clicks a key of the name entry's on-screen keyboard (rows of 16 panels of 40 px from (64, 180)).</summary>
		private void Type(char c)
		{
			// The offset from space gives the row (offset / 16) and the column (offset % 16), and
			// 20 px more reaches a panel's centre. For example, 'S' is offset 51: row 3, column 3,
			// clicked at (204, 320).
			int i = (c - ' ') / 16, j = (c - ' ') % 16;
			fixture.Click(84 + 40 * j, 200 + 40 * i);
		}

		[Fact]
		public void ARankedScoreIsNamedOnTheKeyboardThenShownInTheRankingWhoseBackLeadsToTheTitle()
		{
			var ranking = fixture.Game.GameProfile.Ranking;
			// The place the score takes on Hard is kept so the new entry can be read back from it.
			ranking.CheckRankIn(Difficulty.Hard, 77777, out _, out int place);
			fixture.Game.ScreenManager.RemoveScreen(fixture.Screens.Single());
			fixture.Game.ScreenManager.AddScreen(new TotalResultScreen(Difficulty.Hard, 77777, "NNN"));
			fixture.Step(70);
			fixture.Click(400, 300);
			Assert.True(fixture.StepUntil(() => Only<NameEntryScreen>(), 180));
			fixture.Step(40);

			foreach (char c in "Sky-Light 9")
				Type(c);
			fixture.Click(684, 400);
			Type('!');
			fixture.Click(400, 510);

			Assert.True(fixture.StepUntil(() => Only<RankingScreen>(), 120));
			ranking.GetScoreData(Difficulty.Hard, place, out string name, out int score, out _);
			// The eleven typed characters, the click at (684, 400) and '!' must end as this
			// ten-character name.
			Assert.Equal(("Sky-Light!", 77777), (name, score));

			var tab = typeof(RankingScreen).GetNestedType("DifficultyTab", BindingFlags.NonPublic).GetProperty("CurrentDifficulty");
			Assert.Equal(Difficulty.Hard, tab.GetValue(null));
			fixture.Step(30);
			fixture.Click(695, 548);
			Assert.True(fixture.StepUntil(() => Only<TitleScreen>(), 120));
		}

		[Fact]
		public void GameOverWhenTorinoIsLostWithNoLivesLeftEndsAtTheTotalResult()
		{
			OpenDifficultySelect();
			var gameplay = StartGame();
			var torino = gameplay.actorManager.Torino;

			gameplay.ScoreManager.Left = 0;
			// An actor is placed on Torino's cell, with his x rounded to a column; he has no lives
			// left because Left is 0.
			gameplay.actorManager.AddActor(ActorClass.Toge).SetFieldMap((int)Math.Round(torino.Position.X), (int)torino.Position.Y);
			Assert.True(fixture.StepUntil(() => torino.IsLose, 30));

			Assert.True(fixture.StepUntil(() => Only<TotalResultScreen>(), 360));
		}
	}
}
