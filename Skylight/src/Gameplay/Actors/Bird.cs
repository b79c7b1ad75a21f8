/*
 * An enemy that sits until the player comes within three rows. It then flies sideways at 3.2 tiles
 * per second, left for Bird and right for BirdRight. It retires once it leaves columns -1 to 17.
 * The state starts at Wait, the enum's default value.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Valnebex.Xna.Extensions;
using Valnebex.Xna.Toolkit.Utilities;
using Skylight.Runtime;
using Skylight.Audio;

namespace Skylight.Gameplay.Actors
{
    class Bird : Enemy
    {
        enum State
        {
            Wait,
            Fly,
        }

        private const float MoveSpeed = 3.2f;

        private State state;

        private readonly float velocity;
        private readonly ActionTimer waitTimer = new ActionTimer();

        public Bird(bool leftBird)
            : base(leftBird ? ActorClass.Bird : ActorClass.BirdRight)
        {
            // Negative velocity moves the bird left, so the leftBird flag sets the direction.
            velocity = MoveSpeed * (leftBird ? -1 : 1);
        }

        /// <inheritdoc />
        public override void Init()
        {
            base.Init();
            waitTimer.Start(1);
        }

        /// <inheritdoc />
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            switch (state)
            {
                case State.Wait:
                    StateWait(gameTime);
                    break;
                case State.Fly:
                    StateFly(gameTime);
                    break;
            }
        }

        void StateWait(GameTime gameTime)
        {
            // Rows are truncated before comparing. A bird at y 10.7 and a player at 13.2 give 10
            // and 13, a gap of 3, which starts the flight.
            if (Math.Abs((int)position.Y - (int)ActorManager.Torino.Position.Y) <= 3)
            {
                state = State.Fly;
            }
        }

        void StateFly(GameTime gameTime)
        {
            position.X += velocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
            int tiledX = (int)position.X;

            // The int cast truncates toward zero, so x = -1.5 still reads as -1. The bird leaves
            // on the left only from -2.0 on.
            if (tiledX < -1 || tiledX > 17)
            {
                IsActive = false;
            }

            if (CheckHitTorino())
            {
                AudioPlayer.Instance.Play(SoundEffect.HitBird);
            }
        }
    }
}
