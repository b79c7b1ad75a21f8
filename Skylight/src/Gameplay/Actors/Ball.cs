/*
 * A falling enemy. After a 3-second wait it drops at 4 rows per second. It breaks the first block
 * it reaches and vanishes, or vanishes once it passes the bottom of the view. Its state is a
 * delegate that is swapped from StateFallDownWait to StateFallDown when the timer finishes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Valnebex.Xna.Extensions;
using Valnebex.Xna.Toolkit.Utilities;
using Skylight.Runtime;
using Skylight.Audio;
using Valnebex.Xna.Toolkit.SpriteTool;

namespace Skylight.Gameplay.Actors
{
    /// <summary>
    /// 落下するブロック君を表します。
    /// </summary>
    class Ball : Enemy
    {
        private delegate void State(GameTime gameTime);

        private const float MoveSpeed = 4.0f;
        private const float SmokeInterval = 0.1f;
        private State state;
        private float fraction;
        /// <summary>
        /// Whole row of the ball; position.Y is rebuilt from this row and fraction every frame, so
        /// SetFieldMap sets both.
        /// </summary>
        private int tiledY;
        private readonly ActionTimer waitTimer = new ActionTimer();
        private float smokeTime;


        public Ball()
            : base(ActorClass.Ball)
        { }

        public override void Init()
        {
            base.Init();
            state = StateFallDownWait;
            fraction = 0;
            color = Color.White;
            waitTimer.Start(3);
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
                smokeTime = 0.0f;
                // Delegate equality tells the states apart: a falling ball passes 0.1 as the
                // effect's interval, and a waiting one passes 0.025.
                float interval = (state == StateFallDown) ? SmokeInterval : 0.025f;
                Field.Effector.SmokeBallEffect(interval, Field.FieldMapToScreen(position + new Vector2(0.5f, 0.5f)));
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
            // At 1/60 s per frame, fraction gains about 0.067 and crosses 1.0 every 15 frames. At
            // most one row is stepped per frame, and any excess carries over.
            fraction += (float)(MoveSpeed * gameTime.ElapsedGameTime.TotalSeconds);
            if (fraction >= 1.0f)
            {
                fraction--;
                tiledY++;
                if (tiledY > Field.View.Bottom)
                {
                    IsActive = false;
                }
                else if (Field.BreakBlock(tiledY, (int)position.X))
                {
                    Field.Effector.SmokeBallEffect(0.2f, Field.FieldMapToScreen(position + new Vector2(0.5f, 0.5f)));
                    AudioPlayer.Instance.Play(SoundEffect.HitBall);
                    IsActive = false;
                }
            }
            position.Y = tiledY + fraction;
            // CheckHitTorino returns false for an inactive ball, so a ball that just broke a block
            // or left the view cannot also hit the player in that frame.
            if (CheckHitTorino())
            {
                AudioPlayer.Instance.Play(SoundEffect.HitBall);
            }
        }
    }
}
