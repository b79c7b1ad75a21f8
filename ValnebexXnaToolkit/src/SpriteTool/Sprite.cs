using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Valnebex.Xna.Toolkit.SpriteTool
{
    /// <summary>
    /// Represents a sprite in the game.
    /// It is capable of drawing itself.
    /// </summary>
    public class Sprite
    {        
        SpriteAnimator animator;
        Vector2 position;
        Vector2 scale = Vector2.One;
        Color color = Color.White;        

        /// <summary>
        /// Initializes a new instance of <see cref="Sprite"/>.
        /// </summary>
        /// <param name="data">The sprite's data.</param>
        public Sprite(SpriteData data)
        {
            animator = new SpriteAnimator(data);
        }

        /// <summary>
        /// Gets the sprite data.
        /// </summary>
        public SpriteData Data
        {
            get => animator.Data;
        }

        /// <summary>
        /// Gets the sprite animator.
        /// </summary>
        public SpriteAnimator Animator
        {
            get => animator;
        }

        /// <summary>
        /// Gets or sets the sprite position.
        /// </summary>
        public Vector2 Position
        {
            get => position;
            set => position = value;
        }

        /// <summary>
        /// Gets or sets the sprite scale.
        /// </summary>
        public Vector2 Scale
        {
            get => scale;
            set => scale = value;
        }

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        public Color Color
        {
            get => color;
            set => color = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether animation playback repeats.
        /// </summary>
        public bool IsLooping
        {
            get => animator.IsLooping;
            set => animator.IsLooping = value;
        }

        /// <summary>
        /// Updates the sprite and animates it if there is an active animation.
        /// </summary>
        /// <param name="gameTime">Time passed since the last call to <see cref="Update"/>.</param>
        public void Update(GameTime gameTime)
        {
            animator.Update(gameTime);
        }

        /// <summary>
        /// Draws the sprite.
        /// </summary>
        /// <param name="spriteBatch"></param>
        public void Draw(SpriteBatch spriteBatch)
        {
            SpriteFrame frame = animator.CurrentFrame;

            // A missing frame or pattern draws nothing instead of throwing.
            if (frame == null || frame.Pattern == null)
            {
                return;
            }

            // Passes position and scale by reference, so these fields are shared with the pattern
            // during the call.
            frame.Pattern.Draw(spriteBatch, ref position, ref scale, color);
        }        
    }
}
