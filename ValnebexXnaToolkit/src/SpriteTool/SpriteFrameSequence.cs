using System.Collections.ObjectModel;

namespace Valnebex.Xna.Toolkit.SpriteTool
{
    /// <summary>
    /// Represents a sequence of frames that loops to represent movement or action of the sprite.
    /// </summary>
    public sealed class SpriteFrameSequence : ReadOnlyCollection<SpriteFrame>
    {
        string name;
        int duration;

        internal SpriteFrameSequence(string name, int duration, SpriteFrame[] frames)
            : base(frames)
        {
            this.name = name;
            this.duration = duration;
        }

        /// <summary>
        /// Gets the name assigned to this sprite sequence.
        /// </summary>
        public string Name
        {
            get => name;
        }

        /// <summary>
        /// Gets the duration of the sequence, in frames.
        /// </summary>
        public int Duration
        {
            get => duration;
        }

        /// <summary>
        /// Gets the first frame in this sprite sequence.
        /// </summary>
        public SpriteFrame FirstFrame
        {
            // Throws on an empty sequence.
            get => this[0];
        }

        /// <summary>
        /// Gets the last frame in this sprite sequence.
        /// </summary>
        public SpriteFrame LastFrame
        {
            get => this[Count - 1];
        }

        /// <summary>
        /// Gets the frame with a specific index.
        /// The closest matching frame to the index specified will be returned.
        /// Frames all contain a range, so a specific <paramref name="frameIndex"/> will be contained in a frame. 
        /// </summary>
        /// <param name="frameIndex">The desired index of the frame.</param>
        /// <returns></returns>
        public SpriteFrame GetFrame(int frameIndex)
        {
            // Searches from the end for the last frame whose index is at or below frameIndex; this
            // assumes frames are stored in rising index order.
            for (int i = Count - 1; i >= 0; i--)
            {
                if (frameIndex >= this[i].Index)
                {
                    return this[i];
                }
            }

            // An index below every frame falls back to the first frame; an empty sequence throws
            // here.
            return this[0];
        }
    }
}
