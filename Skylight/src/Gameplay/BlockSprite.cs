/*
 * Loads and renders block graphics as a singleton. It keeps one whole-block texture per shape, a
 * generated white-silhouette texture per shape for shadows and glows, a tile sheet for single
 * cells, and a bounds rectangle per shape. LoadContent must run before any draw, since every
 * lookup indexes arrays it fills, and all per-shape arrays are indexed by the shape's numeric
 * value minus one. In the tile sheet, rows follow the shape and columns follow the decoded size,
 * each cell 16 pixels square; integer tiles are unpacked by BlockTile.Decode.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Valnebex.Xna.Extensions;
using Valnebex.Xna.Toolkit.Utilities;

namespace Skylight.Gameplay
{
    class BlockSprite : Singleton<BlockSprite>
    {
        private const string BlockContentRoot = "Blocks/";

        private Texture2D tileTexture;
        private Texture2D[] blockTextures;
        private Texture2D[] flashTextures;
        private Rectangle[] blockBounds;

        #region Properties

        public Texture2D TileTexture { get { return tileTexture; } }

        #endregion

        private BlockSprite() { }

        public void LoadContent()
        {
            var contentManager = GlobalContentManager.GetContentManager("Gameplay");

            tileTexture = contentManager.Load<Texture2D>("Blocks/BlockTiles");
            // Each rectangle gives the extent of a whole-block image; its centre becomes the
            // rotation pivot.
            blockBounds = contentManager.Load<Rectangle[]>("Blocks/BlockBounds");

            CreateBlockTextures(contentManager);
        }

        public void UnloadContent()
        {
            // Disposes both per-shape texture arrays; the tile sheet is not touched here.
            foreach (var texture in blockTextures) {
                texture.Dispose();
            }

            foreach (var texture in flashTextures) {
                texture.Dispose();
            }
        }

        private Texture2D GetBlockTexture(BlockShape shape)
        {
            return blockTextures[(int)shape - 1];
        }

        private Texture2D GetFlashTexture(BlockShape shape)
        {
            return flashTextures[(int)shape - 1];
        }

        #region Blocks

        public Rectangle GetBlockBounds(BlockShape shape)
        {
            return blockBounds[(int)shape - 1];
        }

        /// <summary>
        /// Adds half the bounds size to a left upper corner. That lands on the point where the
        /// bounds centre pivot is drawn.
        /// </summary>
        public Vector2 LeftUpperCornerToCenter(Vector2 position, BlockShape shape)
        {
            var blockBounds = GetBlockBounds(shape);
            // Uses integer halves: bounds 33 by 20 add (16, 10).
            var offset = new Vector2(blockBounds.Width / 2, blockBounds.Height / 2);

            offset.X += position.X;
            offset.Y += position.Y;
            return offset;
        }

        /// <summary>
        /// Gets the center position of the bounding rectangle.
        /// </summary>
        /// <returns>The center position of the bounding rectangle.</returns>
        private Vector2 GetBlockBoundsCenter(BlockShape shape)
        {
            // Unlike LeftUpperCornerToCenter, this includes the bounds' X and Y, giving a pivot in
            // the texture's own pixel space.
            var blockBounds = this.blockBounds[(int)shape - 1];
            return new Vector2(blockBounds.X + blockBounds.Width / 2,
                blockBounds.Y + blockBounds.Height / 2);
        }

        #endregion
        #region Broken Blocks

        private static Point GetBreakPieceOffset(BrokenBlockPiece piece)
        {
            // Places a quarter of a broken tile in a 2 by 2 grid; UpperLeft and any other value
            // stay at (0, 0).
            var offset = new Point(0, 0);

            switch (piece) {
                case BrokenBlockPiece.UpperRight:
                    offset.X = 1; break;
                case BrokenBlockPiece.LowerLeft:
                    offset.Y = 1; break;
                case BrokenBlockPiece.LowerRight:
                    offset.X = 1; offset.Y = 1; break;
                default: break;
            }

            return offset;
        }

        /// <summary>
        /// Gets a texture rectangle of a broken block piece.
        /// </summary>
        /// <param name="tile">A block.</param>
        /// <param name="piece">A piece of the block.</param>
        public static Rectangle GetBrokenPieceTextureRectangle(int tile, BrokenBlockPiece piece)
        {
            // Zero or negative values mean an empty cell and yield an empty rectangle, as does a
            // decoded shape of None.
            if (tile <= 0) {
                return new Rectangle(0, 0, 0, 0);
            }

            BlockShape shape;
            BlockRotation rotation;
            int size;
            BlockTile.Decode(tile, out shape, out rotation, out size);

            if (shape == BlockShape.None) {
                return new Rectangle(0, 0, 0, 0);
            }

            var offset = GetBreakPieceOffset(piece);
            // Each piece is an 8-pixel quarter of a 16-pixel sheet cell. Example: size 2, shape
            // value 3 and LowerRight give (2*16 + 8, 2*16 + 8) = (40, 40).
            return new Rectangle(
                size * 16 + offset.X * (16 / 2),
                ((int)shape - 1) * 16 + offset.Y * (16 / 2),
                8, 8);
        }

        #endregion

        public void DrawTile(SpriteBatch spriteBatch, int tile,
            int x, int y, float scale, Color color)
        {
            if (tile <= 0) {
                return;
            }

            BlockShape shape;
            BlockRotation rotation;
            int size;
            BlockTile.Decode(tile, out shape, out rotation, out size);

            if (shape == BlockShape.None) {
                return;
            }

            // Half the scaled tile size, truncated: scale 1.5 gives (int)24 / 2 = 12. Because the
            // pivot is the 16-pixel cell's centre, drawing at x + 12 puts the scaled tile's
            // top-left at x.
            var offsetScale = (int)((16 * scale)) / 2;

            // Each rotation step turns the tile a further 90 degrees about its centre.
            var angle = MathHelper.ToRadians(90 * (int)rotation);
            var pivot = new Vector2(8, 8);
            var rect = new Rectangle(size * 16, ((int)shape - 1) * 16, 16, 16);

            spriteBatch.Draw(tileTexture, new Vector2(x + offsetScale, y + offsetScale),
                rect, color, angle, pivot, scale, SpriteEffects.None, 0);
        }

        public void DrawTiles(SpriteBatch spriteBatch, int[,] field,
            Rectangle viewRectangle, Vector2 position, float scale, Color color)
        {
            // Cell spacing uses the truncated scaled size, while each texture is drawn at the
            // exact scale.
            var tileSize = (int)(16 * scale);
            var tileHalfSize = tileSize / 2;
            var sourceRect = new Rectangle(0, 0, 16, 16);
            var pivot = new Vector2(8, 8);
            var drawPosition = Vector2.Zero;

            // viewRectangle is measured in field cells and field is indexed row first; cells are
            // placed relative to the view's top-left cell. Example: scale 2 gives 32-pixel cells,
            // so the cell three columns right of viewRectangle.X is centred at position.X + 16 +
            // 96.
            for (int y = viewRectangle.Top; y < viewRectangle.Bottom; y++) {
                for (int x = viewRectangle.Left; x < viewRectangle.Right; x++) {
                    Int32 tile = field[y, x];

                    if (tile > 0) {
                        // Decode from 32-bit
                        BlockShape shape;
                        BlockRotation rotation;
                        int size;
                        BlockTile.Decode(tile, out shape, out rotation, out size);

                        sourceRect.X = size * 16;
                        sourceRect.Y = ((int)shape - 1) * 16;

                        drawPosition.X = position.X + tileHalfSize + (x - viewRectangle.X) * tileSize;
                        drawPosition.Y = position.Y + tileHalfSize + (y - viewRectangle.Y) * tileSize;
                        var angle = MathHelper.ToRadians(90 * (int)rotation);

                        spriteBatch.Draw(tileTexture, drawPosition, sourceRect, color, angle, pivot, scale, SpriteEffects.None, 0);
                    }
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch, BlockShape shape, BlockRotation rotation, Vector2 position, float scale, Color color)
        {
            // A None shape draws nothing; other shapes rotate about their bounds centre, so
            // position is where that centre lands.
            if (shape == BlockShape.None) {
                return;
            }

            var texture = GetBlockTexture(shape);
            var pivot = GetBlockBoundsCenter(shape);

            spriteBatch.Draw(texture, position, null, color, Block.RotationToRadians(rotation), pivot, scale, SpriteEffects.None, 0);
        }

        public void Draw(SpriteBatch spriteBatch, Block block, Vector2 position, float scale, Color color)
        {
            Draw(spriteBatch, block.Shape, block.Rotation, position, scale, color);
        }

        public void DrawFlash(SpriteBatch spriteBatch, BlockShape shape, BlockRotation rotation, Vector2 position, float scale, Color color)
        {
            // Same as Draw but with the silhouette, so the colour argument alone sets the tint
            // while the source alpha gives the outline.
            if (shape == BlockShape.None) {
                return;
            }

            var texture = GetFlashTexture(shape);
            var pivot = GetBlockBoundsCenter(shape);

            spriteBatch.Draw(texture, position, null, color, Block.RotationToRadians(rotation), pivot, scale, SpriteEffects.None, 0);
        }

        public void DrawBloom(SpriteBatch spriteBatch, Block block, Vector2 position, float scale, Color color)
        {
            // The bloom uses the same silhouette draw as DrawFlash.
            DrawFlash(spriteBatch, block.Shape, block.Rotation, position, scale, color);
        }

        private void CreateBlockTextures(ContentManager content)
        {
            // One texture per enum value minus one, loaded as No1, No2 and onward so that index i
            // holds shape value i + 1.
            int length = EnumHelper.GetValues<BlockShape>().Length - 1;
            blockTextures = new Texture2D[length];
            flashTextures = new Texture2D[length];

            for (int i = 0; i < length; i++) {
                blockTextures[i] = content.Load<Texture2D>(BlockContentRoot + "No" + (i + 1));
                flashTextures[i] = CreateFlashTexture(blockTextures[i]);
            }
        }

        /// <summary>
        /// Creates a flash texture by coloring the given base texture to white.
        /// </summary>
        /// <param name="baseTexture">The texture to make the flash texture of.</param>
        /// <returns>Color of texture are changed.</returns>
        private static Texture2D CreateFlashTexture(Texture2D baseTexture)
        {
            // A same-sized colour texture without mipmaps receives the converted pixels.
            var flashTexture = new Texture2D(
                baseTexture.GraphicsDevice,
                baseTexture.Width,
                baseTexture.Height,
                false,
                SurfaceFormat.Color);
            var colors = new Color[flashTexture.Width * flashTexture.Height];

            // Makes white out of the texture.
            baseTexture.GetData(colors);

            // Keeps each pixel's alpha and sets red, green and blue to full, so the result is the
            // image's shape in white, and tinting it at draw time recolours it entirely.
            for (int i = 0; i < colors.Length; i++) {
                colors[i] = new Color(255, 255, 255, (int)colors[i].A);
            }

            // Assigns the data to the texture.
            flashTexture.SetData(colors);

            return flashTexture;
        }
    }
}
