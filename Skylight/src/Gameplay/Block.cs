using System;
using Microsoft.Xna.Framework;

namespace Skylight.Gameplay
{
    /// <summary>
    /// A block shape and its rotation as a 4x4 mask of field tiles, indexed [row, column]. The
    /// turned block always sits at the mask's top-left corner.
    /// </summary>
    class Block
    {
        /// <summary>
        /// The pictures of No1..No11 from BlockShape's comment, unturned; '#' is a cell. The size of
        /// a cell is its index row * 4 + column in this picture, so the placed tiles reproduce
        /// Blocks/No*.
        /// </summary>
        private static readonly string[][] Pictures = new string[][] {
            new[] { "#" },
            new[] { "##" },
            new[] { "##", "##" },
            new[] { "#", "#", "#" },
            new[] { ".#", ".#", "##" },
            new[] { ".#.", "###" },
            new[] { "##", ".#", ".#" },
            new[] { "#..", "..#", ".#." },
            new[] { "##", "#." },
            new[] { "##.", ".##" },
            new[] { ".#.", "###", ".#." },
        };

        private int[,] mask = new int[4, 4];

        public BlockShape Shape { get; private set; }
        public BlockRotation Rotation { get; private set; }

        public int this[int row, int column]
        {
            get { return mask[row, column]; }
        }

        public Block(BlockShape shape)
        {
            Shape = shape;
            BuildMask();
        }

        /// <summary>
        /// Turns the block 90 degrees clockwise.
        /// </summary>
        public void RollNext()
        {
            Rotation = (BlockRotation)(((int)Rotation + 1) % 4);
            BuildMask();
        }

        /// <summary>
        /// Turns the block 90 degrees counter-clockwise.
        /// </summary>
        public void RollPrevious()
        {
            Rotation = (BlockRotation)(((int)Rotation + 3) % 4);
            BuildMask();
        }

        public static float RotationToRadians(BlockRotation rotation)
        {
            return MathHelper.ToRadians(90 * (int)rotation);
        }

        /// <summary>
        /// Whether a cell of the block at fieldLoc (X column, Y row) lies in tiledBounds.
        /// </summary>
        public bool IsOverlapTileSpace(Point fieldLoc, Rectangle tiledBounds)
        {
            for (int i = 0; i < 4; i++) {
                for (int j = 0; j < 4; j++) {
                    if (mask[i, j] != 0 && tiledBounds.Contains(fieldLoc.X + j, fieldLoc.Y + i)) {
                        return true;
                    }
                }
            }

            return false;
        }

        private void BuildMask()
        {
            Array.Clear(mask, 0, mask.Length);
            var picture = Pictures[(int)Shape - 1];

            for (int r = 0; r < picture.Length; r++) {
                for (int c = 0; c < picture[r].Length; c++) {
                    if (picture[r][c] != '#') {
                        continue;
                    }

                    // Each clockwise quarter turn moves (row, col) of an h-row grid to (col, h - 1 - row)
                    // and swaps the grid's height and width.
                    int row = r, col = c, height = picture.Length, width = picture[0].Length;
                    for (int k = 0; k < (int)Rotation; k++) {
                        int turned = height - 1 - row;
                        row = col;
                        col = turned;
                        int swap = height; height = width; width = swap;
                    }

                    mask[row, col] = BlockTile.Encode(Shape, Rotation, r * 4 + c);
                }
            }
        }
    }
}
