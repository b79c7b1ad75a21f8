/*
 * Draws a background texture that drifts as the mouse moves and keeps its edges at or outside the
 * screen borders. The position starts centered. HandleInput both moves it and applies decaying
 * velocity, because Update does nothing. Draw renders it opaquely at the current position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Valnebex.Xna.Toolkit.Components;
using Valnebex.Xna.Toolkit.Utilities;

namespace Skylight.Screens
{
    /// <summary>
    /// 画面の背景を描くクラスです。
    /// </summary>
    class ScreenBackground
    {
        /// <summary>
        /// 背景画像のテクスチャ
        /// </summary>
        private Texture2D backgroundTexture;
        /// <summary>
        /// 背景画像の位置
        /// </summary>
        private Vector2 backgroundPosition;
        /// <summary>
        /// 背景の移動速度
        /// </summary>
        private Vector2 backgroundVelocity;

        public ScreenBackground(Texture2D backgroundTexture)
        {
            this.backgroundTexture = backgroundTexture;

            // Centering puts equal overhang on each side of the screen; a texture larger than the
            // screen gets a negative position.
            backgroundPosition = new Vector2((SkylightGame.ScreenWidth - this.backgroundTexture.Width) / 2, (SkylightGame.ScreenHeight - this.backgroundTexture.Height) / 2);
        }

        /// <summary>
        /// 入力の処理を行います。
        /// </summary>
        /// <param name="input">
        /// 入力の情報
        /// </param>
        public void HandleInput(UI.InputManager input)
        {
            // Each pixel of mouse movement adds 0.005 pixels per call of velocity in the opposite
            // direction, so the background drifts against the pointer.
            backgroundVelocity += new Vector2(-input.DeltaX * 0.005f, -input.DeltaY * 0.005f);

            backgroundPosition += backgroundVelocity;
            // Velocity keeps 99% per call, so after 100 calls about 37% (0.99^100 ≈ 0.366)
            // remains.
            backgroundVelocity *= 0.99f;
            // Keeps the position between ScreenWidth − textureWidth and 0 (and likewise for Y), so
            // a texture at least as large as the screen always covers it.
            if (backgroundPosition.X > 0)
            {
                backgroundPosition.X = 0;
            }
            else if (backgroundPosition.X < SkylightGame.ScreenWidth - this.backgroundTexture.Width)
            {
                backgroundPosition.X = SkylightGame.ScreenWidth - this.backgroundTexture.Width;
            }
            if (backgroundPosition.Y > 0)
            {
                backgroundPosition.Y = 0;
            }
            else if (backgroundPosition.Y < SkylightGame.ScreenHeight - this.backgroundTexture.Height)
            {
                backgroundPosition.Y = SkylightGame.ScreenHeight - this.backgroundTexture.Height;
            }
        }

        /// <summary>
        /// 画面の要素を更新します。
        /// </summary>
        /// <param name="gameTime">
        /// ゲームの時間情報
        /// </param>
        public void Update(GameTime gameTime)
        {
        }

        /// <summary>
        /// 画面を描きます。
        /// </summary>
        /// <param name="gameTime">
        /// ゲームの時間情報
        /// </param>
        public void Draw(GameTime gameTime)
        {
            DrawManager draw = Singleton<DrawManager>.Instance;
            SpriteBatch spriteBatch = draw.SpriteBatch;

            // Opaque blending ignores texture alpha, so the background overwrites everything drawn
            // earlier in the frame.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);

            // 背景テクスチャを描きます。
            spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);

            spriteBatch.End();
        }
    }
}
