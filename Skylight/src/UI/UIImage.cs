/*
 * A UI control that draws one texture, tinted by Color, into its Bounds using its own SpriteBatch.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Skylight.UI
{
    internal class UIImage : UIControl
    {
        #region Public Properties

        public Color Color
        {
            get
            {
                return color;
            }
            set
            {
                color = value;
            }
        }

        #endregion

        #region Private Variables

        private SpriteBatch spriteBatch;
        private Texture2D texture;
        private Color color = Color.White;

        #endregion

        #region Constructors

        [CLSCompliant(false)]
        public UIImage(string name, Texture2D texture)
            : base(name)
        {
            spriteBatch = new SpriteBatch(texture.GraphicsDevice);
            this.texture = texture;

            // Sizes the control to the texture, so it draws unscaled unless Size is changed later.
            // Draw fills Bounds, so any other size stretches the image.
            Size = new Point(texture.Width, texture.Height);
        }

        #endregion

        #region Public Methods

        [CLSCompliant(false)]
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // Each draw opens and closes its own batch, so this image is flushed on its own rather
            // than batched with other controls. NonPremultiplied blending lets Color's alpha fade
            // it.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            spriteBatch.Draw(texture, Bounds, color);
            spriteBatch.End();
        }

        #endregion
    }
}
