/*
 * Describes one rectangle of the texture placed at a position relative to its pattern, with its
 * own tint, rotation and flip. Parts are created only inside the assembly and are drawn through
 * their pattern. The pattern passes in the texture, the origin-shifted offset, the scale, its tint
 * as a vector and its flip.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Valnebex.Xna.Toolkit.SpriteTool
{
    public sealed class SpritePatternPart
    {
        private Vector2 position = Vector2.Zero;
        private Rectangle rectangle = Rectangle.Empty;
        private Color color = Color.White;
        private float rotation;
        private SpriteEffects effects;
        private object tag;
        private Vector2 origin;

        public Vector2 Position 
        {
            get { return position; }
        }

        public Rectangle Rectangle
        {
            get { return rectangle; }
        }

        public Color Color
        {
            get { return color; }
        }

        public float Rotation
        {
            get { return rotation; }
        }

        public SpriteEffects Effects
        {
            get { return effects; }
        }

        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        internal SpritePatternPart(Vector2 position, Rectangle rectangle, Color color, float rotation, SpriteEffects effects, object tag)
        {
            this.position = position;
            this.rectangle = rectangle;
            this.color = color;
            this.rotation = rotation;
            this.effects = effects;
            this.tag = tag;
            this.origin = new Vector2(rectangle.Width / 2, rectangle.Height / 2);
        }

        public override string ToString()
        {
            return String.Format("{{Pos:{0} Rect:{1}}}", Position, Rectangle);
        }

        /// <summary>
        /// Adds the part's position to the offset and multiplies the part's color by the parent
        /// tint component by component. For example, a part color of (1,0.5,1,1) under a parent of
        /// (0.5,1,1,1) is drawn as (0.5,0.5,1,1). Rotation turns around the rectangle's top-left
        /// corner because the origin passed is zero, and the layer depth is 0.
        /// </summary>
        internal void Draw(SpriteBatch spriteBatch, Texture2D texture, ref Vector2 offset, ref Vector2 scale, ref Vector4 parentColor, SpriteEffects effects)
        {
            Vector2 result;
            Vector2.Add(ref offset, ref position, out result);

            Vector4 vector = color.ToVector4();
            Vector4.Multiply(ref vector, ref parentColor, out vector);

            // The part's own flip combines with the pattern's: a flag set on one of them flips the
            // part, set on both it cancels out.
            spriteBatch.Draw(texture, result, Rectangle, new Color(vector), Rotation, Vector2.Zero, scale, effects ^ Effects, 0);
        }
    }
}
