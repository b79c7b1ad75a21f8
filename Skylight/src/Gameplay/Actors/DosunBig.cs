/*
 * The larger falling block, with the same state machine: wait, drop row by row until blocked, land
 * with sound, shake and smoke, wait, rise back, repeat. Compared with Dosun it rises slower, falls
 * faster, waits longer, shakes twice as hard and makes a bigger puff of smoke. Update runs the
 * base actor logic and then the current State delegate.
 */
using Microsoft.Xna.Framework;
using Valnebex.Xna.Toolkit.Utilities;
using Skylight.Audio;
using Skylight.Runtime;

namespace Skylight.Gameplay.Actors
{
    class DosunBig : Enemy
    {
        /// <summary>
        /// Speeds are tiles per second; waits are seconds handed to waitTimer.
        /// </summary>
        const float FallUpSpeed = 2f;
        const float FallDownSpeed = 5f;
        const float FallUpWait = 3f;
        const float FallDownWait = 5f;
        const int ShakePower = 32;

        delegate void State(GameTime gameTime);

        State state;
        ActionTimer waitTimer = new ActionTimer();
        float fraction;
        int tiledY;
        Point startPosition;

        public DosunBig()
            : base(ActorClass.DosunBig)
        {
        }

        /// <summary>
        /// フィールドマップに配置された時に初期化処理を行います。
        /// </summary>
        /// <param name="x">配置されたフィールドマップ上のX座標を指定します。</param>
        /// <param name="y">配置されたフィールドマップ上のY座標を指定します。</param>
        public override void SetFieldMap(int x, int y)
        {
            base.SetFieldMap(x, y);
            tiledY = (int)position.Y;
            startPosition = new Point((int)position.X, (int)position.Y);
        }

        public override void Init()
        {
            base.Init();
            state = StateFallDownWait;
            fraction = 0f;
            // The first wait uses FallUpWait (3 s); every later wait before a drop uses
            // FallDownWait (5 s).
            waitTimer.Start(FallUpWait);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            state(gameTime);
        }

        void StateFallUpWait(GameTime gameTime)
        {
            waitTimer.Update(
                gameTime.ElapsedGameTime.TotalSeconds,
                finished => { if (finished) { state = StateFallUp; } });
        }

        void StateFallDownWait(GameTime gameTime)
        {
            waitTimer.Update(
                gameTime.ElapsedGameTime.TotalSeconds,
                finished => { if (finished) { state = StateFallDown; } });
        }

        void StateFallUp(GameTime gameTime)
        {
            // When rising stops, startPosition.Y becomes the row reached, so a stop below the
            // start row shifts the next landing test.
            if (tiledY <= startPosition.Y ||
                !Field.IsValidEmpty(tiledY - 1, (int)position.X, TiledWidth, TiledHeight))
            {
                state = StateFallDownWait;
                fraction = 0f;
                waitTimer.Start(FallDownWait);
                startPosition.Y = tiledY;
                return;
            }

            // At 2 tiles per second, one row takes about half a second before tiledY steps up.
            fraction += FallUpSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (fraction >= 1f)
            {
                fraction = 0f;
                tiledY--;
            }
            position.Y = tiledY + -fraction;
        }

        void StateFallDown(GameTime gameTime)
        {
            if (!Field.IsValidEmpty(tiledY + 1, (int)position.X, TiledWidth, TiledHeight))
            {
                state = StateFallUpWait;
                fraction = 0f;
                waitTimer.Start(FallUpWait);
                // No effects when the block never left its start row.
                if (tiledY != startPosition.Y)
                {
                    Singleton<AudioPlayer>.Instance.Play(SoundEffect.HitDosunBig);
                    Field.Effector.ShakeEffect(ShakePower);
                    Smoke();
                }
                return;
            }

            // At 5 tiles per second and 1/60 s frames, fraction gains about 0.083 per frame,
            // reaching a new row roughly every 12 frames.
            fraction += FallDownSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (fraction >= 1f)
            {
                fraction = 0f;
                tiledY++;

                if (tiledY >= Field.View.Bottom)
                {
                    IsActive = false;
                }
            }
            position.Y = tiledY + fraction;

            // Touching the player while falling plays HitDosun, not the HitDosunBig landing sound.
            if (CheckHitTorino())
            {
                Singleton<AudioPlayer>.Instance.Play(SoundEffect.HitDosun);
            }
        }

        void Smoke()
        {
            Vector2 basePoint = Field.FieldMapToScreen(position);
            // For example, with TiledWidth 4 and TileSize 16 this adds 32 pixels; the next line
            // moves the point down to the block's bottom edge.
            basePoint.X += TiledWidth * Field.TileSize / 2f;
            basePoint.Y += TiledHeight * Field.TileSize;
            Field.Effector.SmokeEffect(2f, basePoint);
        }
    }
}
