/*
 * Holds a named sprite built from several rectangular parts cut from one shared texture, along
 * with an origin, flip flags, a bounds rectangle and a read-only list of collision rectangles.
 * Instances are created only inside the assembly, through the internal constructor, which wraps
 * the given part and collision arrays in read-only collections. Draw shifts the caller's offset by
 * the origin and converts the tint to a vector once. It then passes both to every part, so all
 * parts share the pattern's texture, scale and flip.
 */
using System;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Valnebex.Xna.Toolkit.SpriteTool
{
    public sealed class SpritePattern
    {
        private string name;
        private Texture2D texture;
        private Vector2 origin;
        private SpriteEffects effects;
        private SpritePatternPartCollection parts;
        private ReadOnlyCollection<Rectangle> collisions;
        private Rectangle bounds = Rectangle.Empty;
        private object tag;

        public string Name
        {
            get { return name; }
        }

        public Texture2D Texture
        {
            get { return texture; }
        }

        public Vector2 Origin
        {
            get { return origin; }
        }

        /// <summary>
        /// Effects is settable so the whole pattern can be flipped at run time; each part combines
        /// it with its own flip when drawn.
        /// </summary>
        public SpriteEffects Effects
        {
            get { return effects; }
            set { effects = value; }
        }

        public Rectangle Bounds
        {
            get { return bounds; }
        }

        public SpritePatternPartCollection Parts
        {
            get { return parts; }
        }

        public ReadOnlyCollection<Rectangle> Collisions
        {
            get { return collisions; }
        }

        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        /// <summary>
        /// ReadOnlyCollection wraps the given arrays without copying them, so later changes the
        /// caller makes to those arrays show through Parts and Collisions, and a null array throws
        /// ArgumentNullException.
        /// </summary>
        internal SpritePattern(string name, Texture2D texture, Vector2 origin, SpriteEffects effects, Rectangle bounds, SpritePatternPart[] parts, Rectangle[] collisions, object tag)
        {
            this.name = name;
            this.texture = texture;
            this.origin = origin;
            this.effects = effects;
            this.bounds = bounds;
            this.parts = new SpritePatternPartCollection(parts);
            this.collisions = new ReadOnlyCollection<Rectangle>(collisions);
            this.tag = tag;
        }

        public override string ToString()
        {
            return String.Format("{{{0} Origin:{1} Parts:{2}}}", Name, Origin, Parts.Count);
        }

        /// <summary>
        /// Example: an offset of (100,50) and an origin of (16,16) give a base point of (84,34), to
        /// which each part adds its own position. The offset and scale are passed by ref and are
        /// not changed here.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, ref Vector2 offset, ref Vector2 scale, Color color)
        {
            Vector2 result;
            Vector2.Subtract(ref offset, ref origin, out result);

            Vector4 vector = color.ToVector4();
            foreach (var part in parts)
                part.Draw(spriteBatch, texture, ref result, ref scale, ref vector, effects);
        }
    }
}
