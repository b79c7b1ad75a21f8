/*
 * Plays a short highlight on a block at a given position. Start stores the block and rewinds two
 * tweeners, Update advances them by the frame time, and Draw shows the block scaled and tinted by
 * their current values, plus a flash. When the scale tweener completes it clears block, after
 * which Update and Draw do nothing until Start is called again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Valnebex.Xna.Toolkit.Tweening;
using Valnebex.Xna.Extensions;
using Valnebex.Xna.Toolkit.Utilities;

namespace Skylight.Gameplay.Effects
{
    internal class FixBlockEffect
    {
        private Block block;
        private Vector2 position;

        private Tweener scaleTweener = new Tweener(2f, 3f, 1f, Valnebex.Xna.Toolkit.Tweening.Easing.Exponential.EaseOut);
        private Tweener alphaTweener = new Tweener(1.0f, 0, 1f, Valnebex.Xna.Toolkit.Tweening.Easing.Exponential.EaseOut);

        public FixBlockEffect()
        {
            scaleTweener.TweenCompleted += (object sender, TweenEventArgs e) =>
                {
                    block = null;
                };
        }

        public void Start(Block block, Vector2 position)
        {
            this.block = block;
            this.position = position;
            // Rewinding lets Start restart an effect that is still running.
            this.scaleTweener.Rewind();
            this.alphaTweener.Rewind();
        }

        public void Update(GameTime gameTime)
        {
            if (block == null)
            {
                return;
            }

            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            scaleTweener.Update(dt);
            alphaTweener.Update(dt);
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 offset)
        {
            if (block == null)
            {
                return;
            }

            BlockSprite blockSprite = Singleton<BlockSprite>.Instance;
            float scale = scaleTweener.GetPositionByIndex(0);
            float alpha = alphaTweener.GetPositionByIndex(0);

            // Hue follows alpha, so the colour shifts as the block fades.
            Color c = ColorHelper.HsvToColor(new Vector3(alpha*2f, 1, 1), alpha);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
            // Point filtering keeps hard pixel edges on the scaled sprite.
            spriteBatch.GraphicsDevice.SetAllTextureFilter(0, TextureFilter.Point);
            blockSprite.Draw(spriteBatch, block, position + offset, scale, c);
            // The flash alpha is half the block's; for example, alpha 0.5 gives (int)63.75 = 63.
            blockSprite.DrawFlash(spriteBatch, block.Shape, block.Rotation, position + offset, 2f, new Color(255, 255, 128, (int)(255f*alpha*0.5f)     ));
            spriteBatch.End();
        }
    }
}
