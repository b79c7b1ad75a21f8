using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Valnebex.Xna.Extensions
{
    public static class XnaExtensions
    {
        private static readonly Dictionary<TextureFilter, SamplerState> samplers = new Dictionary<TextureFilter, SamplerState>();

        /// <summary>
        /// A value between min and max; min may be the larger of the two.
        /// </summary>
        public static double RandomBetween(this Random random, double min, double max)
        {
            return min + random.NextDouble() * (max - min);
        }

        public static Vector2 GetCenter(this Texture2D texture)
        {
            return new Vector2(texture.Width / 2, texture.Height / 2);
        }

        /// <summary>
        /// The centre relative to the viewport, as SpriteBatch positions are.
        /// </summary>
        public static Vector2 GetCenter(this Viewport viewport)
        {
            return new Vector2(viewport.Width / 2, viewport.Height / 2);
        }

        public static float GetElapsedGameSeconds(this GameTime gameTime)
        {
            return (float)gameTime.ElapsedGameTime.TotalSeconds;
        }

        public static float GetTotalGameSeconds(this GameTime gameTime)
        {
            return (float)gameTime.TotalGameTime.TotalSeconds;
        }

        /// <summary>
        /// Applies one filter to magnification, minification and mip sampling of the given sampler
        /// slot. A SpriteBatch sets its own sampler when it draws, so after a Deferred Begin this
        /// has no effect on the batch.
        /// </summary>
        public static void SetAllTextureFilter(this GraphicsDevice device, int index, TextureFilter filter)
        {
            SamplerState sampler;
            if (!samplers.TryGetValue(filter, out sampler))
            {
                sampler = new SamplerState { Filter = filter };
                samplers.Add(filter, sampler);
            }
            device.SamplerStates[index] = sampler;
        }

        /// <summary>
        /// Draws the text one character a cell, each cell as wide as pitchChar, so that digits line
        /// up. Must be called between Begin and End.
        /// </summary>
        public static void DrawFixedPitchString(this SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color color, char pitchChar, float scale)
        {
            float pitch = font.MeasureString(pitchChar.ToString()).X * scale;
            for (int i = 0; i < text.Length; i++)
            {
                spriteBatch.DrawString(font, text[i].ToString(), position + new Vector2(pitch * i, 0), color, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
            }
        }
    }
}
