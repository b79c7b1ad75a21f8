/*
 * A falling-block enemy run by a delegate state machine. It waits, then drops one row at a time
 * until the row below is blocked. It lands with sound, shake and smoke, waits again, rises back to
 * the row its fall began from, and repeats. Update runs the base logic, then the current State
 * method; each State method swaps itself for the next and restarts waitTimer on entering a wait.
 * tiledY holds the whole row and fraction the sub-row offset, and together they set position.Y.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Xna.Framework;
using Valnebex.Xna.Toolkit.Utilities;
using Skylight.Audio;
using Skylight.Runtime;

namespace Skylight.Gameplay.Actors
{
    [SuppressMessage("ReSharper", "PossibleLossOfFraction")]
    class Dosun : Enemy
    {
        const float FallUpSpeed = 2.5f;
        const float FallDownSpeed = 4f;
        const float FallUpWait = 1f;
        const float FallDownWait = 3f;
        const int ShakePower = 16;

        delegate void State(GameTime gameTime);

        /// <summary>
        /// The current state method; it is only assigned in Init and the state methods, so Init
        /// must run before the first Update.
        /// </summary>
        State state;
        ActionTimer waitTimer = new ActionTimer();
        /// <summary>
        /// Progress toward the next row, from 0 up to 1; it is reset to 0 rather than carrying the
        /// excess when a row is crossed.
        /// </summary>
        float fraction;
        int tiledY;
        /// <summary>
        /// Row the current fall began from; rising stops when tiledY gets back to it.
        /// </summary>
        Point startPosition;

        public Dosun()
            : base(ActorClass.Dosun)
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
            waitTimer.Start(FallDownWait);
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
            // Rising ends at the start row or when the row above is not empty; startPosition.Y
            // then becomes the row reached, so an early stop moves where the next fall is measured
            // from.
            if (tiledY <= startPosition.Y ||
                !Field.IsValidEmpty(tiledY - 1, (int)position.X, TiledWidth, TiledHeight))
            {
                state = StateFallDownWait;
                fraction = 0f;
                waitTimer.Start(FallDownWait);
                startPosition.Y = tiledY;
                return;
            }

            // At 2.5 tiles per second and a 1/60 s frame, fraction gains about 0.042 per frame, so
            // one row takes roughly 24 frames.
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
                // A block that never left its start row lands silently, with no shake or smoke.
                if (tiledY != startPosition.Y)
                {
                    Singleton<AudioPlayer>.Instance.Play(SoundEffect.HitDosun);
                    Field.Effector.ShakeEffect(ShakePower);
                    Smoke();
                }
                return;
            }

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

            // Checked on every falling frame, so touching the player mid-fall plays the hit sound.
            if (CheckHitTorino())
            {
                Singleton<AudioPlayer>.Instance.Play(SoundEffect.HitDosun);
            }
        }

        void Smoke()
        {
            Vector2 basePoint = Field.FieldMapToScreen(position);
            // This aims at the bottom center of the block.
            basePoint.X += TiledWidth * Field.TileSize / 2f;
            basePoint.Y += TiledHeight * Field.TileSize;
            Field.Effector.SmokeEffect(0.5f, basePoint);
        }
    }
}
