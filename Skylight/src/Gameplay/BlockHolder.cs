/*
 * Manages one slot that offers a random block to the player's pointer, using a state machine of
 * five nested states looked up by name. Each frame Update advances the shared scale and flash
 * tweens and then runs the current state, which reads the owner's carrier to decide when the
 * pointer hovers; Draw hands off to the current state. The owning set calls GrabBlock, then either
 * ReturnGrabbedBlock or ReleaseBlock; a release empties the slot and starts a timer, after which a
 * new block pops in. States pass visuals to each other through currentScaleTweener, which an
 * Enter, a Leave or ReturnGrabbedBlock swaps to one of the stored tweens.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Valnebex.Xna.Extensions;
using Valnebex.Xna.Toolkit.Tweening;
using Valnebex.Xna.Toolkit.Tweening.Easing;
using Valnebex.Xna.Toolkit.Utilities;

namespace Skylight.Gameplay
{
    class BlockHolder
    {
        private static readonly int BlockShapeCount = EnumHelper.GetValues<BlockShape>().Length;
        /// <summary>
        /// Drawing uniformly from these twelve entries gives No11 two chances in twelve and every
        /// other listed shape one.
        /// </summary>
        private static readonly BlockShape[] NextBlockTable = new BlockShape[] {
            BlockShape.No1, BlockShape.No2, BlockShape.No3, BlockShape.No4,
            BlockShape.No5, BlockShape.No6, BlockShape.No7, BlockShape.No8,
            BlockShape.No9, BlockShape.No10, BlockShape.No11, BlockShape.No11,
        };

        #region States

        /// <summary>
        /// Base for the holder's states: by default it draws the block at the size given by
        /// whichever scale tween is current, so a state overrides Draw only to add or suppress
        /// visuals.
        /// </summary>
        abstract class State : State<BlockHolder>
        {
            public override void Draw(GameTime gameTime, BlockHolder that, object argument)
            {
                var spriteBatch = argument as SpriteBatch;
                var scale = that.currentScaleTweener.GetPositionByIndex(0);

                that.DrawBlock(spriteBatch, scale);

                base.Draw(gameTime, that, argument);
            }

            /// <summary>
            /// Used while hovered: draws the block, then an additive glow over it whose alpha comes
            /// from the looping flash tween.
            /// </summary>
            protected void DrawBlockWithFlash(GameTime gameTime, BlockHolder that, SpriteBatch spriteBatch)
            {
                var scale = that.currentScaleTweener.GetPositionByIndex(0);
                var flashAlpha = that.flashTweener.GetPositionByIndex(0);

                that.DrawBlock(spriteBatch, scale);
                that.DrawBlockFlash(spriteBatch, scale, flashAlpha);
            }
        }

        sealed class IdleState : State
        {
            public override string Name
            {
                get { return "Idle"; }
            }

            public override void Update(GameTime gameTime, BlockHolder that, object argument)
            {
                // With an empty slot the state waits on the refill timer that ReleaseBlock
                // started; once the callback reports finished, NewBlockState creates the block.
                if (that.Block == null) {
                    that.nextBlockTimer.Update(gameTime.GetElapsedGameSeconds(), finished =>
                    {
                        if (finished) {
                            that.state.ChangeState("NewBlock");
                        }
                    });
                }
                else {
                    // Hover needs both an empty carrier and the pointer inside the 64 by 64
                    // bounds, so moving over a slot while carrying a block does not highlight it.
                    if (that.owner.Carrier.Block == null && that.clickableBounds.Contains(that.owner.Carrier.Position)) {
                        that.state.ChangeState("Over");
                        return;
                    }
                }
            }
        }

        sealed class NewBlockState : State
        {
            public override string Name
            {
                get { return "NewBlock"; }
            }

            public override void Enter(BlockHolder that)
            {
                // NextBlock fills only an empty slot; the leave tween, from scale 2 down to 1 with
                // an elastic ease, makes the new block pop in.
                that.NextBlock();

                that.currentScaleTweener = that.leaveScaleTweener;
                that.currentScaleTweener.Rewind();

                that.flashTweener.Rewind();

                base.Enter(that);
            }

            public override void Update(GameTime gameTime, BlockHolder that, object argument)
            {
                // Hover is not detected until the pop-in tween completes and the state returns to
                // Idle.
                if (that.currentScaleTweener.IsCompleted) {
                    that.state.ChangeState("Idle");
                }
            }
        }

        sealed class OverState : State
        {
            public override string Name
            {
                get { return "Over"; }
            }

            public override void Enter(BlockHolder that)
            {
                Singleton<Audio.AudioPlayer>.Instance.Play(Audio.SoundEffect.PointerOn);

                // Hovering grows the block from scale 1 to 2 over half a second, and the glow
                // tween is rewound so each hover starts its flash afresh.
                that.currentScaleTweener = that.enterScaleTweener;
                that.currentScaleTweener.Rewind();

                that.flashTweener.Rewind();

                base.Enter(that);
            }

            public override void Leave(BlockHolder that)
            {
                // Leaving hover swaps in the tween from 2 back to 1, so the block shrinks back to
                // its resting size.
                that.currentScaleTweener = that.leaveScaleTweener;
                that.currentScaleTweener.Rewind();

                base.Leave(that);
            }

            public override void Update(GameTime gameTime, BlockHolder that, object argument)
            {
                // Leaving the bounds drops back to Idle; while the pointer stays inside, the hover
                // persists.
                if (that.clickableBounds.Contains(that.owner.Carrier.Position)) {
                    if (that.Block == null) {
                        return;
                    }
                }
                else {
                    that.state.ChangeState("Idle");
                }
            }

            public override void Draw(GameTime gameTime, BlockHolder that, object argument)
            {
                base.DrawBlockWithFlash(gameTime, that, argument as SpriteBatch);
            }
        }

        sealed class GrabbedState : State
        {
            public override string Name
            {
                get { return "Grabbed"; }
            }

            /// <summary>
            /// While grabbed the holder neither updates nor draws its block, but Block stays set
            /// until ReleaseBlock clears it.
            /// </summary>
            public override void Update(GameTime gameTime, BlockHolder that, object argument) { }

            public override void Draw(GameTime gameTime, BlockHolder that, object argument) { }
        }

        sealed class ReturningState : State
        {
            public override string Name
            {
                get { return "Returning"; }
            }

            public override void Leave(BlockHolder that)
            {
                // After landing, the block shrinks from the fixed scale 2 it kept in flight back
                // to 1.
                that.currentScaleTweener = that.leaveScaleTweener;
                that.currentScaleTweener.Rewind();

                base.Leave(that);
            }

            public override void Update(GameTime gameTime, BlockHolder that, object argument)
            {
                // Moves blockPosition along the two-value tween built in ReturnGrabbedBlock, index
                // 0 for X and index 1 for Y, ending at the slot's corner.
                that.returnTweener.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                that.blockPosition = new Vector2(
                    that.returnTweener.GetPositionByIndex(0),
                    that.returnTweener.GetPositionByIndex(1));

                if (that.returnTweener.IsCompleted) {
                    Singleton<Audio.AudioPlayer>.Instance.Play(Audio.SoundEffect.PutBlock);
                    that.state.ChangeState("Idle");
                }
            }
        }

        #endregion

        /// <summary>
        /// Source of the shared carrier, whose block and position decide hover.
        /// </summary>
        private BlockHolderSet owner;
        /// <summary>
        /// States are found by the strings in their Name properties, so every ChangeState argument
        /// and every name check in this class must match those strings exactly.
        /// </summary>
        private StateManager<BlockHolder> state = new StateManager<BlockHolder>();
        /// <summary>
        /// Only the size is fixed here; the constructor moves X and Y to the slot position, and the
        /// same corner is the return flight's target.
        /// </summary>
        private Rectangle clickableBounds = new Rectangle(0, 0, 64, 64);
        private ActionTimer nextBlockTimer = new ActionTimer();

        private Tweener returnTweener;
        private Tweener enterScaleTweener = new Tweener(1, 2, 0.5f, Elastic.EaseOut);
        private Tweener leaveScaleTweener = new Tweener(2, 1, 0.5f, Elastic.EaseOut);
        /// <summary>
        /// Constant scale 2, used during the return flight so the block keeps its hovered size.
        /// </summary>
        private Tweener returnScaleTweener = new Tweener(2, 2, 0f);
        /// <summary>
        /// Starts as a steady scale 1; states replace it by reference with one of the tweens above,
        /// and Update advances whichever one is current.
        /// </summary>
        private Tweener currentScaleTweener = new Tweener(1, 1, 0f);
        /// <summary>
        /// Glow alpha from 0.5 down to 0 over 0.8 seconds; the constructor makes it loop.
        /// </summary>
        private Tweener flashTweener = new Tweener(0.5f, 0, 0.8f, Sine.EaseInOut);

        public Block Block { get; private set; }
        public float NextBlockInterval { get; set; }
        public Rectangle ClickableBounds { get { return clickableBounds; } }

        /// <summary>
        /// Top-left corner the block is drawn from; only the return flight moves it.
        /// </summary>
        private Vector2 blockPosition;

        public bool IsActive { get; set; }
        public bool IsMouseOver
        {
            get { return (state.CurrentState.Name == "Over"); }
        }

        public BlockHolder(BlockHolderSet owner, Vector2 position)
        {
            this.owner = owner;
            clickableBounds.X = (int)position.X;
            clickableBounds.Y = (int)position.Y;
            blockPosition = position;

            IsActive = true;
            NextBlockInterval = 3f;

            flashTweener.IsLooping = true;

            // All five states are registered before the first ChangeState, since names are
            // resolved against this list.
            state.States.Add(new IdleState());
            state.States.Add(new NewBlockState());
            state.States.Add(new OverState());
            state.States.Add(new GrabbedState());
            state.States.Add(new ReturningState());
            state.ChangeState("Idle");

            // Reset creates the first block, because Block is still null at this point.
            Reset();
        }

        /// <summary>
        /// Restores activity and the three-second refill interval; an existing block is kept
        /// because NextBlock only fills an empty slot.
        /// </summary>
        public void Reset()
        {
            IsActive = true;
            NextBlockInterval = 3f;

            NextBlock();
            state.ChangeState("Idle");
        }

        public bool GrabBlock()
        {
            // A grab succeeds only while hovered with a block present; otherwise the state is left
            // unchanged and the caller gets false.
            if (state.CurrentState.Name == "Over" && Block != null) {
                state.ChangeState("Grabbed");
                return true;
            }

            return false;
        }

        public void ReturnGrabbedBlock(Point returnStartPosition)
        {
            // Ignored unless grabbed. Example: released at (300, 150) for a slot whose corner is
            // (408, 32), the block flies from (300, 150) to (408, 32) over half a second with a
            // back ease, held at scale 2 until Returning's Leave starts the shrink.
            if (state.CurrentState.Name == "Grabbed") {
                returnTweener = new Tweener(
                    new float[] { returnStartPosition.X, returnStartPosition.Y },
                    new float[] { clickableBounds.X, clickableBounds.Y }, 0.5f, Back.EaseInOut);
                returnTweener.Start();

                blockPosition = returnStartPosition.ToVector2();
                currentScaleTweener = returnScaleTweener;
                state.ChangeState("Returning");
            }
        }

        public bool ReleaseBlock()
        {
            // Gives the block away for good: the slot empties and the refill timer starts, which
            // Idle counts down before NewBlock makes a replacement; returns false unless grabbed.
            if (state.CurrentState.Name == "Grabbed") {
                Block = null;

                nextBlockTimer.Start(NextBlockInterval);
                state.ChangeState("Idle");
                return true;
            }

            return false;
        }

        public bool RollBlock(bool next)
        {
            // Rotating is allowed only on the hovered block; both directions play the same sound.
            if (Block != null && state.CurrentState.Name == "Over") {
                if (next) {
                    Block.RollNext();
                    Singleton<Audio.AudioPlayer>.Instance.Play(Audio.SoundEffect.RollBlock);
                }
                else {
                    Block.RollPrevious();
                    Singleton<Audio.AudioPlayer>.Instance.Play(Audio.SoundEffect.RollBlock);
                }

                return true;
            }

            return false;
        }

        public void Update(GameTime gameTime)
        {
            var elapsedTime = gameTime.GetElapsedGameSeconds();
            // Tweens advance before the state runs, so a state that tests IsCompleted sees this
            // frame's progress.
            currentScaleTweener.Update(elapsedTime);
            flashTweener.Update(elapsedTime);

            state.Update(gameTime, this, null);
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            state.Draw(gameTime, this, spriteBatch);
        }

        private void NextBlock()
        {
            if (Block != null) {
                return;
            }

            // Picks an entry uniformly through the shared random source.
            var blockShape = NextBlockTable[RandomManager.Random.Next(NextBlockTable.Length)];
            Block = new Block(blockShape);
        }

        private void DrawBlock(SpriteBatch spriteBatch, float scale)
        {
            // Each draw opens its own sprite batch with point filtering. A shadow made from the
            // block's white silhouette goes first, offset 2 right and 3 down in half-transparent
            // black, then the block itself, grayed while the holder is inactive.
            if (Block == null) {
                return;
            }

            var blockSprite = Singleton<BlockSprite>.Instance;
            var drawPosition = GetBlockDrawPosition(this.blockPosition);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            spriteBatch.GraphicsDevice.SetAllTextureFilter(0, TextureFilter.Point);

            blockSprite.DrawFlash(spriteBatch, Block.Shape, Block.Rotation,
                drawPosition + new Vector2(2, 3), scale, new Color(0, 0, 0, 128));
            blockSprite.Draw(spriteBatch, Block,
                drawPosition, scale, IsActive ? Color.White : Color.Gray);

            spriteBatch.End();
        }

        private void DrawBlockFlash(SpriteBatch spriteBatch, float scale, float flashAlpha)
        {
            if (Block == null) {
                return;
            }

            var blockSprite = Singleton<BlockSprite>.Instance;

            // With additive blending the pale yellow silhouette's contribution is scaled by
            // flashAlpha, so at alpha 0 the block looks unchanged.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
            spriteBatch.GraphicsDevice.SetAllTextureFilter(0, TextureFilter.Point);

            blockSprite.DrawFlash(spriteBatch, Block.Shape, Block.Rotation,
                GetBlockDrawPosition(blockPosition), scale, new Color(new Vector4(1f, 1f, 0.5f, flashAlpha)));

            spriteBatch.End();
        }

        /// <summary>
        /// Needs a non-null Block; callers check first. Centres the shape's bounds inside the
        /// 64-pixel slot and returns the bounds centre, which the sprite draws use as pivot.
        /// Example: corner (100, 200) with bounds 32 by 48 gives (100 + 16 + 16, 200 + 24 + 8) =
        /// (132, 232).
        /// </summary>
        private Vector2 GetBlockDrawPosition(Vector2 position)
        {
            var blockSprite = Singleton<BlockSprite>.Instance;
            var blockBounds = blockSprite.GetBlockBounds(Block.Shape);
            var drawPosition = blockSprite.LeftUpperCornerToCenter(position, Block.Shape);

            drawPosition.X += (64 - blockBounds.Width) / 2;
            drawPosition.Y += (64 - blockBounds.Height) / 2;
            return drawPosition;
        }
    }
}
