/*
 * Draws the mouse pointer as a pointer texture over a spinning star, both centred on the
 * InputManager's pointer position. While the left button is held in an active window the pointer
 * turns red and the star shrinks toward half size, then grows back after release; Update keeps
 * this animation state and Draw only renders it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Valnebex.Xna.Extensions;
using Valnebex.Xna.Toolkit.Components;

namespace Skylight.UI
{
    /// <summary>
    /// マウスポインターの描画を制御します。
    /// </summary>
    class InputPointer : DrawableGameComponent
    {
        private InputManager inputManager;
        private SpriteBatch spriteBatch;
        private Texture2D texPointer, texPointerStar;
        private Vector2 pointerOrigin, pointerPosition;
        private float starRotation;
        private float starScale = 1.0f;
        private Color pointerColor = Color.LightYellow;
        
        /// <summary>
        /// 新しいインスタンスを初期化します。
        /// </summary>
        public InputPointer( Game game )
            : base( game )
        {
            // A high draw order makes it draw after components with lower DrawOrder, so it stays
            // above them.
            DrawOrder = 999;
        }

        /// <summary>
        /// 初期化します。
        /// </summary>
        public override void Initialize()
        {
            inputManager = Game.Services.GetService( typeof( InputManager ) ) as InputManager;

            if ( inputManager == null )
            {
                throw new InvalidOperationException( "InputManager が登録されていません。" );
            }

            base.Initialize();
        }

        protected override void LoadContent()
        {
            ContentManager content = GlobalContentManager.GetContentManager( "UI" );

            spriteBatch = new SpriteBatch( GraphicsDevice );
            texPointer = content.Load<Texture2D>( "Pointer" );
            texPointerStar = content.Load<Texture2D>( "PointerStar" );
            // Both sprites use the pointer texture's centre as origin, so the star rotates and
            // scales about that point on its own texture.
            pointerOrigin = texPointer.GetCenter();

            base.LoadContent();
        }

        protected override void UnloadContent()
        {
            spriteBatch.Dispose();
            spriteBatch = null;
            texPointer = null;
            texPointerStar = null;

            base.UnloadContent();
        }

        public override void Update( GameTime gameTime )
        {
            base.Update( gameTime );

            float elapsedTime = ( float )gameTime.ElapsedGameTime.TotalSeconds;
            // NewPressed counts as held so the press effect starts on the very frame the button
            // goes down.
            bool isPressed = inputManager.LeftButton == MouseButtonState.Pressed || inputManager.LeftButton == MouseButtonState.NewPressed;

            if ( !Game.IsActive )
            {
                // ウインドウがアクティブでないときはポインタが常に押されていないとみなす。
                isPressed = false;
            }

            if ( isPressed )
            {
                pointerColor = Color.Red;
                // Shrinks at 4 per second and clamps at 0.5, so from full size the star reaches
                // its minimum after 0.125 seconds.
                starScale -= 4.0f * elapsedTime;

                if ( starScale < 0.5f )
                {
                    starScale = 0.5f;
                }

                // Together with the unconditional step below, this turns the star by 2π per second
                // while pressed or regrowing, twice the idle rate of π per second.
                starRotation += MathHelper.Pi * elapsedTime;
            }
            else
            {
                pointerColor = Color.LightYellow;

                if ( starScale < 1.0f )
                {
                    starScale += 4.0f * elapsedTime;

                    if ( starScale > 1.0f )
                    {
                        starScale = 1.0f;
                        pointerColor = Color.LightYellow;
                    }

                    starRotation += MathHelper.Pi * elapsedTime;
                }
            }

            starRotation += MathHelper.Pi * elapsedTime;

            // Subtracting one turn keeps the angle small; one subtraction is enough as long as a
            // frame's step stays under 2π.
            if ( starRotation > MathHelper.TwoPi )
            {
                starRotation -= MathHelper.TwoPi;
            }

            pointerPosition = inputManager.Pointer.ToVector2();
        }

        public override void Draw( GameTime gameTime )
        {
            base.Draw( gameTime );

            spriteBatch.Begin( SpriteSortMode.Deferred, BlendState.NonPremultiplied );
            // The star uses alpha 220 with non-premultiplied blending, so it shows slightly
            // see-through beneath the pointer.
            spriteBatch.Draw( texPointerStar, pointerPosition, null, new Color( 255, 255, 255, 220 ), starRotation, pointerOrigin, starScale, SpriteEffects.None, 0.0f );
            spriteBatch.Draw( texPointer, pointerPosition, null, pointerColor, 0.0f, pointerOrigin, 1.0f, SpriteEffects.None, 0.0f );
            spriteBatch.End();
        }
    }
}
