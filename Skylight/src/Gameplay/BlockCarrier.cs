using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Skylight.Audio;
using Skylight.Gameplay.Actors;
using Skylight.Gameplay.Effects;
using Skylight.Screens;
using Skylight.UI;
using Valnebex.Xna.Toolkit.Components;
using Valnebex.Xna.Toolkit.Utilities;

namespace Skylight.Gameplay
{
    /// <summary>
    /// Carries a block from a holder to the field with the pointer: a click grabs it, a click on
    /// the field drops it where it fits, anywhere else (or the right button) sends it back.
    /// </summary>
    class BlockCarrier
    {
        private Field field;
        private ActorManager actorManager;
        private BlockHolderSet holders;
        private FixBlockEffect fixBlockEffect = new FixBlockEffect();

        /// <summary>
        /// The carried block (the holder's own instance), or null.
        /// </summary>
        public Block Block { get; private set; }

        /// <summary>
        /// The pointer in screen coordinates; the carried block is drawn centred on it.
        /// </summary>
        public Point Position { get; private set; }

        public BlockCarrier(Field field, ActorManager actorManager, BlockHolderSet holders)
        {
            this.field = field;
            this.actorManager = actorManager;
            this.holders = holders;
            holders.Carrier = this;
        }

        public void HandleInput(InputManager input)
        {
            Position = input.Pointer;
            var audio = Singleton<AudioPlayer>.Instance;

            if (Block == null) {
                if (input.LeftButton == MouseButtonState.NewPressed) {
                    Block = holders.RequestGrabBlock();
                    if (Block != null) {
                        audio.Play(SoundEffect.GrabBlock);
                    }
                }
                else if (input.BlockNextRotation || input.BlockPreviousRotation) {
                    holders.RequestRollBlock(input.BlockNextRotation);
                }
                return;
            }

            if (input.BlockNextRotation) {
                Block.RollNext();
                audio.Play(SoundEffect.RollBlock);
            }
            else if (input.BlockPreviousRotation) {
                Block.RollPrevious();
                audio.Play(SoundEffect.RollBlock);
            }

            if (input.LeftButton == MouseButtonState.NewPressed) {
                var location = GetDropLocation();
                if (field.CanDropBlock(Block, location) && !actorManager.IsOverlapBlock(Block, location)) {
                    Drop(location);
                }
                else {
                    ReturnBlock();
                }
            }
            else if (input.RightButton == MouseButtonState.NewPressed) {
                ReturnBlock();
            }
        }

        public void Update(GameTime gameTime)
        {
            fixBlockEffect.Update(gameTime);
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            fixBlockEffect.Draw(gameTime, spriteBatch, field.Position);

            if (Block == null) {
                return;
            }

            var blockSprite = Singleton<BlockSprite>.Instance;
            var position = Position.ToVector2();

            // Shadow and block at the field's scale, as the holder draws a hovered block.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            blockSprite.DrawFlash(spriteBatch, Block.Shape, Block.Rotation, position + new Vector2(2, 3), 2f, new Color(0, 0, 0, 128));
            blockSprite.Draw(spriteBatch, Block, position, 2f, Color.White);
            spriteBatch.End();
        }

        /// <summary>
        /// A block carried when the stage ends is released, so the holder set forgets the grab.
        /// </summary>
        public void Reset()
        {
            holders.RequestReleaseBlock();
            Block = null;
        }

        private void Drop(Point location)
        {
            field.PutBlock(Block, location);
            holders.RequestReleaseBlock();
            actorManager.GameplayManager.ScoreManager.NotifyBlockDropped();
            Singleton<AudioPlayer>.Instance.Play(SoundEffect.PutBlock);

            var size = GetSize();
            var centre = field.FieldMapToScreen(new Vector2(location.X, location.Y)) + new Vector2(size.X * 16, size.Y * 16);
            fixBlockEffect.Start(Block, centre);
            Block = null;
        }

        /// <summary>
        /// The holder flies the block back from a 64x64 box around the pointer.
        /// </summary>
        private void ReturnBlock()
        {
            holders.RequestReturnBlock(new Point(Position.X - 32, Position.Y - 32));
            Block = null;
        }

        /// <summary>
        /// The cell under the top-left corner of the block drawn centred on the pointer, rounded to
        /// the nearest cell.
        /// </summary>
        private Point GetDropLocation()
        {
            var size = GetSize();
            var pt = GameplayScreen.ScreenToField(Position);
            return field.ScreenToFieldMap(pt.X + (1 - size.X) * 16, pt.Y + (1 - size.Y) * 16);
        }

        /// <summary>
        /// Width and height in cells of the block as it is turned now.
        /// </summary>
        private Point GetSize()
        {
            var size = Point.Zero;
            for (int i = 0; i < 4; i++) {
                for (int j = 0; j < 4; j++) {
                    if (Block[i, j] != 0) {
                        size.X = System.Math.Max(size.X, j + 1);
                        size.Y = System.Math.Max(size.Y, i + 1);
                    }
                }
            }
            return size;
        }
    }
}
