/*
 * Loads the stage table for one difficulty from the content archive and tracks the current stage
 * and pattern. As the field view moves up one row, NextLine fills the new row with entries from
 * the current stage's appearance lists. Entries keyed "Block" become wall tiles first. Every other
 * key is parsed as an actor class and spawned into a column that is still empty. Entries that are
 * not fixed get a random column from RandomManager, chosen for the area they name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Skylight.Gameplay.Actors;
using Skylight.Runtime;

namespace Skylight.Gameplay
{
	/// <summary>
	/// ゲームプレイ中のステージを管理します。
	/// </summary>
	internal class StageManager
	{
		/// <summary>
		/// ゲーム中の総ステージ数です。
		/// </summary>
		public const int MaxStages = 7;

		/// <summary>
		/// ボスステージ番号です。
		/// </summary>
		public const int BossStage = 5;

		/// <summary>
		/// 各ステージ中のフィールドパターンの総数です。
		/// </summary>
		public const int MaxPatterns = 3;

		private StageDataSet stageData;
		private StageData currentStage;
		private ActorManager actorManager;

		/// <summary>
		/// 現在のステージを踏破するのに必要な総ライン数を取得します。
		/// </summary>
		public int TotalLines { get { return currentStage.TotalLines; } }
		
		/// <summary>
		/// 現在のステージの制限時間 (秒) を取得します。
		/// </summary>
		public int LimitTime { get { return currentStage.LimitTime; } }

		/// <summary>
		/// 現在のステージ番号 (0 開始) を取得します。
		/// </summary>
		public int CurrentStageNo { get; private set; }

		/// <summary>
		/// 現在のステージがボスステージであるかどうかを取得します。
		/// </summary>
		public bool IsBossStage { get { return CurrentStageNo == BossStage; } }

		/// <summary>
		/// <see cref="StageManager" /> クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="difficulty">ゲームの難易度を指定します。</param>
		/// <param name="actorManager"><see cref="ActorManager" /> のインスタンスを指定します。</param>
		public StageManager(Difficulty difficulty, ActorManager actorManager)
		{
			this.actorManager = actorManager;

			// The file name is the difficulty's enum name, for example
			// "content/gameplay/stages/<Difficulty>.dat".
			using (var reader = new BinaryReader(GlobalContentManager.Archive.OpenStream("content/gameplay/stages/" + difficulty.ToString() + ".dat")))
				stageData = new StageDataSet(reader);
			// Starts at stage 0, pattern 0, so TotalLines and LimitTime can be read right after
			// construction.
			this.SetStage(0, 0);
		}

		/// <summary>
		/// ステージ情報を設定します。
		/// </summary>
		/// <param name="stageNo">ステージ番号を指定します。</param>
		/// <param name="patternNo">パターン番号を指定します。</param>
		public void SetStage(int stageNo, int patternNo)
		{
			this.CurrentStageNo = stageNo;
			this.currentStage = this.stageData[stageNo, patternNo];
		}

		/// <summary>
		/// 指定したフィールドを次のラインに移行させます。
		/// </summary>
		/// <param name="field">更新する <see cref="Skylight.Gameplay.Field" /> のインスタンスを指定します。</param>
		public void NextLine(Field field)
		{
			// The new row is the one just above the current view top. At ViewTop 0 there is no row
			// above it, so nothing is added.
			int newLine = field.ViewTop - 1;
			if (newLine < 0) return;
			int bottomUpLine = Field.ViewStartRow - field.ViewTop;

			// Blocks are placed before actors, so the empty-tile check in NextLineActor sees the
			// walls added on this same row.
			this.NextLineBlock(field, newLine, bottomUpLine);
			this.NextLineActor(field, newLine, bottomUpLine);
		}

		private void NextLineBlock(Field field, int newLine, int bottomUpLine)
		{
			var blockAppearances = this.currentStage.Appearances.Where(x => x.Key == "Block");
			foreach (var blockAppearance in blockAppearances)
			{
				var query = blockAppearance.Value.Where(x => x.Location.Y == newLine);
				foreach (var appearance in query)
				{
					int x = appearance.Location.X;
					if (appearance.Area != AppearanceArea.Fixed)
					{
						x = this.GetAppearancePositionX(appearance.Area);
						if (x < 0) continue;
					}

					// Walls overwrite the tile, so two block entries that land on the same column
					// leave one wall.
					field[newLine, x] = BlockTile.WallTile;
				}
			}
		}

		private void NextLineActor(Field field, int newLine, int bottomUpLine)
		{
			// Columns filled on this row, so each column gets at most one actor even when random
			// picks collide.
			List<int> usedColumns = new List<int>();
			var ActorAppearances = this.currentStage.Appearances.Where(x => x.Key != "Block");
			foreach (var ActorAppearance in ActorAppearances)
			{
				var query = ActorAppearance.Value.Where(x => x.Location.Y == newLine);
				foreach (var appearance in query)
				{
					int x = appearance.Location.X;
					if (appearance.Area != AppearanceArea.Fixed)
					{
						x = this.GetAppearancePositionX(appearance.Area);
						if (x < 0) continue;
					}

					if (field[newLine, x] == BlockTile.None && !usedColumns.Contains(x))
					{
						// The key must match an ActorClass name, ignoring case. An unknown key
						// makes Enum.Parse throw.
						ActorClass type = (ActorClass)Enum.Parse(typeof(ActorClass), ActorAppearance.Key, true);
						Actor actor = this.actorManager.AddActor(type);
						actor.SetFieldMap(x, newLine);
						usedColumns.Add(x);
					}
				}
			}
		}

		/// <summary>
		/// Picks a random column for an area. Left gives 0–4, Center gives 5–10 (5 plus Next(6),
		/// which is 0–5), and Right gives 11–15. Side picks Left or Right with equal chance, and
		/// All gives any column below Field.Columns. Any other area, Fixed included, returns -1,
		/// and callers skip that entry.
		/// </summary>
		private int GetAppearancePositionX(AppearanceArea area)
		{
			var random = RandomManager.Random;
			int ret = -1;
			switch (area)
			{
				case AppearanceArea.Left: /* 左側 */ ret = random.Next(5); break;
				case AppearanceArea.Center: /* 中央 */ ret = 5 + random.Next(6); break;
				case AppearanceArea.Right: /* 右側 */ ret = 11 + random.Next(5); break;
				case AppearanceArea.Side: /* 左右両側 */ if (random.Next(2) == 0) ret = random.Next(5); else ret = 11 + random.Next(5); break; /* 左右どちらか */
				case AppearanceArea.All: /* 全域 */ ret = random.Next(Field.Columns); break;
			}

			return ret;
		}
	}
}
