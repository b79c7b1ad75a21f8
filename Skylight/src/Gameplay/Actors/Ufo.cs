using System;
using Microsoft.Xna.Framework;
using Skylight.Runtime;
using Skylight.Audio;

namespace Skylight.Gameplay.Actors
{
    /// <summary>
    /// Flies to and fro along its row, turning at blocks and at the field's edges.
    /// </summary>
    class Ufo : Enemy
    {
        private const float MoveSpeed = 2.0f;

        private int direction;

        public Ufo()
            : base(ActorClass.Ufo)
        { }

        /// <inheritdoc />
        public override void SetFieldMap(int x, int y)
        {
            base.SetFieldMap(x, y);
            // Heads for the wider side of the field first.
            direction = x < Field.Columns / 2 ? 1 : -1;
        }

        /// <inheritdoc />
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            float next = position.X + direction * MoveSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            // The column tested is the one it is entering: rounded up going right, down going left.
            if (CanMove(direction > 0 ? (float)Math.Ceiling(next) : next, position.Y))
            {
                position.X = next;
            }
            else
            {
                direction = -direction;
            }

            if (CheckHitTorino())
            {
                AudioPlayer.Instance.Play(SoundEffect.HitUfo);
            }
        }
    }
}
