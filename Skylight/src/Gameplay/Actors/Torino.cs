using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Valnebex.Xna.Toolkit.Utilities;
using Skylight.Audio;
using Skylight.Runtime;

namespace Skylight.Gameplay.Actors
{
    /// <summary>
    /// トリノ。自分で歩き、1 段の段差を登り、壁で折り返し、穴に落ちます。
    /// </summary>
    class Torino : Actor
    {
        // Walking speed in tiles per second, indexed by difficulty; rounds 2 to 5 add RoundSpeedUp each.
        static readonly float[] SpeedTable = { 1.5f, 2.0f, 2.5f };
        static readonly float[] BossSpeedTable = { 1.25f, 1.5f, 1.75f };
        const float RoundSpeedUp = 0.25f;
        const float TurboFactor = 2.0f;
        const float FallSpeed = 6.0f;
        const float ImmuneTime = 3.0f;
        // The field scrolls while he is above this view row, faster the further above he is.
        const int ScrollLine = Field.ViewRows / 2;
        const float ScrollRate = 4.0f;

        readonly ActionTimer immuneTimer = new ActionTimer();
        // A move goes from one cell to the next; progress runs from 0 to 1, and a turn keeps to == from.
        Point from, to;
        float progress;
        int direction;
        float speed;
        bool playing;

        public ScoreManager ScoreManager { get; set; }

        public bool IsGod { get; set; }

        public bool IsLose { get; private set; }

        public bool IsImmune
        {
            get { return immuneTimer.IsRunning; }
        }

        public Torino()
            : base(ActorClass.Torino)
        {
        }

        public override void Init()
        {
            base.Init();
            IsLose = false;
            playing = true;
            direction = 1;
            SpriteEffects = SpriteEffects.None;
            immuneTimer.Stop();
        }

        public override void SetFieldMap(int x, int y)
        {
            base.SetFieldMap(x, y);
            from = to = new Point(x, y);
            progress = 1.0f;
        }

        public void SetSpeed(Difficulty difficulty, int round)
        {
            speed = SpeedTable[(int)difficulty] + RoundSpeedUp * Math.Min(round - 1, 4);
        }

        public void SetSpeedForBoss(Difficulty difficulty)
        {
            speed = BossSpeedTable[(int)difficulty];
        }

        public void NotifyStageClear()
        {
            playing = false;
        }

        /// <summary>
        /// Frees a stuck Torino: the blocks beside him and above his head fade out; the floor stays.
        /// </summary>
        public void Rescue()
        {
            bool faded = false;
            for (int row = Math.Max(to.Y - 1, 0); row <= to.Y; row++)
                for (int col = Math.Max(to.X - 1, 0); col <= Math.Min(to.X + 1, Field.Columns - 1); col++)
                    faded |= Field.FadeOutBlock(row, col);
            if (faded)
                Singleton<AudioPlayer>.Instance.Play(SoundEffect.FadeOutBlock);
        }

        public void Hit(Actor actor)
        {
            // After a loss or a clear nothing counts, so a late egg cannot undo the game over.
            if (!playing) { return; }

            switch (actor.Class)
            {
                case ActorClass.Egg:
                    ScoreManager.NotifyGetAEgg();
                    break;
                case ActorClass.Star100:
                    ScoreManager.NotifyGetAStar100();
                    break;
                case ActorClass.Star300:
                    ScoreManager.NotifyGetAStar300();
                    break;
                default:
                    if (!IsGod)
                    {
                        Die();
                    }
                    break;
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (!playing) { return; }

            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            immuneTimer.Update(dt, null);
            // Blinks five times a second while immune.
            color = IsImmune && (int)(immuneTimer.RemainingTime * 10) % 2 == 0 ? new Color(255, 255, 255, 64) : Color.White;

            if (progress >= 1.0f)
            {
                NextMove();
            }

            float moveSpeed = to.Y > from.Y ? FallSpeed : speed * (ActorManager.GameplayManager.IsTurbo ? TurboFactor : 1.0f);
            progress += moveSpeed * dt;
            if (progress >= 1.0f)
            {
                progress = 1.0f;
                position = new Vector2(to.X, to.Y);
                Arrive();
            }
            else
            {
                position = Vector2.Lerp(new Vector2(from.X, from.Y), new Vector2(to.X, to.Y), progress);
            }

            float viewRow = position.Y - Field.ViewTop + Field.ScrollPosition;
            if (playing && viewRow < ScrollLine)
            {
                Field.Scroll((ScrollLine - viewRow) * ScrollRate * dt);
            }
        }

        void NextMove()
        {
            int x = to.X, y = to.Y;
            from = to;
            progress = 0.0f;
            if (CanMove(x, y + 1))
            {
                to.Y++;
            }
            else if (CanMove(x + direction, y))
            {
                to.X += direction;
            }
            else if (CanMove(x + direction, y - 1) && CanMove(x, y - 1))
            {
                // A one-block step, with room above his head to climb it.
                to = new Point(x + direction, y - 1);
            }
            else
            {
                // A wall or the field's edge: turning takes one step's time.
                direction = -direction;
                SpriteEffects = direction < 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
            }
        }

        void Arrive()
        {
            if (to.Y < from.Y)
            {
                ScoreManager.NotifyStepUp();
            }
            else if (to.Y > from.Y)
            {
                ScoreManager.NotifyStepDown();
                // The rows below the view are cleared as it scrolls, so nothing can catch him there;
                // the view's last row is drawn cut off at the bottom edge, so a fall into it counts too.
                if (to.Y >= Field.View.Bottom - 1)
                {
                    Die();
                }
            }
        }

        void Die()
        {
            Singleton<AudioPlayer>.Instance.Play(SoundEffect.Dead2);
            // Left counts spare lives, so only a death with none left loses the game.
            bool lose = ScoreManager.Left == 0;
            ScoreManager.NotifyDead();
            if (lose)
            {
                IsLose = true;
                playing = false;
                return;
            }

            Point reborn = FindRebornPoint();
            SetFieldMap(reborn.X, reborn.Y);
            ScoreManager.NotifyReborn(Field.Rows - 1 - reborn.Y);
            immuneTimer.Start(ImmuneTime);
        }

        /// <summary>
        /// The lowest cell of the view he can stand on; with none, the view's top row, from where he falls.
        /// </summary>
        Point FindRebornPoint()
        {
            for (int y = Field.View.Bottom - 2; y >= Field.ViewTop; y--)
            {
                for (int x = 0; x < Field.Columns; x++)
                {
                    if (CanMove(x, y) && !CanMove(x, y + 1))
                    {
                        return new Point(x, y);
                    }
                }
            }
            return new Point(to.X, Field.ViewTop);
        }

        public override void Draw(GameTime gameTime, DrawManager drawManager)
        {
            // Patterns have no flip of their own here, so the facing is put on the current one.
            CurrentPattern.Effects = SpriteEffects;
            // His own batch, blended as the actor lists blend theirs.
            drawManager.Begin(BlendState.NonPremultiplied, SpriteSortMode.Deferred);
            base.Draw(gameTime, drawManager);
            drawManager.End();
        }
    }
}
