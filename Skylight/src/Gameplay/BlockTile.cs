namespace Skylight.Gameplay
{
    /// <summary>
    /// Field tile values: 0 is empty, any other value packs a shape, a rotation and a size, the
    /// column of the shape's row in the tile sheet.
    /// </summary>
    static class BlockTile
    {
        public const int None = 0;

        /// <summary>
        /// Walls use the last column of the No1 row, a cell no No1 block uses.
        /// </summary>
        public const int WallTile = ((int)BlockShape.No1 << 8) | 15;

        public static int Encode(BlockShape shape, BlockRotation rotation, int size)
        {
            return ((int)shape << 8) | ((int)rotation << 4) | size;
        }

        public static void Decode(int tile, out BlockShape shape, out BlockRotation rotation, out int size)
        {
            shape = (BlockShape)(tile >> 8);
            rotation = (BlockRotation)((tile >> 4) & 3);
            size = tile & 15;
        }
    }
}
