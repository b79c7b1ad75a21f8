namespace Valnebex.Xna.Toolkit.SpriteTool
{
    /// <summary>
    /// Represents a single frame of animation for a sprite. 
    /// It associates a sprite frame index with a specific sprite pattern.
    /// </summary>
    public sealed class SpriteFrame
    {
        int index;
        SpritePattern pattern;

        internal SpriteFrame(int index, SpritePattern pattern)
        {
            this.index = index;
            this.pattern = pattern;
        }

        /// <summary>
        /// Gets a frame index for this frame.
        /// This would be a linear value from 0 to the number of frames in the sequence.
        /// </summary>
        public int Index
        {
            get => index;
        }

        /// <summary>
        /// The pattern used in this frame.
        /// </summary>
        public SpritePattern Pattern
        {
            get => pattern;
        }
    }
}
