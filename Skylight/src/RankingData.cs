/*
 * Holds a ten-entry high-score table for each of the three difficulties, with index 0 as the top
 * score. The constructor creates the entries and Reset overwrites them from content assets.
 * CheckRankIn finds where a score belongs, InsertScoreData places it, and Write and Read store all
 * 30 entries in a fixed order.
 */
using System;
using System.Collections.Generic;
using Skylight.Gameplay;
using Microsoft.Xna.Framework.Content;
using System.IO;

namespace Skylight
{
	/// <summary>
	/// ランキングのデータ。
	/// </summary>
	class RankingData
	{
		public const int MaxRecords = 10;

		class ScoreData
		{
			public int Score = 0;
			public string Name = "";
			public string Rank = "-";

			public ScoreData() 
			{
			}

			public ScoreData(string name, string rank, int score)
			{
				Name = name;
				Rank = rank;
				Score = score;
			}

			public void Write(BinaryWriter writer)
			{
				writer.Write(Name);
				writer.Write(Rank);
				writer.Write(Score);
			}

			public void Read(BinaryReader reader)
			{
				Name = reader.ReadString();
				Rank = reader.ReadString();
				Score = reader.ReadInt32();
			}
		}

		Dictionary<Difficulty, List<ScoreData>> ranking = new Dictionary<Difficulty, List<ScoreData>>();

		public RankingData()
		{
			ranking.Add(Difficulty.Normal, new List<ScoreData>());
			ranking.Add(Difficulty.Hard, new List<ScoreData>());
			ranking.Add(Difficulty.Expert, new List<ScoreData>());

			for (int i = 0; i < MaxRecords; i++)
			{
				ranking[Difficulty.Normal].Add(new ScoreData());
				ranking[Difficulty.Hard].Add(new ScoreData());
				ranking[Difficulty.Expert].Add(new ScoreData());
			}
			Reset();
		}

		public void Reset()
		{
			LoadInitialRanking(Difficulty.Normal);
			LoadInitialRanking(Difficulty.Hard);
			LoadInitialRanking(Difficulty.Expert);
		}

		private void LoadInitialRanking(Difficulty difficulty)
		{
			ContentManager content = GlobalContentManager.GetContentManager("Gameplay");
			string[] initialRanking = content.Load<string[]>("InitialRanking" + difficulty.ToString());
			for (int i = 0; i < MaxRecords; i++)
			{
				// Each asset line is split on commas into name, rank and score. The asset needs at
				// least ten lines, and int.Parse throws if the score field is not a number.
				string[] fields = initialRanking[i].Split(',');
				ScoreData data = ranking[difficulty][i];
				data.Name = fields[0].Trim();
				data.Rank = fields[1].Trim();
				data.Score = int.Parse(fields[2].Trim());
			}
		}

		/// <summary>
		/// 指定した順位のスコアデータを取得する。
		/// </summary>
		public void GetScoreData(Difficulty difficulty, int rankingNumber, out string name, out int score, out string rank)
		{
			ScoreData data = ranking[difficulty][rankingNumber];
			name = data.Name;
			score = data.Score;
			rank = data.Rank;
		}

		public void InsertScoreData(Difficulty difficulty, int rankingNumber, string name, int score, string rank)
		{
			List<ScoreData> list = ranking[difficulty];
			list.Insert(rankingNumber, new ScoreData(name, rank, score));
			// Dropping the last entry after the insert keeps each list at ten entries.
			list.RemoveAt(list.Count - 1);
		}

		public int GetHighScore(Difficulty difficulty)
		{
			return ranking[difficulty][0].Score;
		}

		/// <summary>
		/// 指定したスコアでランクインできるかどうか
		/// </summary>
		public bool CheckRankIn(Difficulty difficulty, int score, out bool isNewRecord, out int rankingNumber)
		{
			var list = ranking[difficulty];
			rankingNumber = -1;
			isNewRecord = false;

			if (score > list[0].Score)
			{
				isNewRecord = true;
				rankingNumber = 0;
				return true;
			}
			else
			{
				// The scan relies on the list being sorted highest first and takes the first entry
				// the score equals or beats, so a tie ranks above the stored entry. With stored
				// scores 5000, 4000, 3000, a score of 4000 gets index 1. A score below all ten
				// returns false with rankingNumber -1.
				for (int i = 0; i < MaxRecords; i++)
				{
					if (score >= list[i].Score)
					{
						rankingNumber = i;
						return true;
					}
				}
			}

			return false;
		}

		#region 書き込み・読み込み
		public void Write(BinaryWriter writer)
		{
			foreach (var data in ranking[Difficulty.Normal])
			{
				data.Write(writer);
			}
			foreach (var data in ranking[Difficulty.Hard])
			{
				data.Write(writer);
			}
			foreach (var data in ranking[Difficulty.Expert])
			{
				data.Write(writer);
			}
		}

		public void Read(BinaryReader reader)
		{
			// Read overwrites the existing entries in Normal, Hard, Expert order, ten each,
			// matching Write. Data written in another order or count will not read back correctly.
			for (int i = 0; i < MaxRecords; i++)
			{
				ranking[Difficulty.Normal][i].Read(reader);
			}
			for (int i = 0; i < MaxRecords; i++)
			{
				ranking[Difficulty.Hard][i].Read(reader);
			}
			for (int i = 0; i < MaxRecords; i++)
			{
				ranking[Difficulty.Expert][i].Read(reader);
			}
		}
		#endregion
	}
}
