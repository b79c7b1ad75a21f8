/*
 * A large falling enemy that waits 4 seconds and then drops at 2 rows per second. On each row step
 * it asks the field to break blocks between its current row and column and the row and column two
 * further on. Unlike Ball, it stays active after breaking blocks and falls until it passes the
 * bottom of the view. Smoke puffs at random points near its lower part every 0.2 seconds.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Valnebex.Xna.Extensions;
using Valnebex.Xna.Toolkit.Utilities;
using Skylight.Runtime;
using Skylight.Audio;
using Valnebex.Xna.Toolkit.SpriteTool;

namespace Skylight.Gameplay.Actors
{
    class BallBig : Enemy
    {
        private delegate void State(GameTime gameTime);

        private const float MoveSpeed = 2.0f;
        private const float SmokeInterval = 0.2f;
        private State state;
        private float fraction;
        private int tiledY;
        private readonly ActionTimer waitTimer = new ActionTimer();
        private float smokeTime;


        public BallBig()
            : base(ActorClass.BallBig)
        { }

        public override void Init()
        {
            base.Init();
            state = StateFallDownWait;
            fraction = 0;
            color = Color.White;
            // One second longer than Ball's 3-second wait.
            waitTimer.Start(4);
            smokeTime = 0;
        }

        /// <inheritdoc />
        public override void SetFieldMap(int x, int y)
        {
            base.SetFieldMap(x, y);
            tiledY = y;
        }

        /// <inheritdoc />
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            state(gameTime);

            smokeTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (smokeTime >= SmokeInterval)
            {
                smokeTime = 0;

                // ブロック君の足首辺りから煙を出す
                var rand = RandomManager.Random;
                var screenPos = position;
                // Offsets are in map units from the top-left position: 0.45 to 1.55 tiles across
                // and 1.0 to 1.55 tiles down.
                screenPos.X += (float)rand.RandomBetween(0.45f, 1.55f);
                screenPos.Y += (float)rand.RandomBetween(1.0f, 1.55f);
                screenPos = Field.FieldMapToScreen(screenPos);
                Field.Effector.SmokeBallEffect((float)rand.RandomBetween(0.3, 0.6), screenPos);
            }
        }

        void StateFallDownWait(GameTime gameTime)
        {
            waitTimer.Update(gameTime.ElapsedGameTime.TotalSeconds, finished =>
            {
                if (finished)
                {
                    state = StateFallDown;
                }
            });
        }

        void StateFallDown(GameTime gameTime)
        {
            // At 2 rows per second and 60 frames per second, a row step happens about every 30
            // frames.
            fraction += (float)(MoveSpeed * gameTime.ElapsedGameTime.TotalSeconds);
            if (fraction >= 1.0f)
            {
                fraction--;
                tiledY++;
                if (tiledY > Field.View.Bottom)
                {
                    // 画面外なら消えます
                    IsActive = false;
                }
                else if (Field.BreakBlock(tiledY, (int)position.X,
                                          tiledY + 2, (int)position.X + 2))
                {
                    // A successful break emits smoke below the ball's centre and plays both hit
                    // sounds. The ball is not deactivated and keeps falling.
                    Field.Effector.SmokeEffect(1.0f, Field.FieldMapToScreen(position + new Vector2(1, 2)));

                    AudioPlayer.Instance.Play(SoundEffect.HitBallBig);
                    AudioPlayer.Instance.Play(SoundEffect.HitBall);
                }
            }
            position.Y = tiledY + fraction;
            // As with Ball, an inactive BallBig cannot report a hit.
            if (CheckHitTorino())
            {
                AudioPlayer.Instance.Play(SoundEffect.HitBallBig);
            }
        }
    }
}
