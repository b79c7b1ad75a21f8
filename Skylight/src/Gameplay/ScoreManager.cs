/*
 * Keeps the score, lives and step statistics for a run, and turns them into end-of-stage bonuses
 * and ranks. Gameplay code reports events through the Notify methods, and step changes go to an
 * internal StepCounter. That counter's NewStepUp event calls back into stepCounter_NewStepUp to
 * award step points. Each award passes through AddScore, which updates both the clamped Score and
 * the ScoreBoard, and most awards also show a popup at Torino's screen position. Reset starts a
 * whole run, while ResetForNewStage keeps score, lives and total steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Skylight.Gameplay.Actors;
using Microsoft.Xna.Framework;
using System.Diagnostics;

namespace Skylight.Gameplay
{
	/// <summary>
	/// スコア管理クラス。
	/// </summary>
	class ScoreManager
	{
		public const int MaxScore = 99999999;
		public const int MaxLeft = 99;
		public const int MaxSteps = 999;
		public static readonly int[] StepUpScoreTable = new int[] { 10, 15, 20 };

		public const int InitialLeft = 3;
		public const int EggScore = 500;

		/// <summary>
		/// ステップボーナス時の色変わり
		/// </summary>
		static readonly Color[] StepBonusColorTable =
		{
			Color.White,
			Color.RoyalBlue,
			Color.Violet,
			Color.Yellow,
			Color.Lime,
			Color.Purple,
			Color.Red
		};

		GameplayManager gameplayManager;
		ScoreBoard scoreBoard;

		StepCounter stepCounter = new StepCounter(0);
		int totalSteps;

		public bool IsNoMiss { get; private set; }

		public int Hiscore { get; private set; }

		int score;
		public int Score
		{
			get { return score; }
			// Values above MaxScore are clamped to 99999999 on every write, including the += in
			// AddScore.
			private set
			{
				score = value;
				if (score > MaxScore)
				{
					score = MaxScore;
				}
			}
		}

		int left;
		public int Left
		{
			get { return left; }
			set
			{
				left = value;
				if (left > MaxLeft)
				{
					left = MaxLeft;
				}
			}
		}

		public int TotalSteps
		{
			get { return totalSteps; }
		}

		public int CurrentSteps
		{
			get { return stepCounter.TotalSteps; }
		}

		public int RemainingLine
		{
			get
			{
				// With 100 total lines and the step record at 120, this gives -20, which is
				// reported as 0.
				int remaining = gameplayManager.stageManager.TotalLines - CurrentSteps;
				if (remaining >= 0)
				{
					return remaining;
				}
				return 0;
			}
		}

		public int usedBlockCount;
		public int maxStepCombo;

		Dictionary<string, int> rankCountTable = new Dictionary<string, int>();

		public ScoreManager(GameplayManager gameplayManager, ScoreBoard scoreBoard)
		{
			this.gameplayManager = gameplayManager;
			this.scoreBoard = scoreBoard;
			stepCounter.NewStepUp += new EventHandler(stepCounter_NewStepUp);

			rankCountTable.Add("SSS", 0);
			rankCountTable.Add("SS", 0);
			rankCountTable.Add("S", 0);
			rankCountTable.Add("A", 0);
			rankCountTable.Add("B", 0);
			rankCountTable.Add("C", 0);
			rankCountTable.Add("D", 0);

			Reset();
		}

		void stepCounter_ComboStepFinished(object sender, EventArgs e)
		{
			int continuousSteps = stepCounter.ContinuousSteps;
			if (maxStepCombo < continuousSteps)
			{
				maxStepCombo = continuousSteps;
			}
		}

		void stepCounter_NewStepUp(object sender, EventArgs e)
		{
			// For the third continuous new step on a difficulty whose value is 1, the bonus is 3 *
			// 15 = 45 and the colour index is (3 - 1) % 7 = 2, which is Violet. The colours repeat
			// every seven steps.
			int bonusIndex = (stepCounter.ContinuousSteps - 1) % StepBonusColorTable.Length;
			int scoreToAdd = stepCounter.ContinuousSteps * StepUpScoreTable[(int)gameplayManager.Difficulty];

			AddScore(scoreToAdd);
			ShowIndicator(scoreToAdd, StepBonusColorTable[bonusIndex]);
			totalSteps++;

			int continuousSteps = stepCounter.ContinuousSteps;
			if (maxStepCombo < continuousSteps)
			{
				maxStepCombo = continuousSteps;
			}
		}

		public void Reset()
		{
			RankingData rankingData = SkylightGame.Instance.GameProfile.Ranking;

			Hiscore = rankingData.GetHighScore(gameplayManager.Difficulty);
			Score = 0;
			Left = InitialLeft;
			IsNoMiss = true;
			// Both resets start the step counter at step 1, so the first Up reaches step 2 and
			// counts as a new record.
			stepCounter.Reset(1);
			usedBlockCount = 0;
			maxStepCombo = 0;
			totalSteps = 0;

			rankCountTable["SSS"] = 0;
			rankCountTable["SS"] = 0;
			rankCountTable["S"] = 0;
			rankCountTable["A"] = 0;
			rankCountTable["B"] = 0;
			rankCountTable["C"] = 0;
			rankCountTable["D"] = 0;
		}

		public void ResetForNewStage()
		{
			IsNoMiss = true;
			stepCounter.Reset(1);
			usedBlockCount = 0;
			maxStepCombo = 0;
		}

		private void AddScore(int scoreToAdd)
		{
			Score += scoreToAdd;
			scoreBoard.AddScore(scoreToAdd);
		}

		public void AddRank(string rank)
		{
			rankCountTable[rank]++;
		}

		public string GetTotalRank()
		{
			string[] scorePriority = new string[] { "D", "C", "B", "A", "S", "SS", "SSS" };

			int priorityIndex = 0;	//D
			int rankTotal = 0;

			foreach (var item in rankCountTable)
			{
				rankTotal += item.Value;
			}

			// There are seven rank names, so fewer than seven recorded ranks returns "NNN" instead
			// of a grade.
			if (rankTotal < rankCountTable.Count)
			{
				return "NNN";
			}

			// Walks upward from D, weighting each count by its position (D is 1, SSS is 7). It
			// moves to a higher rank when that rank's weighted value is above 1 and at least the
			// current choice's. For counts B 2, A 3, S 2: B gives 6 against 0, A gives 12 against
			// 6, and S gives 10 against 12 and is passed over, so the result is "A".
			for (int i = 1; i < scorePriority.Length; i++)
			{
				int LowerScore = rankCountTable[scorePriority[priorityIndex]] * (priorityIndex + 1);
				int UpperScore = rankCountTable[scorePriority[i]] * (i + 1);

				if (UpperScore > 1 && LowerScore <= UpperScore)
				{
					priorityIndex = i;
				}
			}

			return scorePriority[priorityIndex];
		}

		public void SetLeftImmediately(int left)
		{
			Left = left;
		}

		public void NotifyStepUp()
		{
			stepCounter.Up();
		}

		public void NotifyStepDown()
		{
			stepCounter.Down();
		}

		public void NotifyReborn(int baseLine)
		{
			stepCounter.Reset(baseLine);
		}

		public void NotifyGetAEgg()
		{
			Left++;
			ShowIndicator(EggScore, Color.Red);
			AddScore(EggScore);
		}

		public void NotifyGetAStar100()
		{
			ShowIndicator(100, Color.Yellow);
			AddScore(100);
		}

		public void NotifyGetAStar300()
		{
			ShowIndicator(300, Color.Yellow);
			AddScore(300);
		}

		public void NotifyHitBossTail()
		{
			ShowIndicator(100, Color.Yellow);
			AddScore(100);
		}

		public void NotifyHitBossHead()
		{
			ShowIndicator(1000, Color.Yellow);
			AddScore(1000);
		}

		private void ShowIndicator(int number, Color color)
		{
			Torino torino = gameplayManager.actorManager.Torino;
			// The half-tile offset aims at the centre of Torino's cell; the point is then mapped
			// to field screen coordinates and shifted by the field's position.
			gameplayManager.ScoreIndicator.Show(torino.Field.FieldMapToScreen(torino.Position + new Vector2(0.5f, 0.5f)) + torino.Field.Position, number, color);
		}

		private void DecLeft()
		{
			// Any death clears the no-miss flag for the stage, and lives never go below 0.
			IsNoMiss = false;
			Left--;
			if (Left < 0)
			{
				Left = 0;
			}
		}

		public void NotifyDead()
		{
			DecLeft();
		}

		public void NotifyBlockDropped()
		{
			usedBlockCount++;
		}

		public void AddResultScore()
		{
			AddScore(CalcTotalBonus());
		}

		public int CalcTotalBonus()
		{
			int result = 0;
			result += CalcBlockBonus();
			result += CalcTimeBonus();
			result += CalcStepComboBonus();
			result += CalcLeftBonus();
			result += CalcNoMissBonus();
			return result;
		}

		public string EvaluateRank(int bonus)
		{
			if (bonus >= 35000)
			{
				return "SSS";
			}
			if (bonus >= 25000)
			{
				return "SS";
			}
			if (bonus >= 15000)
			{
				return "S";
			}
			if (bonus >= 10000)
			{
				return "A";
			}
			if (bonus >= 5000)
			{
				return "B";
			}
			if (bonus >= 2500)
			{
				return "C";
			}
			return "D";
		}

		public int CalcBlockBonus()
		{
			if (Left == 0)
			{
				return 0;
			}
			// Each dropped block costs 100 from 10000, so 37 blocks give 6300 and 100 or more give
			// 0. With no lives left the bonus is 0.
			int result = 10000 - usedBlockCount * 100;
			if (result >= 0)
			{
				return result;
			}
			return 0;
		}

		public int CalcTimeBonus()
		{
			if (Left == 0)
			{
				return 0;
			}
			int time = (int)gameplayManager.PlayTime.TotalSeconds;
			int limitTime = gameplayManager.stageManager.LimitTime;
			if (limitTime <= 0)
			{
				return 0;
			}
			else
			{
				// Uses integer maths: 90 seconds of play against a 180-second limit gives 90 *
				// 10000 / 180 = 5000.
				return time * 10000 / limitTime;
			}
		}

		public int CalcStepComboBonus()
		{
			int basePoint = 0;
			switch (gameplayManager.Difficulty)
			{
				case Difficulty.Normal: 
				default:
					basePoint = 10000;
					break;
				case Difficulty.Hard: 
					basePoint = 20000;
					break;
				case Difficulty.Expert: 
					basePoint = 30000;
					break;
			}
			if (maxStepCombo == 0)
			{
				return 0;
			}
			// On Normal with a best combo of 19 and 100 total lines, this gives 10000 * 20 / 100 =
			// 2000.
			return basePoint * (maxStepCombo + 1) / gameplayManager.stageManager.TotalLines;
		}

		public int CalcLeftBonus()
		{
			switch (gameplayManager.Difficulty)
			{
				case Difficulty.Normal:
					return Left * 100;

				case Difficulty.Hard:
					return Left * 150;

				case Difficulty.Expert:
					return Left * 200;
			}
			// Difficulty values not listed above earn no bonus for remaining lives.
			return 0;
		}

		public int CalcNoMissBonus()
		{
			if (!IsNoMiss)
			{
				return 0;
			}
			return 10000;
		}

		[Conditional("DEBUG")]
		public void DrawDebugInfo(SpriteBatch sb, SpriteFont font, Vector2 pos, Difficulty difficulty)
		{
			sb.DrawString(font, string.Format("Difficulty:{0}", difficulty.ToString()), pos, Color.White);
			pos.Y += 20;
			sb.DrawString(font, string.Format("combo:{0}", maxStepCombo), pos, Color.White);
			pos.Y += 20;
			sb.DrawString(font, string.Format("blocks:{0}", usedBlockCount), pos, Color.White);
		}
	}
}
