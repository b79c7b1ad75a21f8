/*
 * Holds the one SpriteBatch and a 1x1 white texture shared by all drawing code, and wraps Begin
 * and End so callers choose only the blend state and sort order. Initialize must run with a
 * GraphicsDevice before any other member is used. Uninitialize disposes both resources, after
 * which Initialize has to be called again. Drawing members such as FillRectangle work only between
 * a Begin and its matching End.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Valnebex.Xna.Extensions;
using Valnebex.Xna.Toolkit.Utilities;

namespace Skylight
{
    class DrawManager : Singleton<DrawManager>
    {
        public GraphicsDevice GraphicsDevice { get; private set; }
        public SpriteBatch SpriteBatch { get; private set; }
        public Texture2D BlankTexture { get; private set; }

        DrawManager()
        { }

        public void Initialize(GraphicsDevice graphicsDevice)
        {
            GraphicsDevice = graphicsDevice;
            SpriteBatch = new SpriteBatch(GraphicsDevice);
            BlankTexture = new Texture2D(GraphicsDevice, 1, 1);
            // A single white texel can be stretched over any rectangle and tinted by the draw
            // color, which is how FillRectangle paints solid colors.
            BlankTexture.SetData(new[] { Color.White });
        }

        public void Uninitialize()
        {
            SpriteBatch.Dispose();
            BlankTexture.Dispose();
        }

        #region SpriteBatch に関する処理

        public void Begin()
        {
            // Non-premultiplied blending suits textures whose color channels are not already
            // multiplied by alpha.
            SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
        }

        public void Begin(BlendState blendState)
        {
            SpriteBatch.Begin(SpriteSortMode.Deferred, blendState);
        }

        public void Begin(BlendState blendState, SpriteSortMode sortMode)
        {
            // SpriteBatch does not restore device state after End, so later
            // drawing must set its own states.
            SpriteBatch.Begin(sortMode, blendState);
        }

        public void End()
        {
            SpriteBatch.End();
        }

        #endregion
        #region RenderState に関する処理

        public void SetAllTextureFilter(int index, TextureFilter filter)
        {
            GraphicsDevice.SetAllTextureFilter(index, filter);
        }

        #endregion
        #region 基本図形描画

        public void FillRectangle(Rectangle rectangle, Color color)
        {
            SpriteBatch.Draw(BlankTexture, rectangle, color);
        }

        #endregion
    }
}
