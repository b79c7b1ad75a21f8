/*
 * Groups four block holders stacked vertically and routes grab, return, release and roll requests
 * to whichever one is hovered. At most one holder is recorded as grabbed; while it is, every
 * holder is marked inactive, and a return or release clears the record and reactivates them all.
 * Carrier must be assigned before the first Update, because each holder that has a block reads it
 * to detect hover.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Skylight.Gameplay
{
    class BlockHolderSet
    {
        private Texture2D texHolder;
        private Vector2 position;

        private List<BlockHolder> holders = new List<BlockHolder>(4);

        public BlockCarrier Carrier { get; set; }
        public BlockHolder GrabbedBlockHolder { get; private set; }

        public BlockHolderSet(Vector2 position)
        {
            this.position = position;

            texHolder = GlobalContentManager.GetContentManager("UI").Load<Texture2D>("BlockHolder");

            for (int i = 0; i < 4; i++) {
                // Holders sit 8 pixels in from the left edge and 72 apart, starting 32 down:
                // vertical offsets 32, 104, 176 and 248 for i from 0 to 3.
                var holder = new BlockHolder(this, new Vector2(position.X + 8, position.Y + 32 + i * 72));
                holders.Add(holder);
            }
        }

        public void Reset()
        {
            foreach (var holder in holders) {
                holder.Reset();
            }
        }

        public Block RequestGrabBlock()
        {
            // Repeated calls while a block is held return that same block instead of grabbing
            // another; null means nothing under the pointer could be grabbed.
            if (GrabbedBlockHolder != null) {
                return GrabbedBlockHolder.Block;
            }

            foreach (var holder in holders) {
                if (holder.IsMouseOver && holder.GrabBlock()) {
                    holders.ForEach(x => x.IsActive = false);
                    GrabbedBlockHolder = holder;
                    return GrabbedBlockHolder.Block;
                }
            }

            return null;

        }

        public void RequestReturnBlock(Point returnStartPosition)
        {
            if (GrabbedBlockHolder != null) {
                GrabbedBlockHolder.ReturnGrabbedBlock(returnStartPosition);
                GrabbedBlockHolder = null;

                holders.ForEach(x => x.IsActive = true);
            }
        }

        public void RequestReleaseBlock()
        {
            if (GrabbedBlockHolder != null) {
                GrabbedBlockHolder.ReleaseBlock();
                GrabbedBlockHolder = null;

                holders.ForEach(x => x.IsActive = true);
            }
        }

        public void RequestRollBlock(bool next)
        {
            // Only the first hovered holder is rolled.
            foreach (var holder in holders) {
                if (holder.IsMouseOver) {
                    holder.RollBlock(next);
                    break;
                }
            }
        }

        public void Update(GameTime gameTime)
        {
            foreach (var holder in holders) {
                holder.Update(gameTime);
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            spriteBatch.Draw(texHolder, position, Color.White);
            spriteBatch.End();

            // The hovered holder is drawn last so its enlarged block lies on top of its
            // neighbours.
            BlockHolder overBlockHolder = null;

            foreach (var holder in holders) {
                if (holder.IsMouseOver) {
                    overBlockHolder = holder;
                }
                else {
                    holder.Draw(gameTime, spriteBatch);
                }
            }

            if (overBlockHolder != null) {
                overBlockHolder.Draw(gameTime, spriteBatch);
            }
        }
    }
}
