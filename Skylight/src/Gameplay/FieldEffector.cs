using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Skylight.Gameplay.Effects;

using Valnebex.Xna.Toolkit;

namespace Skylight.Gameplay
{
    /// <summary>
    /// A effect controller class for field object.
    /// </summary>
    class FieldEffector
    {
        /// <summary>
        /// Reference to all the effect
        /// </summary>
        private BrokenBlockPieceEmitter brokenPieceEmitter;
        private SmokeEmitter smokeEmitter;
        private BallSmokeEmitter ballSmokeEmitter;
        /// <summary>
        /// Each effect keeps its own particles. The effector only forwards positions and tile types
        /// and runs the effects every frame.
        /// </summary>
        private FadeOutBlockEffect fadeOutBlockEffect;

        /// <summary>
        /// Shake power
        /// </summary>
        private int shakePower = 0;
        /// <summary>
        /// shakePower counts the remaining shaking updates and sets the pixel range of each jolt.
        /// </summary>
        private Vector2 shakeOffset = Vector2.Zero;


        /// <summary>
        /// Constructor
        /// </summary>
        public FieldEffector()
        {
            brokenPieceEmitter = new BrokenBlockPieceEmitter();
            smokeEmitter = new SmokeEmitter();
            ballSmokeEmitter = new BallSmokeEmitter();
            fadeOutBlockEffect = new FadeOutBlockEffect();

        }

        /// <summary>
        /// Applies shake effect to the screen.
        /// </summary>
        /// <param name="power"></param>
        public void ShakeEffect(int power)
        {
            // A new shake replaces any shake still running rather than adding to it.
            shakePower = power;
        }

        /// <summary>
        /// Applies block broken effect
        /// </summary>
        /// <param name="position"></param>
        /// <param name="tile"></param>
        public void BreakBlockEffect(Vector2 position, int tile)
        {
            brokenPieceEmitter.FireAt(position, tile);
        }
        
        /// <summary>
        /// Applies block smoke effect
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="position"></param>
        public void SmokeEffect(float dt, Vector2 position)
        {
            smokeEmitter.AddSmoke(dt, position);
        }

        public void SmokeBallEffect(float dt, Vector2 position)
        {
            ballSmokeEmitter.AddSmoke(dt, position);
        }

        public void FadeOutBlockEffect(int tile, Vector2 position)
        {
            fadeOutBlockEffect.AddFadeOutBlock(tile, position);
        }

        /// <summary>
        /// Update the emitters.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            smokeEmitter.Update(gameTime);
            ballSmokeEmitter.Update(gameTime);
            brokenPieceEmitter.Update(gameTime);
            fadeOutBlockEffect.Update(gameTime);
            // Shake is stepped on update, not draw, so it lasts a fixed number of updates whatever
            // the frame rate.
            UpdateShake(gameTime);
        }

        /// <summary>
        /// Draw the emitters
        /// </summary>
        /// <param name="gameTime"></param>
        public void Draw(GameTime gameTime)
        {

            DrawManager drawManager = Utilities.Singleton<DrawManager>.Instance;


            // The draw order sets the layering: fading blocks are at the bottom, then broken
            // pieces, then the two smoke layers on top.
            fadeOutBlockEffect.Draw(drawManager.SpriteBatch);
            brokenPieceEmitter.Draw(gameTime, drawManager.SpriteBatch, Utilities.Singleton<BlockSprite>.Instance);
            smokeEmitter.Draw(gameTime);
            ballSmokeEmitter.Draw(gameTime);
        }

        /// <summary>
        /// Post the shake step on custom shake effect.
        /// </summary>
        public void PostShakeEffect()
        {
            if (shakePower > 0)
            {
                SpriteBatch spriteBatch = Utilities.Singleton<DrawManager>.Instance.SpriteBatch;
                GraphicsDevice device = spriteBatch.GraphicsDevice;

                // This copies the finished back buffer at a fixed 800x600 and redraws it shifted.
                // It must be called after everything else has been drawn.
                var pixels = new Color[800 * 600];
                device.GetBackBufferData(new Rectangle(0, 0, 800, 600), pixels, 0, pixels.Length);
                using (Texture2D texture = new Texture2D(device, 800, 600, false, SurfaceFormat.Color))
                {

                    texture.SetData(pixels);
                    // BlendState.Opaque copies the pixels as they are. The strip the offset leaves
                    // uncovered keeps the old frame's pixels.
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
                    spriteBatch.Draw(texture, shakeOffset, Color.White);
                    spriteBatch.End();
                }
            }

        }

        #region Private helper methods
        /// <summary>
        /// Updates power of the shake.
        /// </summary>
        /// <param name="gameTime"></param>
        private void UpdateShake(GameTime gameTime)
        {
            if (shakePower > 0)
            {
                Random random = RandomManager.Random;
                // Random.Next excludes its upper bound, so X falls in -power..power-1. With power
                // 4 that is -4..3.
                shakeOffset.X = (float)random.Next(-shakePower, shakePower);
                // Integer division halves the vertical jolt and truncates toward zero. With power
                // 4, Y falls in -2..1.
                shakeOffset.Y = (float)(random.Next(-shakePower, shakePower) / 2);
                shakePower--;
                // The offset is cleared on the last step, so the screen comes to rest at zero.
                if (shakePower == 0) shakeOffset = Vector2.Zero;
            }
        }
        #endregion
    }
}
