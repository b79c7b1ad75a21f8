using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Skylight.Gameplay
{
	/// <summary>
	/// The status panel left of the field: score (counted up), hiscore, eggs left, lines remaining,
	/// time left, round and stage.
	/// </summary>
	class ScoreBoard
	{
		// Rows of the ScoreBoard/Labels sheet, LabelHeight px each.
		enum Label { Score, Hiscore, Left, Lines, Time, Round, Stage }

		const int LabelHeight = 16;
		const int MarginLeft = 8, MarginRight = 168;

		GameplayManager gameplayManager;
		SpriteFont font;
		Texture2D texLabels;
		float scoreScale;

		int score;
		int shownScore;

		public ScoreBoard(GameplayManager gameplayManager)
		{
			// ScoreManager does not exist yet here; it is read in Draw.
			this.gameplayManager = gameplayManager;

			var content = GlobalContentManager.GetContentManager("Gameplay");
			font = content.Load<SpriteFont>("ScoreBoard/ScoreDigit");
			texLabels = content.Load<Texture2D>("ScoreBoard/Labels");
			// Eight digits must fit the 160 px between the margins.
			scoreScale = Math.Min(1.0f, (MarginRight - MarginLeft) / font.MeasureString("00000000").X);
		}

		public void AddScore(int scoreToAdd)
		{
			score = Math.Min(score + scoreToAdd, ScoreManager.MaxScore);
		}

		public void Reset()
		{
			score = 0;
			shownScore = 0;
		}

		public void Update(GameTime gameTime)
		{
			// Closes an eighth of the gap every 1/60 s, at least one point per frame.
			if (shownScore < score)
			{
				float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
				shownScore += Math.Max(1, (int)((score - shownScore) * Math.Min(1.0f, dt * 7.5f)));
				shownScore = Math.Min(shownScore, score);
			}
		}

		public void Draw(GameTime gameTime)
		{
			var drawManager = DrawManager.Instance;
			var sb = drawManager.SpriteBatch;
			var sm = gameplayManager.ScoreManager;
			var time = gameplayManager.PlayTime;
			float y = 16;

			sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
			drawManager.FillRectangle(new Rectangle(0, 0, 176, 600), new Color(0, 0, 0, 0.4f));

			DrawItem(sb, Label.Score, shownScore.ToString("D8"), scoreScale, Color.White, ref y);
			DrawItem(sb, Label.Hiscore, Math.Max(sm.Hiscore, shownScore).ToString("D8"), scoreScale, Color.Yellow, ref y);
			y += 16;
			DrawItem(sb, Label.Left, sm.Left.ToString(), 1.0f, Color.White, ref y);
			DrawItem(sb, Label.Lines, sm.RemainingLine.ToString(), 1.0f, Color.White, ref y);
			DrawItem(sb, Label.Time, string.Format("{0:00}:{1:00}", (int)time.TotalMinutes, time.Seconds), 1.0f,
				time.TotalSeconds < 60 ? Color.Red : Color.White, ref y);
			y += 16;
			DrawItem(sb, Label.Round, gameplayManager.Round.ToString(), 1.0f, Color.White, ref y);
			DrawItem(sb, Label.Stage, (gameplayManager.stageManager.CurrentStageNo + 1).ToString(), 1.0f, Color.White, ref y);
			sb.End();
		}

		// Label at the left margin, the value right-aligned under it.
		void DrawItem(SpriteBatch sb, Label label, string text, float scale, Color color, ref float y)
		{
			sb.Draw(texLabels, new Vector2(MarginLeft, y), new Rectangle(0, (int)label * LabelHeight, texLabels.Width, LabelHeight), Color.White);
			y += LabelHeight + 2;
			float width = font.MeasureString(text).X * scale;
			sb.DrawString(font, text, new Vector2(MarginRight - width, y), color, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
			y += font.LineSpacing * scale + 10;
		}
	}
}
