/*
 * Runs one play session of the stage game: it owns the field, actors, block carrier, block
 * holders, scoring, boss and background, and drives them through a state machine of Main,
 * StageClear and GameOver states. The host screen calls HandleInput, Update and Draw each frame,
 * and each forwards to the current state after the shared widgets are handled. Each stage starts a
 * countdown PlayTime taken from the stage manager's time limit. Below 60 seconds the music pitch
 * rises and the nested BlockBreaker starts destroying field blocks row by row, until AddTime lifts
 * the clock back to 60 or more. GoToNextStage advances stages and rounds, and ReadyNewStage resets
 * every component for the new stage.
 */
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Valnebex.Xna.Extensions;
using Valnebex.Xna.Toolkit.Components;
using Valnebex.Xna.Toolkit.Tweening;
using Valnebex.Xna.Toolkit.Utilities;
using Skylight.Audio;
using Skylight.Gameplay.Actors;
using Skylight.Gameplay.Backgrounds;
using Skylight.Screens;
using Skylight.UI;

namespace Skylight.Gameplay
{
    internal class GameplayManager
    {
        #region Trial
        /// <summary>
        /// Stage that GoToNextStage readies on every advance in trial mode, in place of the next
        /// stage in order.
        /// </summary>
        private const int TrialStage = 1;

        /// <summary>
        /// In trial mode, GoToNextStage quits the game once Round equals this value, instead of
        /// incrementing Round again.
        /// </summary>
        private const int TrialMaxRounds = 2; 
        #endregion

        #region Inner Class: BlockBreaker

        /// <summary>
        /// Time-pressure sweep that breaks two mirrored blocks every interval, starting at the
        /// lowest visible row and climbing one row per eight steps. It wraps back to the bottom
        /// once it leaves the view, and runs until Stop is called.
        /// </summary>
        private class BlockBreaker
        {
            /// <summary>
            /// Seconds between break pairs while time remains; once time is up the callback re-arms
            /// with 0.15 instead.
            /// </summary>
            private const double BreakInterval = 0.30;

            private GameplayManager manager;

            /// <summary>
            /// X counts the left-half column 0..7 of the current pair, and Y is the field row being
            /// swept.
            /// </summary>
            private Point breakPt;

            private ActionTimer waitTimer = new ActionTimer();

            /// <summary>
            /// Read by MainState.Draw and DrawGameField to show the hurry-up banner, red borders
            /// and row highlight only while the sweep is active.
            /// </summary>
            public bool IsRunning { get { return waitTimer.IsRunning; } }

            /// <summary>
            /// Row being broken, used by DrawGameField to place the pulsing highlight.
            /// </summary>
            public int BreakLine { get { return breakPt.Y; } }

            public BlockBreaker(GameplayManager manager)
            {
                this.manager = manager;
            }

            /// <summary>
            /// Calling this while already running restarts both the timer and the sweep position.
            /// Bottom - 1 is the lowest row the wrap check in Update accepts.
            /// </summary>
            public void Start()
            {
                waitTimer.Start(BreakInterval);

                breakPt.X = 0;
                breakPt.Y = manager.field.View.Bottom - 1;
            }

            /// <summary>
            /// Only halts the timer; the sweep position is left as is, because Start resets it
            /// anyway.
            /// </summary>
            public void Stop()
            {
                waitTimer.Stop();
            }

            /// <summary>
            /// The timer callback re-arms the timer itself each time it fires with finished set, so
            /// breaking repeats on its own until Stop is called.
            /// </summary>
            public void Update(GameTime gameTime)
            {
                waitTimer.Update(gameTime.ElapsedGameTime.TotalSeconds,
                    (finished) =>
                    {
                        if (finished)
                        {
                            Field field = manager.field;
                            // The sound plays only when BreakBlock reports true, so passing over
                            // empty cells makes no sound.
                            if (field.BreakBlock(breakPt.Y, breakPt.X))
                            {
                                Singleton<AudioPlayer>.Instance.Play(SoundEffect.HitBall);
                            }
                            // The second break mirrors the first across the row: column 15 - X, so
                            // X = 0 pairs with 15 and X = 7 pairs with 8, covering a 16-wide row
                            // from both edges inward.
                            if (field.BreakBlock(breakPt.Y, 15 - breakPt.X))
                            {
                                Singleton<AudioPlayer>.Instance.Play(SoundEffect.HitBall);
                            }

                            // After the X = 7 pass the row has been swept from both sides, so the
                            // sweep moves up one line and restarts at the left edge.
                            if (breakPt.X == 7)
                            {
                                breakPt.X = 0;
                                breakPt.Y--;
                            }
                            else
                            {
                                breakPt.X++;
                            }

                            // Wraps the sweep to the bottom-left. Example: with View.Top 10, the X
                            // = 7 pass on row 10 moves Y to 9, which is below Top, so Y resets to
                            // Bottom - 1. The upper test also catches a view that has moved so the
                            // row lies below it.
                            if (breakPt.Y < manager.field.View.Top || breakPt.Y > manager.field.View.Bottom - 1)
                            {
                                breakPt.Y = manager.field.View.Bottom - 1;
                                breakPt.X = 0;
                            }

                            // isTimeUp is read again at every break, so a call to AddTime, which
                            // clears it, returns the sweep to the 0.30-second pace from the next
                            // pair on.
                            if (manager.isTimeUp)
                            {
                                waitTimer.Start(0.15);
                            }
                            else
                            {
                                waitTimer.Start(BreakInterval);
                            }
                        }
                    });
            }
        }

        #endregion

        #region Inner Class: State

        /// <summary>
        /// Common base binding the generic state to this manager, so every state receives the
        /// manager as its 'that' argument and shares the manager's fields.
        /// </summary>
        private abstract class State : State<GameplayManager>
        {
            protected State()
            {
            }
        }

        #endregion

        #region Inner Class: MainState

        /// <summary>
        /// Active play: routes input to the carrier, the rescue hover, pause and dash, advances
        /// every subsystem while unpaused, and switches to StageClear or GameOver.
        /// </summary>
        private sealed class MainState : State
        {
            /// <summary>
            /// Recomputed on every input pass and read by Draw, so the arrow disappears as soon as
            /// the pointer leaves the zone.
            /// </summary>
            private bool visibleRescueArrow;

            private Vector2 rescueArrowPosition;

            private Vector2 rescueRectPosition;

            public override string Name
            {
                get
                {
                    return "Main";
                }
            }

            /// <summary>
            /// The argument is the InputManager passed in by GameplayManager.HandleInput. While
            /// paused, none of the play input is read; only the base call runs.
            /// </summary>
            public override void HandleInput(GameTime gameTime, GameplayManager that, object argument)
            {
                var input = argument as InputManager;

                if (!that.Paused)
                {
                    that.carrier.HandleInput(input);

                    // 救済スロット
                    visibleRescueArrow = false;
                    // Rescue is offered only while no block is being carried and Torino is not
                    // immune.
                    if (that.carrier.Block == null)
                    {
                        if (!that.actorManager.Torino.IsImmune)
                        {
                            var torino = that.actorManager.Torino;

                            // フィールドロール座標→スクリーン座標
                            var posOnScreen = that.field.FieldMapToScreen(torino.Position);
                            // Adds the field's screen position to turn field coordinates into window
                            // coordinates.
                            posOnScreen += that.field.Position;

                            // 判定範囲 = トリノが占める範囲より一回り広い
                            var rect = new Rectangle(
                                (int)posOnScreen.X - Field.TileSize,
                                (int)posOnScreen.Y - Field.TileSize,
                                torino.TiledWidth * Field.TileSize + 2 * Field.TileSize,
                                torino.TiledHeight * Field.TileSize + 2 * Field.TileSize);
                            // With Torino TiledWidth 2 and tile size T, the zone starts one tile
                            // left of and above Torino and is 4T wide, a one-tile margin on every
                            // side.
                            if (rect.Contains(input.Pointer))
                            {
                                // Centres the arrow horizontally over Torino and raises it by its
                                // own height plus 8 pixels. The rect below it is centred the same
                                // way and sits 8 pixels above Torino's top.
                                this.rescueArrowPosition = posOnScreen;
                                this.rescueArrowPosition.X += torino.TiledWidth * Field.TileSize / 2;
                                this.rescueArrowPosition.X -= that.texRescueArrow.Width / 2;
                                this.rescueArrowPosition.Y -= that.texRescueArrow.Height + 8;

                                this.rescueRectPosition = posOnScreen;
                                this.rescueRectPosition.X += torino.TiledWidth * Field.TileSize / 2;
                                this.rescueRectPosition.X -= that.texRescueRect.Width / 2;
                                this.rescueRectPosition.Y -= 8;

                                this.visibleRescueArrow = true;

                                // This checks the button state, not a press edge, so Rescue is
                                // called on every frame the button is held over the zone.
                                if (input.LeftButton == MouseButtonState.Pressed)
                                {
                                    that.Rescue();
                                }
                            }
                        }
                    }

                    // TogglePause declines to pause while a block is carried, so this can do
                    // nothing.
                    if (input.Pause)
                    {
                        that.TogglePause();
                    }
                    // Dash sets 5 seconds and release sets 0. When input runs every frame, Update
                    // subtracts only one frame before the next overwrite, so IsTurbo in effect
                    // follows whether dash is held.
                    if (input.PressDash)
                    {
                        that.turboTime = 5.0f;
                    }
                    else
                    {
                        that.turboTime = 0.0f;
                    }
                }

                base.HandleInput(gameTime, that, argument);
            }

            /// <summary>
            /// The clear and game-over checks call ChangeState before the subsystems update, and
            /// the rest of this method still runs for the current frame afterwards.
            /// </summary>
            public override void Update(GameTime gameTime, GameplayManager that, object argument)
            {
                if (!that.Paused)
                {
                    that.UpdatePlayTime(gameTime);

                    if (that.turboTime > 0)
                    {
                        that.turboTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (that.turboTime <= 0)
                        {
                            that.turboTime = 0;
                        }
                    }

                    // ゲームオーバー
                    if (that.ScoreManager.CurrentSteps >= that.stageManager.TotalLines)
                    {
                        // The stage is cleared once the scored steps reach the stage's total line
                        // count.
                        that.state.ChangeState("StageClear");
                    }
                    
                    // Game over needs both no remaining lives and a lost Torino. PlayTime is
                    // zeroed before the state switch.
                    if (that.ScoreManager.Left == 0 && that.actorManager.Torino.IsLose)
                    {
                        that.PlayTime = TimeSpan.Zero;
                        that.state.ChangeState("GameOver");
                    }

                    that.field.Update(gameTime);
                    that.fieldEffector.Update(gameTime);
                    that.actorManager.Update(gameTime);
                    // The boss is updated only on the boss stage, matching DrawGameField, which
                    // draws it only there.
                    if (that.stageManager.IsBossStage)
                    {
                        that.boss.Update(gameTime);
                    }
                    that.blockHolderSet.Update(gameTime);
                    that.carrier.Update(gameTime);
                    that.blockBreaker.Update(gameTime);
                }
            }

            /// <summary>
            /// Draw has no pause check, so the carrier, rescue arrow and hurry-up banner stay drawn
            /// beneath the pause screen.
            /// </summary>
            public override void Draw(GameTime gameTime, GameplayManager that, object argument)
            {
                var drawManager = Singleton<DrawManager>.Instance;

                that.carrier.Draw(gameTime, drawManager.SpriteBatch);

                if (visibleRescueArrow)
                {
                    // v swings between 0 and 1 at 15 rad/s. The arrow bobs up to 5 pixels and its
                    // brightness runs 0.75..1, while the rect's alpha runs 0.25..1.
                    float v = (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 15) * 0.5f + 0.5f;

                    drawManager.Begin();
                    float c = 0.75f + v * 0.25f;
                    drawManager.SpriteBatch.Draw(that.texRescueArrow,
                        rescueArrowPosition + new Vector2(0, -v * 5),
                        new Color(c, c, c));

                    drawManager.SpriteBatch.Draw(that.texRescueRect,
                        rescueRectPosition,
                        new Color(1, 1, 1, 0.25f + v * 0.75f));
                    drawManager.End();
                }

                // The banner shows whenever the break sweep runs, that is, from the moment the
                // clock drops under 60 seconds until AddTime lifts it back.
                if (that.blockBreaker.IsRunning)
                {
                    float v = (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 15) * 0.5f + 0.5f;
                    float c = 0.75f + v * 0.25f;

                    drawManager.Begin();
                    // Centres the hurry-up banner over the field.
                    drawManager.SpriteBatch.Draw(that.texHurryup,
                        new Vector2(GameplayScreen.FieldX + (Field.ViewWidth - that.texHurryup.Width) / 2, 100 + -v * 5),
                        new Color(c, c, c));
                    drawManager.End();
                }

                base.Draw(gameTime, that, argument);
            }
        }

        #endregion

        #region Inner Class: StageClearState

        /// <summary>
        /// Freezes play except for Torino, plays the clear animation, and after WinWait seconds
        /// pushes the stage result screen, which receives this manager.
        /// </summary>
        private sealed class StageClearState : State
        {
            private const float WinWait = 3.0f;

            private ActionTimer waitTimer = new ActionTimer();

            /// <summary>
            /// Scale tween for the banner, read at index 0 in Draw and rewound on every Enter.
            /// </summary>
            private Tweener scaleTweener = new Tweener(0, 1, 1, Valnebex.Xna.Toolkit.Tweening.Easing.Bounce.EaseOut);

            public override string Name
            {
                get
                {
                    return "StageClear";
                }
            }

            /// <summary>
            /// Restarting the timer and rewinding the tween here makes each clear animate from the
            /// start.
            /// </summary>
            public override void Enter(GameplayManager that)
            {
                waitTimer.Start(WinWait);
                that.actorManager.Torino.NotifyStageClear();
                scaleTweener.Rewind();
                Singleton<AudioPlayer>.Instance.Play(SoundEffect.Dead);
                base.Enter(that);
            }

            public override void HandleInput(GameTime gameTime, GameplayManager that, object argument)
            {
                base.HandleInput(gameTime, that, argument);
            }

            /// <summary>
            /// Only Torino keeps updating, so the field, carrier, boss and play clock stay frozen
            /// behind the banner.
            /// </summary>
            public override void Update(GameTime gameTime, GameplayManager that, object argument)
            {
                that.actorManager.Torino.Update(gameTime);
                scaleTweener.Update((float)gameTime.ElapsedGameTime.TotalSeconds);

                waitTimer.Update(gameTime.ElapsedGameTime.TotalSeconds,
                    (finished) =>
                    {
                        if (finished)
                        {
                            that.screen.ScreenManager.AddScreen(new StageResultScreen(that));
                        }
                    });
            }

            /// <summary>
            /// Draws the banner centred on (432, 200) at the tweened scale, then an additive copy
            /// whose alpha pulses 0..0.5 and whose scale is up to 0.1 larger, giving a glow.
            /// </summary>
            public override void Draw(GameTime gameTime, GameplayManager that, object argument)
            {
                float scale = scaleTweener.GetPositionByIndex(0);

                int imageWidth = that.texStageClear.Width;
                int imageHeight = that.texStageClear.Height;

                Vector2 destination = new Vector2(432, 200);
                Vector2 origin = new Vector2(imageWidth / 2, imageHeight / 2);

                var drawManager = Singleton<DrawManager>.Instance;

                // Opaque
                drawManager.Begin();
                drawManager.SpriteBatch.Draw(that.texStageClear, destination, null, Color.White, 0, origin, scale, SpriteEffects.None, 0);
                drawManager.End();

                // Addativie
                float v = (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 5) * 0.5f + 0.5f;
                drawManager.Begin(BlendState.Additive);
                drawManager.SpriteBatch.Draw(that.texStageClear, destination, null, new Color(1, 1, 1, v * 0.5f), 0, origin, scale + v * 0.1f, SpriteEffects.None, 0);
                drawManager.End();

                base.Draw(gameTime, that, argument);
            }
        }

        #endregion

        #region Inner Class: GameOverState

        /// <summary>
        /// Same banner presentation as a stage clear, but when the wait ends it ends the session
        /// through QuitGame.
        /// </summary>
        private sealed class GameOverState : State
        {
            private const float Wait = 3.0f;

            private ActionTimer waitTimer = new ActionTimer();

            private Tweener scaleTweener = new Tweener(0, 1, 1, Valnebex.Xna.Toolkit.Tweening.Easing.Bounce.EaseOut);

            public override string Name
            {
                get
                {
                    return "GameOver";
                }
            }

            public override void Enter(GameplayManager that)
            {
                waitTimer.Start(Wait);
                // Torino receives the same notification here as on a stage clear.
                that.actorManager.Torino.NotifyStageClear();
                scaleTweener.Rewind();
                Singleton<AudioPlayer>.Instance.Play(SoundEffect.Egg);
                base.Enter(that);
            }

            public override void HandleInput(GameTime gameTime, GameplayManager that, object argument)
            {
                base.HandleInput(gameTime, that, argument);
            }

            /// <summary>
            /// Unlike StageClearState, Torino is not updated here, so all actors stay frozen.
            /// </summary>
            public override void Update(GameTime gameTime, GameplayManager that, object argument)
            {
                scaleTweener.Update((float)gameTime.ElapsedGameTime.TotalSeconds);

                waitTimer.Update(gameTime.ElapsedGameTime.TotalSeconds,
                    (finished) =>
                    {
                        if (finished)
                        {
                            that.QuitGame();
                        }
                    });
            }

            public override void Draw(GameTime gameTime, GameplayManager that, object argument)
            {
                float scale = scaleTweener.GetPositionByIndex(0);

                int imageWidth = that.texGameOver.Width;
                int imageHeight = that.texGameOver.Height;

                Vector2 destination = new Vector2(432, 200);
                Vector2 origin = new Vector2(imageWidth / 2, imageHeight / 2);

                var drawManager = Singleton<DrawManager>.Instance;

                // Opaque
                drawManager.Begin();
                drawManager.SpriteBatch.Draw(that.texGameOver, destination, null, Color.White, 0, origin, scale, SpriteEffects.None, 0);
                drawManager.End();

                // Addativie
                float v = (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 5) * 0.5f + 0.5f;
                drawManager.Begin(BlendState.Additive);
                drawManager.SpriteBatch.Draw(that.texGameOver, destination, null, new Color(1, 1, 1, v * 0.5f), 0, origin, scale + v * 0.1f, SpriteEffects.None, 0);
                drawManager.End();

                base.Draw(gameTime, that, argument);
            }
        }

        #endregion

        #region Constant / Static

        /// <summary>
        /// Upper bound for Round. The constructor clamps the starting round into 1..MaxRounds, and
        /// finishing the last stage of this round quits the game.
        /// </summary>
        public const int MaxRounds = 99;

        #endregion

        #region Fields

        private Screens.GameplayScreen screen;
        private Texture2D texStageClear;
        private Texture2D texGameOver;
        private Texture2D texRescueArrow;
        private Texture2D texRescueRect;
        private Texture2D texHurryup;

        /// <summary>
        /// Index into StageManager.MaxPatterns layouts. It is derived from Round at construction
        /// and advances once per completed cycle of stages.
        /// </summary>
        private int currentStagePattern;
        private Background background;

        private Field field;
        private FieldEffector fieldEffector;
        private BlockHolderSet blockHolderSet;
        private BlockCarrier carrier;
        private ScoreBoard scoreBoard;
        private Boss boss;

        private BlockBreaker blockBreaker;

        /// <summary>
        /// Set when PlayTime reaches zero. It stops the countdown and speeds up the break sweep;
        /// AddTime and ReadyNewStage clear it.
        /// </summary>
        private bool isTimeUp;

        /// <summary>
        /// Latches the under-60-seconds effects so the pitch change and breaker start happen once,
        /// not every frame.
        /// </summary>
        private bool timeLast60;

        /// <summary>
        /// Seconds of dash remaining; IsTurbo reports whether it is above zero.
        /// </summary>
        private float turboTime;

        /// <summary>
        /// Holds the three states added in the constructor, selected by the names they return.
        /// </summary>
        private StateManager<GameplayManager> state = new StateManager<GameplayManager>();
        
        #endregion

        #region Properties

        public Difficulty Difficulty { get; private set; }

        public ActorManager actorManager { get; private set; }

        public StageManager stageManager { get; private set; }

        public ScoreIndicator ScoreIndicator { get; private set; }

        public ScoreManager ScoreManager { get; private set; }

        public TimeSpan PlayTime { get; private set; }

        public bool Paused { get; private set; }

        public int Round { get; private set; }

        public bool IsTurbo
        {
            get
            {
                return turboTime > 0;
            }
        }

        #endregion

        /// <summary>
        /// Construction order matters: the field exists before the actor manager, the actor manager
        /// before the stage manager, and ScoreManager is given to Torino before ReadyNewStage,
        /// which runs last because it resets every component.
        /// </summary>
        public GameplayManager(Screens.GameplayScreen screen, Difficulty difficulty, int startStageNo, int startRound)
        {
            #region Trial

            if (SkylightGame.Instance.IsTrial)
            {
                startStageNo = 1;
            }

            #endregion

            Difficulty = difficulty;

            var contentManager = GlobalContentManager.GetContentManager("Gameplay");

            this.screen = screen;
            this.texStageClear = contentManager.Load<Texture2D>("StageClear");
            this.texGameOver = contentManager.Load<Texture2D>("GameOver");
            this.texRescueArrow = contentManager.Load<Texture2D>("RescueArrow");
            this.texRescueRect = contentManager.Load<Texture2D>("RescueRect");
            this.texHurryup = contentManager.Load<Texture2D>("Hurryup");

            state.States.Add(new MainState());
            state.States.Add(new StageClearState());
            state.States.Add(new GameOverState());
            state.ChangeState("Main");

            fieldEffector = new FieldEffector();
            field = new Field(fieldEffector);
            field.Position = new Vector2(GameplayScreen.FieldX, GameplayScreen.FieldY);
            actorManager = new ActorManager(this, field);
            stageManager = field.StageManager = new StageManager(difficulty, actorManager);

            scoreBoard = new ScoreBoard(this);
            this.ScoreIndicator = new ScoreIndicator(contentManager.Load<SpriteFont>("ScoreBoard/ScoreDigit"));
            blockHolderSet = new BlockHolderSet(new Vector2(GameplayScreen.BlockHolderSetX, GameplayScreen.BlockHolderSetY));

            carrier = new BlockCarrier(field, actorManager, blockHolderSet);
            ScoreManager = new ScoreManager(this, scoreBoard);
            actorManager.Torino.ScoreManager = ScoreManager;
            // Placeholder value only; ReadyNewStage at the end replaces it with the stage's time
            // limit.
            PlayTime = TimeSpan.FromMinutes(5);

            blockBreaker = new BlockBreaker(this);
            boss = new Boss(actorManager.Torino, ScoreManager, this);

            // Clamps the round into 1..MaxRounds, so 0 becomes 1 and 150 becomes 99. The pattern
            // then is (Round - 1) modulo MaxPatterns, so round 1 uses pattern 0.
            Round = Math.Max(1, Math.Min(startRound, MaxRounds));
            currentStagePattern = (Round - 1) % StageManager.MaxPatterns;
            ReadyNewStage(startStageNo);
        }

        public void LoadContent()
        {
        }

        public void UnloadContent()
        {
        }

        /// <summary>
        /// Shared by the constructor, GoToNextStage and DebugChangeStage. It returns to Main,
        /// rebuilds the field contents from the stage and pattern, resets score, clock, breaker,
        /// background, music and speeds.
        /// </summary>
        private void ReadyNewStage(int stageNo)
        {
            GC.Collect();

            state.ChangeState("Main");

            field.Clear();
            actorManager.Clear();
            carrier.Reset();
            blockHolderSet.Reset();

            stageManager.SetStage(stageNo, currentStagePattern);
            // Sets up the first line of the new stage on the cleared field.
            stageManager.NextLine(field);

            ScoreManager.ResetForNewStage();

            // Stopping the breaker and clearing both latches keeps a new stage from inheriting the
            // previous stage's low-time effects. A LimitTime under 60 re-triggers them on the
            // first UpdatePlayTime.
            blockBreaker.Stop();
            PlayTime = TimeSpan.FromSeconds(stageManager.LimitTime);
            isTimeUp = false;
            timeLast60 = false;

            // Background is null only on the first call from the constructor. Afterwards the old
            // background is unloaded before being replaced.
            if (background != null)
            {
                background.UnloadContent();
            }
            background = BackgroundFactory.Create(stageNo);
            background.LoadContent();

            Singleton<AudioPlayer>.Instance.SetMusicPitch(0.0f);
            // Picks music by offset from the Stage1 value: stage n plays the track whose enum
            // value is Stage1 + n. Pitch is reset first to undo the low-time raise.
            Singleton<AudioPlayer>.Instance.Play((Music)((int)Music.Stage1 + stageNo));

            turboTime = 0;
            // The normal speed is set first, so on the boss stage SetSpeedForBoss overrides it
            // after the boss is reset.
            actorManager.Torino.SetSpeed(this.Difficulty, this.Round);

            if (stageNo == StageManager.BossStage)
            {
                boss.Reset();
                actorManager.Torino.SetSpeedForBoss(this.Difficulty);
            }

            if (stageNo == StageManager.BossStage)
            {
                // Blocks are drawn half transparent on the boss stage and opaque otherwise.
                field.BlockTint = new Color(1, 1, 1, 0.5f);
            }
            else
            {
                field.BlockTint = Color.White;
            }
        }

        /// <summary>
        /// Used for trial and round limits and by GameOverState. It stops the music and exits the
        /// owning screen.
        /// </summary>
        public void QuitGame()
        {
            Singleton<AudioPlayer>.Instance.StopMusic();
            screen.ExitScreen();
        }

        public void Rescue()
        {
            actorManager.Torino.Rescue();
        }

        /// <summary>
        /// Always clears isTimeUp, so the countdown resumes. The low-time effects end only if the
        /// total reaches 60 seconds: 45 s + 20 s gives 65 s and stops the breaker, while 45 s + 10
        /// s gives 55 s and keeps it running at the slower interval.
        /// </summary>
        public void AddTime(TimeSpan timeToAdd)
        {
            this.PlayTime += timeToAdd;

            this.isTimeUp = false;

            if (timeLast60)
            {
                if (this.PlayTime.TotalSeconds >= 60)
                {
                    this.timeLast60 = false;
                    blockBreaker.Stop();
                    Singleton<AudioPlayer>.Instance.SetMusicPitch(0.0f);
                }
            }
        }

        /// <summary>
        /// Outside trial mode the stage number goes up by one. When it reaches MaxStages, a round
        /// is complete: Round and the pattern advance, and the modulo wraps the stage back to 0.
        /// </summary>
        public void GoToNextStage()
        {
            #region Trial

            // 2ステージで終了

            if (SkylightGame.Instance.IsTrial)
            {
                if (Round == TrialMaxRounds)
                {
                    QuitGame();
                    return;
                }

                Round++;
                ReadyNewStage(TrialStage);
                return;
            }

            #endregion

            int nextStage = stageManager.CurrentStageNo + 1;
            if (nextStage == StageManager.MaxStages)
            {
                // 99周で終了
                if (Round == MaxRounds)
                {
                    QuitGame();
                    return;
                }

                this.Round++;
                currentStagePattern = (currentStagePattern + 1) % StageManager.MaxPatterns;
            }

            ReadyNewStage(nextStage % StageManager.MaxStages);
        }

        /// <summary>
        /// Integer division floors the result. On Normal, 20000 gives 2 eggs; on Hard, 20000 gives
        /// 1; on Expert, 14999 gives 0. Any other difficulty gives none.
        /// </summary>
        public int CalcBonusEggs(int bonus)
        {
            switch (this.Difficulty)
            {
                case Difficulty.Normal:
                    return bonus / 8000;

                case Difficulty.Hard:
                    return bonus / 12000;

                case Difficulty.Expert:
                    return bonus / 15000;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Left is the remaining-lives count that MainState checks for game over.
        /// </summary>
        public void AddBonusEggs(int bonus)
        {
            this.ScoreManager.Left += CalcBonusEggs(bonus);
        }

        /// <summary>
        /// Calls to these debug methods are removed from builds that do not define DEBUG_CONSOLE.
        /// </summary>
        [Conditional("DEBUG_CONSOLE")]
        public void DebugToggleGodMode()
        {
            actorManager.Torino.IsGod = !actorManager.Torino.IsGod;
        }

        /// <summary>
        /// A new StageManager is assigned to both this manager and the field so they share one
        /// instance, and ReadyNewStage then applies the new difficulty to Torino's speed.
        /// </summary>
        [Conditional("DEBUG_CONSOLE")]
        public void DebugChangeStage(int stageNo, Difficulty difficulty)
        {
            this.Difficulty = difficulty;
            scoreBoard.Reset();
            ScoreManager.Reset();
            stageManager = field.StageManager = new StageManager(difficulty, actorManager);
            ReadyNewStage(stageNo);
        }

        /// <summary>
        /// Takes effect only at the next ReadyNewStage, which reads the pattern.
        /// </summary>
        [Conditional("DEBUG_CONSOLE")]
        public void DebugChangeStagePattern(int patternNo)
        {
            this.currentStagePattern = patternNo;
        }

        /// <summary>
        /// Clears both time latches and restores music pitch, so the low-time checks in
        /// UpdatePlayTime can fire again for the new time.
        /// </summary>
        [Conditional("DEBUG_CONSOLE")]
        public void DebugChangePlayTime(TimeSpan newTime)
        {
            PlayTime = newTime;
            isTimeUp = false;
            timeLast60 = false;
            Singleton<AudioPlayer>.Instance.SetMusicPitch(0.0f);
        }

        [Conditional("DEBUG_CONSOLE")]
        public void DebugSetLeft(int left)
        {
            ScoreManager.SetLeftImmediately(left);
        }

        [Conditional("DEBUG_CONSOLE")]
        public void DebugRound(int round)
        {
            this.Round = round;
        }

        [Conditional("DEBUG")]
        private void DrawDebugInfo()
        {
        }

        /// <summary>
        /// The InputManager travels to the current state as the untyped argument.
        /// </summary>
        public void HandleInput(GameTime gameTime, InputManager input)
        {
            state.HandleInput(gameTime, this, input);
        }

        /// <summary>
        /// The background keeps animating while paused. The score widgets stop, and the state
        /// handles its own pause check.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            background.Update(gameTime);
            if (!Paused)
            {
                scoreBoard.Update(gameTime);
                ScoreIndicator.Update();
            }
            state.Update(gameTime, this, null);
        }

        /// <summary>
        /// Counts down, clamps at zero and latches isTimeUp, so the clock stays at zero until
        /// AddTime. Separately, the first frame under 60 seconds (for example 59.99) raises the
        /// pitch to 0.25 and starts the break sweep.
        /// </summary>
        private void UpdatePlayTime(GameTime gameTime)
        {
            if (!isTimeUp)
            {
                PlayTime -= gameTime.ElapsedGameTime;
                if (PlayTime < TimeSpan.Zero)
                {
                    PlayTime = TimeSpan.Zero;
                    isTimeUp = true;
                }
            }

            if (!timeLast60)
            {
                if (PlayTime.TotalSeconds < 60)
                {
                    timeLast60 = true;
                    Singleton<AudioPlayer>.Instance.SetMusicPitch(0.25f);
                    blockBreaker.Start();
                }
            }
        }

        /// <summary>
        /// States draw last, so banners and the rescue arrow appear over the field and the score
        /// widgets.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            var drawManager = Singleton<DrawManager>.Instance;
            background.Draw(gameTime);
            DrawGameField(gameTime);
            ScoreIndicator.Draw(gameTime);
            scoreBoard.Draw(gameTime);
            blockHolderSet.Draw(gameTime, drawManager.SpriteBatch);
            state.Draw(gameTime, this, null);
        }

        /// <summary>
        /// Swaps the viewport to the field's screen rectangle so field drawing uses field-local
        /// coordinates with (0, 0) at the field's top-left; the overlays below rely on this. The
        /// old viewport is restored before the shake effect.
        /// </summary>
        private void DrawGameField(GameTime gameTime)
        {
            GraphicsDevice graphicsDevice = Singleton<DrawManager>.Instance.GraphicsDevice;
            Viewport oldViewport = graphicsDevice.Viewport;

            // プレイフィールドのスクリーン上の矩形を得る
            Viewport newViewport = oldViewport;
            newViewport.X = (int)field.Position.X;
            newViewport.Y = (int)field.Position.Y;
            newViewport.Width = Field.ViewWidth;
            newViewport.Height = 600;

            graphicsDevice.Viewport = newViewport;

            field.DrawGrid();
            field.Draw(gameTime);
            if (stageManager.IsBossStage)
            {
                boss.Draw(gameTime);
            }
            actorManager.Draw(gameTime);
            fieldEffector.Draw(gameTime);

            // トリノが卵投入中
            if (carrier.Block != null)
            {
                // Darkens the whole field while a block is being carried.
                screen.ScreenManager.FillRectangle(
                    new Rectangle(0, 0, Field.ViewWidth, Field.ViewHeight),
                    new Color(0, 0, 0, 0.20f));
            }

            if (blockBreaker.IsRunning)
            {
                var drawManager = Singleton<DrawManager>.Instance;
                {
                    // The border pulse triples in speed, from 5 to 15 rad/s, once less than 30
                    // seconds remain.
                    float pulseSpeed;
                    if (this.PlayTime.TotalSeconds < 30)
                    {
                        pulseSpeed = 15.0f;
                    }
                    else
                    {
                        pulseSpeed = 5.0f;
                    }
                    float seconds = (float)gameTime.TotalGameTime.TotalSeconds;
                    float v = (float)Math.Sin(seconds * pulseSpeed) * 0.5f + 0.5f;
                    Color borderColor = new Color(1, 0, 0, v);

                    drawManager.Begin();

                    // Two 2-pixel red bars on the field's left and right edges, with alpha
                    // following the pulse.
                    drawManager.FillRectangle(
                        new Rectangle(0, 0, 2, Field.ViewHeight), borderColor);

                    drawManager.FillRectangle(
                        new Rectangle(Field.ViewWidth - 2, 0, 2, Field.ViewHeight),
                        borderColor);

                    drawManager.End();
                }

                // 壊しているポイント付近は緊張感を出す
                if (field.View.Contains(0, blockBreaker.BreakLine))
                {
                    // Highlights the row being broken with an additive green band, only while that
                    // row lies inside the view.
                    Vector2 screenPos = field.FieldMapToScreen(new Vector2(0, blockBreaker.BreakLine));

                    float seconds = (float)gameTime.TotalGameTime.TotalSeconds;
                    float v = (float)Math.Cos(seconds * 5.0f) * 0.5f + 0.5f;

                    drawManager.Begin(BlendState.Additive);
                    drawManager.FillRectangle(new Rectangle(0, (int)screenPos.Y, Field.ViewWidth, Field.TileSize), new Color(0.5f, 0.9f, 0, v * 0.8f));
                    drawManager.End();
                }
            }

            // スクリーン上のクリッピング矩形を戻す
            graphicsDevice.Viewport = oldViewport;

            // プレイフィールド全体のシェイク
            fieldEffector.PostShakeEffect();
        }

        /// <summary>
        /// Pausing is refused while a block is carried; it pushes the pause screen and halves the
        /// music volume. Unpausing restores the profile volume. MainState calls this only while
        /// unpaused, so the unpause branch is reached by callers outside MainState's input
        /// handling.
        /// </summary>
        public void TogglePause()
        {
            if (!Paused)
            {
                if (this.carrier.Block == null)
                {
                    Singleton<AudioPlayer>.Instance.Play(SoundEffect.Pause);
                    Singleton<AudioPlayer>.Instance.SetMusicVolume(SkylightGame.Instance.GameProfile.MusicVolume * 0.5f);
                    screen.ScreenManager.AddScreen(new PauseScreen(this));
                    Paused = true;
                }
            }
            else
            {
                Singleton<AudioPlayer>.Instance.Play(SoundEffect.Pause);
                Singleton<AudioPlayer>.Instance.SetMusicVolume(SkylightGame.Instance.GameProfile.MusicVolume);
                Paused = false;
            }
        }
    }
}
