/*
 * Shows the end-of-stage tally as a popup. The constructor takes five bonuses from the score
 * manager, adds them up, records the rank and result score, and works out how many bonus eggs to
 * award. A countdown in bonusPresentTime, decremented in Update, drives DrawResult, which reveals
 * one row per 0.8 s step, then the rank, then the eggs, while a star-shaped peephole tween frames
 * the scene. A click either skips the countdown or, once it is done, advances the stage and runs
 * the peephole tween in reverse. When that tween completes, Update adds the eggs to Left and
 * exits. On a final-stage clear, a spinning congratulations banner shrinks into place after the
 * tally.
 */
using System.Collections.Generic;
using Valnebex.Xna.Extensions;
using Valnebex.Xna.Toolkit;
using Valnebex.Xna.Toolkit.Components;
using Valnebex.Xna.Toolkit.SpriteTool;
using Valnebex.Xna.Toolkit.Tweening;
using Valnebex.Xna.Toolkit.Utilities;
using Skylight.Audio;
using Skylight.Gameplay;
using Skylight.Runtime;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Skylight.Screens
{
    class StageResultScreen : MyGameScreen
    {
        /// <summary>
        /// Shows one bonus value that counts up from zero to its target while it is drawn,
        /// right-aligned at a fixed point.
        /// </summary>
        class BonusIndicator
        {
            public int Score { get { return score; } }

            int score;
            Vector2 position;
            Color color;

            /// <summary>
            /// Shown value, kept as a float so that small per-frame increments add up.
            /// </summary>
            float indicationScore;

            public BonusIndicator(int score, int x, int y, Color color)
            {
                this.score = score;
                this.position = new Vector2(x, y);
                this.color = color;
            }

            public void Update(float dt)
            {
            }

            public void Draw(float dt, SpriteBatch sb, SpriteFont font)
            {
                // Counting advances only on frames where Draw is called, at twice the target per
                // second, so a positive target is reached in about 0.5 s. For example, 1000 at 60
                // fps gains about 33 per frame and lands in 15 frames. A zero target never enters
                // this branch.
                if (score != (int)indicationScore)
                {
                    indicationScore += score * dt * 2; 
                    // Clamps the overshoot of the last step so the number stops exactly on the
                    // target.
                    if ((int)indicationScore > score)
                        indicationScore = score;
                }
                DrawScoreDigit(sb, font, ((int)indicationScore).ToString(),
                    (int)position.X, (int)position.Y, color);
            }
        }

        /// <summary>
        /// Bonus egg that stays hidden until its delay timer runs out, then plays its sounds and
        /// loops its animation.
        /// </summary>
        class Egg
        {
            public const float DefaultScale = 2f;
            public bool IsActive { get; private set; }
            Vector2 position;
            Vector2 scale = new Vector2(DefaultScale, DefaultScale);
            Color color = Color.White;
            SpriteAnimator animator;
            /// <summary>
            /// Hatch delay; the egg is animated and drawn only once this timer is no longer
            /// running.
            /// </summary>
            ActionTimer wait = new ActionTimer();


            public Egg(Vector2 position)
            {
                this.position = position;
                animator = new SpriteAnimator(Singleton<ActorSpriteDatabase>.Instance[ActorClass.Egg]);
                animator.SetSequence("Anim");
                animator.Rewind();
                animator.IsLooping = true;
            }

            public void Start(float delay)
            {
                // Guard so calling Start every frame from DrawResult does not restart the delay
                // timer. StartNoDelay passes over an egg whose delay is pending, so a click can cut
                // it to zero.
                if (IsActive)
                    return;

                IsActive = true;
                wait.Start(delay);
            }

            public void StartNoDelay()
            {
                // An egg that has already hatched is left as it is.
                if (IsActive && !wait.IsRunning)
                    return;

                IsActive = true;
                wait.Start(0);
            }

            public void Update(GameTime gameTime)
            {
                if (IsActive)
                {
                    // When the callback reports the timer finished, the egg hatches, marked by the
                    // egg and one-up sounds.
                    wait.Update(gameTime.ElapsedGameTime.TotalSeconds, delegate(bool finished)
                    {
                        if (finished)
                        {
                            Singleton<AudioPlayer>.Instance.Play(SoundEffect.Egg);
                            Singleton<AudioPlayer>.Instance.Play(SoundEffect.OneUp);
                        }
                    });

                    // The animation stays on its rewound frame until the egg hatches.
                    if (!wait.IsRunning)
                    {
                        animator.Update(gameTime);
                    }
                }
            }

            public void Draw(SpriteBatch spriteBatch)
            {
                if (IsActive && !wait.IsRunning)
                {
                    DrawSpriteFrame(spriteBatch);
                }
            }

            private void DrawSpriteFrame(SpriteBatch spriteBatch)
            {
                SpriteFrame frame = animator.CurrentFrame;
                // Draws nothing if the animation has no frame or pattern at this point.
                if (frame == null || frame.Pattern == null)
                    return;
                frame.Pattern.Draw(spriteBatch, ref position, ref scale, color);
            }
        }


        /// <summary>
        /// Seconds between successive reveal steps in DrawResult.
        /// </summary>
        static readonly float EachBonusPresentTime = 0.8f;
        /// <summary>
        /// Number of reveal steps: six indicator rows, the rank badge, and the eggs.
        /// </summary>
        readonly int MaxIndicators = 8;
        GameplayManager gameplayManager;
        Texture2D texResult;
        Texture2D texStarPeephole;
        Texture2D texRank;
        Texture2D texCongratulations;
        SpriteFont font;
        /// <summary>
        /// Entry tween: the factor grows from 0.05 to 50 over one second, which shrinks the star
        /// texture on screen (see DrawPeephole).
        /// </summary>
        Tweener peepholeTweener = new Tweener(0.05f, 50f, 1, Easing.Exponential.EaseIn);
        Tweener congratulationsBlurTweener = new Tweener(0, 1, 1, Easing.Bounce.EaseOut);
        List<BonusIndicator> indicators = new List<BonusIndicator>();
        /// <summary>
        /// Starts at 7.9 s, so the first row appears after 1.5 s (7.9 - 6.4). Thresholds then fall
        /// every 0.8 s, down to 0.8 for the eggs.
        /// </summary>
        float bonusPresentTime = EachBonusPresentTime * 10 - 0.1f;
        /// <summary>
        /// Bonus eggs earned, added to Left when the screen exits.
        /// </summary>
        int eggUps;
        List<Egg> eggs = new List<Egg>();
        string rank;
        bool exiting = false;

        /// <summary>
        /// Banner scale and rotation, animated only on an all-clear. Otherwise they stay zero,
        /// which also satisfies the scale check in HandleInput.
        /// </summary>
        float congratulationScale;
        float congratulationRotation;
        bool isAllClear;

        public StageResultScreen(GameplayManager gameplayManager)
        {
            this.gameplayManager = gameplayManager;

            TransitionOnTime = TimeSpan.FromSeconds(0);
            TransitionOffTime = TimeSpan.FromSeconds(0);
            IsPopup = true;

            // Resets the entry tween so the first draw uses its start value.
            peepholeTweener.Rewind();

            var sm = this.gameplayManager.ScoreManager;
            // The order matters: DrawResult addresses rows by index 0–4, and index 5 is the total
            // added below. Rows sit 42 px apart starting at y 190.
            indicators.Add(new BonusIndicator(sm.CalcBlockBonus(), 630, 190, Color.White));
            indicators.Add(new BonusIndicator(sm.CalcTimeBonus(), 630, 232, Color.White));
            indicators.Add(new BonusIndicator(sm.CalcLeftBonus(), 630, 274, Color.White));
            indicators.Add(new BonusIndicator(sm.CalcStepComboBonus(), 630, 316, Color.White));
            indicators.Add(new BonusIndicator(sm.CalcNoMissBonus(), 630, 358, Color.White));

            int score = 0;
            foreach (var bi in indicators)
            {
                score += bi.Score;
            }
            indicators.Add(new BonusIndicator(score, 630, 428, Color.White));

            // Rank and result score are recorded here, so constructing the screen commits the
            // stage result. The rank string also becomes the asset name LoadContent uses.
            rank = sm.EvaluateRank(score);
            sm.AddRank(rank);
            sm.AddResultScore();

            // Eggs are laid in a row 40 px apart from x 100; for example, three eggs sit at 100,
            // 140 and 180.
            eggUps = this.gameplayManager.CalcBonusEggs(score);
            for (int i = 0; i < eggUps; i++)
                eggs.Add(new Egg(new Vector2(100 + i * 40, 510)));

            // All-clear means the last stage of the last round. The banner starts at ten times its
            // size, rotated one full turn, and shrinks in Update.
            isAllClear = gameplayManager.Round == GameplayManager.MaxRounds &&
                gameplayManager.stageManager.CurrentStageNo == StageManager.MaxStages - 1;
            if (isAllClear)
            {
                congratulationScale = 10f;
                congratulationRotation = MathHelper.TwoPi;
                congratulationsBlurTweener.Start();
            }
        }

        protected override void LoadContent()
        {
            base.LoadContent();

            // The root is set before the Load calls so texResult and texCongratulations come from
            // this screen's folder, while the other assets come from the shared Gameplay content
            // manager.
            Content.RootDirectory = "Content/Screens/StageResultScreen";
            ContentManager gameplayContent = GlobalContentManager.GetContentManager("Gameplay");

            texResult = Content.Load<Texture2D>("Result");
            texStarPeephole = gameplayContent.Load<Texture2D>("StarPeephole");
            font = gameplayContent.Load<SpriteFont>("ScoreBoard/ScoreDigit");
            // The rank texture is picked by the string from EvaluateRank, so that string must name
            // an asset under Ranks.
            texRank = gameplayContent.Load<Texture2D>("Ranks/" + rank);
            texCongratulations = Content.Load<Texture2D>("Congratulations");
        }

        protected override void HandleInput(GameTime gameTime)
        {
            base.HandleInput(gameTime);

            if (Input.LeftButton == MouseButtonState.NewPressed && !exiting)
            {
                // The first click skips the reveal. A later click leaves, but only after the
                // congratulations banner has shrunk below 1.5; once leaving, clicks do nothing.
                if (bonusPresentTime <= 0 && congratulationScale < 1.5f)
                {
                    // Switches to a 0.5 s tween from 50 back to 0.05, reversing the peephole;
                    // Update exits once it completes.
                    gameplayManager.GoToNextStage();
                    peepholeTweener = new Tweener(50f, 0.05f, 0.5f, Easing.Exponential.EaseOut);
                    peepholeTweener.Rewind();
                    exiting = true;
                }
                else
                {
                    // Zeroing the countdown shows every row at once, and the eggs hatch without
                    // their stagger.
                    bonusPresentTime = 0;
                    foreach (Egg egg in eggs)
                        egg.StartNoDelay();
                }
            }
        }

        protected override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            float dt = gameTime.GetElapsedGameSeconds();
            // The tween keeps advancing during exit, which is what lets Update detect its
            // completion.
            peepholeTweener.Update(dt);

            if (bonusPresentTime > 0)
            {
                // Values under 1e-5 snap to zero so float drift cannot leave a tiny positive
                // remainder that would block the exit click and the banner.
                bonusPresentTime -= dt;
                if (bonusPresentTime < 0.00001f)
                    bonusPresentTime = 0;
            }
            else if (isAllClear)
            {
                // Decay is per frame, so its speed follows the frame rate. From 10 the scale goes
                // 8, 6.4, 5.12 … 1.34, which is under 1.5 after nine frames, so clicks can now
                // leave. The next value, 1.07, snaps to 1.
                congratulationScale *= 0.8f;
                if (congratulationScale <= 1.1f)
                    congratulationScale = 1;
                // Rotation loses 5% per frame and snaps to zero below 1e-5.
                congratulationRotation *= 0.95f;
                if (congratulationRotation < 0.00001f)
                    congratulationRotation = 0;
                congratulationsBlurTweener.Update(dt);
            }

            foreach (Egg egg in eggs)
                egg.Update(gameTime);

            // Lives are added only after the reverse tween finishes, and then the screen leaves.
            if (exiting && peepholeTweener.IsCompleted)
            {
                gameplayManager.ScoreManager.Left += eggUps;
                ExitScreen();
            }
        }

        protected override void Draw(GameTime gameTime)
        {
            DrawPeephole();
            DrawResult(gameTime.GetElapsedGameSeconds());

            // The banner waits until the countdown has reached zero.
            if (isAllClear && bonusPresentTime < 0.00001f)
            {
                var sb = SpriteBatch;

                sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                Singleton<DrawManager>.Instance.SetAllTextureFilter(0, TextureFilter.Point);
                Vector2 pos = new Vector2(400, 300);
                var texOrigin = texCongratulations.GetCenter();
                sb.Draw(texCongratulations, pos, null,
                    Color.White, congratulationRotation, texOrigin, congratulationScale, SpriteEffects.None, 0);
                sb.End();

                // lum maps a sine to 0..1 with a period of about 1.26 s. The additive second pass
                // peaks at half alpha and 0.1 extra scale, giving a pulsing glow over the first
                // draw.
                float lum = (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 5) * 0.5f + 0.5f;
                sb.Begin(SpriteSortMode.Deferred, BlendState.Additive);
                sb.Draw(texCongratulations, pos, null,
                    new Color(1, 1, 1, lum * 0.5f), congratulationRotation,
                    texOrigin, congratulationScale + lum * 0.1f, SpriteEffects.None, 0);
                sb.End();
            }
        }
        void DrawResult(float dt)
        {
            // While exiting, the result panel is no longer drawn and only the peephole remains.
            if (!exiting)
            {
                Viewport vp = GraphicsDevice.Viewport;
                SpriteBatch sb = SpriteBatch;


                sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                Singleton<DrawManager>.Instance.SetAllTextureFilter(0, TextureFilter.Point);

                sb.Draw(texResult,
                    new Vector2((vp.Width - texResult.Width) / 2, (vp.Height - texResult.Height) / 2),
                    Color.White);

                var sm = gameplayManager.ScoreManager;

                // Each row appears when the countdown falls to its threshold: 6.4 s for blocks,
                // then 5.6, 4.8, 4.0 and 3.2, and 2.4 for the total. Left-column values are
                // right-aligned at x 410 and bonuses at x 630.
                if (bonusPresentTime <= EachBonusPresentTime * MaxIndicators)
                {
                    DrawScoreDigit(sb, font, sm.usedBlockCount.ToString(), 410, 190, Color.White);
                    indicators[0].Draw(dt, sb, font);
                }
                if (bonusPresentTime <= EachBonusPresentTime * (MaxIndicators - 1))
                {
                    DrawScoreDigit(sb, font, string.Format("{0}:{1}",
                        gameplayManager.PlayTime.Minutes.ToString("00"),
                        gameplayManager.PlayTime.Seconds.ToString("00")),
                        410, 232, Color.White);
                    indicators[1].Draw(dt, sb, font);
                }
                if (bonusPresentTime <= EachBonusPresentTime * (MaxIndicators - 2))
                {
                    DrawScoreDigit(sb, font, sm.Left.ToString(), 410, 274, Color.White);
                    indicators[2].Draw(dt, sb, font);
                }
                if (bonusPresentTime <= EachBonusPresentTime * (MaxIndicators - 3))
                {
                    DrawScoreDigit(sb, font, sm.maxStepCombo.ToString(), 410, 316, Color.White);
                    indicators[3].Draw(dt, sb, font);
                }
                if (bonusPresentTime <= EachBonusPresentTime * (MaxIndicators - 4))
                {
                    indicators[4].Draw(dt, sb, font);
                }
                if (bonusPresentTime <= EachBonusPresentTime * (MaxIndicators - 5))
                {
                    indicators[5].Draw(dt, sb, font);
                }
                if (bonusPresentTime <= EachBonusPresentTime * (MaxIndicators - 6))
                {
                    // Rank badge, right-aligned to x 630, appears at 1.6 s.
                    sb.Draw(texRank,
                        new Vector2(630 - texRank.Width, 475),
                        Color.White);
                }

                // This runs every frame once the countdown is under 0.8 s. Start ignores eggs that
                // are already active, so the delays of 0, 0.5, 1.0 s and so on are applied only
                // once.
                if (bonusPresentTime <= EachBonusPresentTime)
                {
                    for (int i = 0; i < eggs.Count; i++)
                        eggs[i].Start(0.5f * i);
                }
                foreach (Egg egg in eggs)
                    egg.Draw(sb);

                sb.End();
            }
        }

        void DrawPeephole()
        {
            // After the entry tween finishes, a 4x4 black square covers the screen centre.
            if (peepholeTweener.IsCompleted && !exiting)
                ScreenManager.FillRectangle(new Rectangle(398, 298, 4, 4), Color.Black);

            var sb = SpriteBatch;

            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            // Border addressing with a black border colour is set because the source rectangle
            // below can extend past the texture.
            sb.GraphicsDevice.SamplerStates[0] = new SamplerState { AddressU = TextureAddressMode.Border, AddressV = TextureAddressMode.Border, BorderColor = Color.Black };

            int w = SkylightGame.ScreenWidth;
            int h = SkylightGame.ScreenHeight;

            // The source rectangle is the screen size times factor, centred on the texture and
            // stretched over the whole screen. At factor 1 one texel maps to one pixel; at 2 the
            // texture covers half the screen width; at 50 only a fiftieth; at 0.05 its centre is
            // magnified twentyfold.
            float factor = peepholeTweener.GetPositionByIndex(0);
            var rect = new Rectangle(
                (int)((-(w * factor - texStarPeephole.Width)) / 2),
                (int)((-(h * factor - texStarPeephole.Height)) / 2),
                (int)(w * factor),
                (int)(h * factor));

            sb.Draw(texStarPeephole,
                new Rectangle(0, 0, w, h),
                rect,
                Color.White,
                0f,
                Vector2.Zero,
                SpriteEffects.None,
                0f);

            sb.End();
        }

        /// <summary>
        /// Draws text so its right edge sits at x; every number on the panel uses this.
        /// </summary>
        private static void DrawScoreDigit(
            SpriteBatch sb, SpriteFont font, string text, int x, int y, Color color)
        {
            Vector2 texSize = font.MeasureString(text);
            sb.DrawString(font, text, new Vector2(x - texSize.X, y), color);
        }
    }
}
