using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Valnebex.Xna.Toolkit.Utilities;
using Skylight.Audio;
using Skylight.Gameplay.Actors;

namespace Skylight.Gameplay
{
	/// <summary>
	/// The stage 5 boss: a serpent whose head leads its body and tail along a figure-eight over the
	/// field view. Torino scores by touching the head or the tail, once per touch.
	/// </summary>
	class Boss
	{
		const int BodySegments = 10;
		// Path phase (radians) between two segments.
		const float SegmentGap = 0.1f;

		Torino torino;
		ScoreManager scoreManager;
		GameplayManager gameplayManager;
		Texture2D texHead, texBody, texTail;

		float phase;
		float speed;
		bool touchingHead, touchingTail;

		public Boss(Torino torino, ScoreManager scoreManager, GameplayManager gameplayManager)
		{
			this.torino = torino;
			this.scoreManager = scoreManager;
			this.gameplayManager = gameplayManager;

			var content = GlobalContentManager.GetContentManager("Gameplay");
			texHead = content.Load<Texture2D>("Boss/Head");
			texBody = content.Load<Texture2D>("Boss/Body");
			texTail = content.Load<Texture2D>("Boss/Tail");
			Reset();
		}

		public void Reset()
		{
			// The head starts at the centre of the view, moving right.
			phase = 0;
			// One lap takes about 16 s on Normal, 10.5 s on Expert.
			speed = 0.4f + 0.1f * (int)gameplayManager.Difficulty;
			touchingHead = false;
			touchingTail = false;
		}

		public void Update(GameTime gameTime)
		{
			phase += speed * (float)gameTime.ElapsedGameTime.TotalSeconds;

			// Torino's collision box in field-local pixels, as Actor.DrawCollisionBounds places it.
			Rectangle hit = torino.CollisionBounds;
			Vector2 pos = torino.Field.FieldMapToScreen(torino.Position);
			hit.Offset((int)pos.X, (int)pos.Y);

			if (BeginsTouch(ref touchingHead, PartBounds(0, texHead), hit))
			{
				scoreManager.NotifyHitBossHead();
				Singleton<AudioPlayer>.Instance.Play(SoundEffect.HitBoss);
				Singleton<AudioPlayer>.Instance.Play(SoundEffect.BossHowling);
			}
			if (BeginsTouch(ref touchingTail, PartBounds(BodySegments + 1, texTail), hit))
			{
				scoreManager.NotifyHitBossTail();
				Singleton<AudioPlayer>.Instance.Play(SoundEffect.HitBoss);
			}
		}

		public void Draw(GameTime gameTime)
		{
			// Inside the field viewport: coordinates are field-local pixels.
			var sb = DrawManager.Instance.SpriteBatch;
			sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
			DrawPart(sb, BodySegments + 1, texTail);
			for (int i = BodySegments; i > 0; i--)
			{
				DrawPart(sb, i, texBody);
			}
			DrawPart(sb, 0, texHead);
			sb.End();
		}

		// A touch scores only on the frame it starts.
		static bool BeginsTouch(ref bool touching, Rectangle part, Rectangle hit)
		{
			bool wasTouching = touching;
			touching = part.Intersects(hit);
			return touching && !wasTouching;
		}

		// Centre of segment i (0 = head) on a 1:2 Lissajous figure spanning x 56..456, y 100..500.
		Vector2 PathPoint(int segment)
		{
			float a = phase - segment * SegmentGap;
			return new Vector2(256 + 200 * (float)Math.Sin(a), 300 + 200 * (float)Math.Sin(2 * a));
		}

		Rectangle PartBounds(int segment, Texture2D texture)
		{
			Vector2 c = PathPoint(segment);
			return new Rectangle((int)c.X - texture.Width / 2, (int)c.Y - texture.Height / 2, texture.Width, texture.Height);
		}

		void DrawPart(SpriteBatch sb, int segment, Texture2D texture)
		{
			Rectangle bounds = PartBounds(segment, texture);
			sb.Draw(texture, new Vector2(bounds.X, bounds.Y), Color.White);
		}
	}
}
