/*
 * Loads a sprite's texture, frame rate, tag, patterns and named frame sequences from a compiled
 * content stream, then exposes them read-only apart from the settable tag. Read is the only way to
 * build an instance. It loads the texture from a name read from the stream, joined with the
 * asset's directory, then reads fps and tag, and calls ReadPatterns before ReadSequences. That
 * order has to match the stream layout. It is also needed because ReadSequenceFrames looks up each
 * frame's pattern by name in the patterns field, which ReadPatterns fills.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Valnebex.Xna.Toolkit.SpriteTool
{
    /// <summary>
    /// Contains the shared data set for a sprite, including the sprite patterns for each frame of the sprite, all of the animation sequences for the sprite, and the source texture.
    /// </summary>
    public sealed class SpriteData
    {
        Texture2D texture;
        int fps;
        SpritePatternCollection patterns;
        SpriteFrameSequenceCollection sequences;
        object tag;

        /// <summary>
        /// Gets the source texture.
        /// </summary>
        public Texture2D Texture
        {
            get => texture;
        }

        /// <summary>
        /// Gets the number of frames played per second during playback.
        /// </summary>
        public int Fps
        {
            get => fps;
        }

        /// <summary>
        /// Gets the sprite patterns.
        /// </summary>
        public SpritePatternCollection Patterns
        {
            get => patterns;
        }

        /// <summary>
        /// Gets the sprite animation sequences.
        /// </summary>
        public SpriteFrameSequenceCollection Sequences
        {
            get => sequences;
        }

        /// <summary>
        /// Gets or sets the sprite tag.
        /// </summary>
        public object Tag
        {
            get => tag;
            set => tag = value;
        }

        /// <summary>
        /// Private so that instances come only from Read, which fills every field.
        /// </summary>
        SpriteData()
        {

        }

        internal static SpriteData Read(ContentReader input, string rootDirectory)
        {
            var data = new SpriteData();

            // read texture
            string textureAsset = Path.Combine(rootDirectory, input.ReadString());
            // Loads the texture through the same ContentManager that is reading this sprite, so
            // the texture path is relative to the sprite asset's folder.
            data.texture = input.ContentManager.Load<Texture2D>(textureAsset);

            // read fps
            data.fps = input.ReadInt32();

            // read tag
            data.tag = input.ReadObject<object>();

            // read patterns
            data.ReadPatterns(input, data.texture);

            // read sprite sequences
            data.ReadSequences(input);

            return data;
        }

        void ReadPatterns(ContentReader input, Texture2D texture)
        {
            // Every list in the stream begins with an Int32 count, and a count of zero gives an
            // empty array. Every pattern here receives the same texture that Read loaded.
            var patterns = new SpritePattern[input.ReadInt32()];

            for (int i = 0; i < patterns.Length; i++)
            {
                // These reads must follow the writer's field order exactly, because any mismatch
                // shifts every later value in the stream.
                var name = input.ReadString();
                Vector2 origin = input.ReadVector2();
                SpriteEffects flip = input.ReadObject<SpriteEffects>();
                object tag = input.ReadObject<object>();
                Rectangle drawBounds = input.ReadObject<Rectangle>();
                SpritePatternPart[] parts = ReadPatternParts(input);
                Rectangle[] collisions = ReadPatternCollisions(input);

                patterns[i] = new SpritePattern(name, texture, origin, flip, drawBounds, parts, collisions, tag);
            }

            this.patterns = new SpritePatternCollection(patterns);
        }

        static SpritePatternPart[] ReadPatternParts(ContentReader input)
        {
            var parts = new SpritePatternPart[input.ReadInt32()];

            for (int i = 0; i < parts.Length; i++)
            {
                Point offset = input.ReadObject<Point>();
                // The offset is stored as an integer Point and widened to a Vector2, which becomes
                // the part's origin.
                Vector2 origin = new Vector2(offset.X, offset.Y);
                Rectangle source = input.ReadObject<Rectangle>();
                Color color = input.ReadObject<Color>();
                float rotation = input.ReadSingle();
                SpriteEffects flip = input.ReadObject<SpriteEffects>();
                object tag = input.ReadObject<object>();

                parts[i] = new SpritePatternPart(origin, source, color, rotation, flip, tag);
            }

            return parts;
        }

        static Rectangle[] ReadPatternCollisions(ContentReader input)
        {
            var collisions = new Rectangle[input.ReadInt32()];

            for (int i = 0; i < collisions.Length; i++)
            {
                collisions[i] = input.ReadObject<Rectangle>();
            }

            return collisions;
        }

        /// <summary>
        /// Reads each sequence's name, its duration in frames and its frames. This runs only after
        /// ReadPatterns has set the patterns field.
        /// </summary>
        void ReadSequences(ContentReader input)
        {
            var sequences = new SpriteFrameSequence[input.ReadInt32()];

            for (int i = 0; i < sequences.Length; i++)
            {
                string name = input.ReadString();
                int duration = input.ReadInt32();
                SpriteFrame[] frames = ReadSequenceFrames(input, patterns);

                sequences[i] = new SpriteFrameSequence(name, duration, frames);
            }

            this.sequences = new SpriteFrameSequenceCollection(sequences);
        }

        static SpriteFrame[] ReadSequenceFrames(ContentReader input, SpritePatternCollection patterns)
        {
            var frames = new SpriteFrame[input.ReadInt32()];

            for (int i = 0; i < frames.Length; i++)
            {
                int index = input.ReadInt32();
                // The pattern name read here is resolved through the pattern collection's name
                // indexer. The stored index is the frame's starting index, which
                // SpriteFrameSequence.GetFrame compares against.
                string patternName = input.ReadString();

                frames[i] = new SpriteFrame(index, patterns[patternName]);
            }

            return frames;
        }
    }
}
