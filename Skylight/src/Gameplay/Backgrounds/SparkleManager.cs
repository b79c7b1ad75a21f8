using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Valnebex.Xna.Extensions;

namespace Skylight.Gameplay.Backgrounds
{
    /// <summary>
    /// Twinkling stars at random points of an area: each swells and fades over its lifetime, then
    /// reappears somewhere else. Drawn additively in its own batch.
    /// </summary>
    internal class SparkleManager
    {
        private class Sparkle
        {
            public Vector2 Position;
            public float Age, Lifetime, Scale, Rotation;
        }

        private Texture2D texture;
        private Rectangle area;
        private Sparkle[] sparkles;

        public Color RgbColor { get; set; }

        public SparkleManager(int count, Rectangle area)
        {
            // The spark cell of the gameplay particle sheet, as BrokenBlockPieceEmitter uses it.
            texture = GlobalContentManager.GetContentManager("Gameplay").Load<Texture2D>("Particles/Particles");
            this.area = area;
            RgbColor = Color.White;

            sparkles = new Sparkle[count];
            for (int i = 0; i < count; i++)
            {
                sparkles[i] = new Sparkle();
                Respawn(sparkles[i]);
                // Start part way through so they do not all twinkle in step.
                sparkles[i].Age = (float)RandomManager.Random.NextDouble() * sparkles[i].Lifetime;
            }
        }

        private void Respawn(Sparkle sparkle)
        {
            Random rnd = RandomManager.Random;
            sparkle.Position = new Vector2(rnd.Next(area.Left, area.Right), rnd.Next(area.Top, area.Bottom));
            sparkle.Age = 0;
            sparkle.Lifetime = (float)rnd.RandomBetween(1.0, 3.0);
            sparkle.Scale = (float)rnd.RandomBetween(0.3, 1.0);
            sparkle.Rotation = (float)rnd.NextDouble() * MathHelper.TwoPi;
        }

        public void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            foreach (var sparkle in sparkles)
            {
                sparkle.Age += dt;
                sparkle.Rotation += dt;
                if (sparkle.Age >= sparkle.Lifetime)
                    Respawn(sparkle);
            }
        }

        public void Draw()
        {
            var sb = DrawManager.Instance.SpriteBatch;
            var origin = new Vector2(16, 16);

            sb.Begin(SpriteSortMode.Deferred, BlendState.Additive);
            foreach (var sparkle in sparkles)
            {
                // 0 -> 1 -> 0 over the lifetime drives both size and brightness.
                float v = (float)Math.Sin(sparkle.Age / sparkle.Lifetime * MathHelper.Pi);
                sb.Draw(texture, sparkle.Position, new Rectangle(0, 0, 32, 32), RgbColor * v,
                    sparkle.Rotation, origin, sparkle.Scale * v, SpriteEffects.None, 0);
            }
            sb.End();
        }
    }
}
