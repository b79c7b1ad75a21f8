/*
 * Keeps removed field tiles and draws each one fading from opaque to clear over Duration seconds.
 * Callers add a tile with its pixel position, Update ages every tile and drops those at or past
 * Duration, and Draw renders the rest in a single batch.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Valnebex.Xna.Toolkit.Utilities;

namespace Skylight.Gameplay.Effects
{
    /// <summary>
    /// Field tiles taken away by Field.FadeOutBlock, each fading out in place over half a second.
    /// </summary>
    internal class FadeOutBlockEffect
    {
        private const float Duration = 0.5f;

        private class FadingTile
        {
            public int Tile;
            public Vector2 Position;
            public float Time;
        }

        private List<FadingTile> tiles = new List<FadingTile>();

        /// <summary>
        /// The position is the tile's top-left pixel in the field.
        /// </summary>
        public void AddFadeOutBlock(int tile, Vector2 position)
        {
            tiles.Add(new FadingTile { Tile = tile, Position = position });
        }

        public void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Ageing comes before removal, so a tile is dropped on the Update where its Time
            // reaches Duration, and Draw never sees an alpha below zero.
            tiles.ForEach(x => x.Time += dt);
            tiles.RemoveAll(x => x.Time >= Duration);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (tiles.Count == 0)
            {
                return;
            }

            BlockSprite blockSprite = Singleton<BlockSprite>.Instance;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            foreach (var tile in tiles)
            {
                // Alpha falls linearly from 1 to 0, so a tile 0.25 s in draws at half opacity.
                blockSprite.DrawTile(spriteBatch, tile.Tile, (int)tile.Position.X, (int)tile.Position.Y, 2f,
                    new Color(1f, 1f, 1f, 1f - tile.Time / Duration));
            }
            spriteBatch.End();
        }
    }
}
