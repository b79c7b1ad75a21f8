/*
 * Extends the base control into an image button that scales up when the pointer enters and back
 * down when it leaves, plays sounds on entry and on left click, and flashes a tinted silhouette of
 * its image on entry and on any click. Each Update advances the current scale tweener and the
 * flash tweener by elapsed seconds, and Draw renders the button at the tweened scale about the
 * centre of its hit area, adding the flash on top while it plays. The hit area is the texture
 * shrunk to the minimum scale, matching the button at its smallest.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Valnebex.Xna.Toolkit.Tweening;
using Skylight.Audio;
using Valnebex.Xna.Toolkit.Utilities;

namespace Skylight.UI
{
    class UIButton : UIControl
    {
        private SpriteBatch spriteBatch;
        private Texture2D texButton, texFlash;   // ボタン用のテクスチャ, フラッシュ用のテクスチャ
        private Vector2 origin;                  // 拡大・縮小の中心点
        private float minScale = 0.8f, maxScale = 1.0f;   // ボタンの最小倍率、最大倍
        private Color color = Color.White;       // ボタンの色
        private Tweener currentScaleTweener;     // 現在のボタンのスケールを計算するもの
        private Tweener enterScaleTweener;       // ポインタをボタン上に移動したときのスケール
        private Tweener leaveScaleTweener;       // ポインタをボタン上から離したときのスケール
        private Tweener flashTweener;            // 光沢エフェクト


        public float MinScale
        {
            get { return minScale; }
        }

        public float MaxScale
        {
            get { return maxScale; }
        }

        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        /// <summary>
        /// 現在のスケール値を取得します。
        /// </summary>
        public float Scale
        {
            // Reads the active tweener's current value, so during an entry animation it moves from
            // MinScale to MaxScale over 0.25 seconds.
            get { return currentScaleTweener.GetPositionByIndex( 0 ); }
        }

        /// <summary>
        /// クリックしたときに鳴らす音を取得、設定します。
        /// </summary>
        public SoundEffect ClickSound
        {
            get;
            set;
        }

        /// <summary>
        /// カーソルが乗ったときに鳴らす音を取得、設定します。
        /// </summary>
        public SoundEffect EnterSound
        {
            get;
            set;
        }

        /// <summary>
        /// 新しいインスタンスを初期化します。
        /// </summary>
        public UIButton( string name, Texture2D buttonTexture, Color flashColor )
            : this( name, buttonTexture, flashColor, 0.8f, 1.0f )
        {
        }

        public UIButton( string name, Texture2D buttonTexture, Color flashColor, float minScale, float maxScale )
            : base( name )
        {
            texButton = buttonTexture;
            texFlash = CreateFlashTexture( buttonTexture, flashColor );
            spriteBatch = new SpriteBatch( buttonTexture.GraphicsDevice );
            // Integer division; this texture centre is the origin for both the button and the
            // flash sprite.
            origin = new Vector2( texButton.Width / 2, texButton.Height / 2 );

            this.minScale = minScale;
            this.maxScale = maxScale;
            // Location is reset to zero before ModifyBounds so the shrunk hit area is centred on a
            // texture placed at the origin; setting Location later moves it without resizing.
            Location = Point.Zero;
            Size = new Point( texButton.Width, texButton.Height );
            ModifyBounds( MinScale );

            // ボタン演出効果アニメーション用変数の初期化
            enterScaleTweener = new Tweener( minScale, maxScale, 0.25f, Easing.Circular.EaseOut );
            leaveScaleTweener = new Tweener( maxScale, minScale, 0.25f, Easing.Circular.EaseOut );
            // Starts on the entry tweener so Scale reads a tweener before any pointer event.
            currentScaleTweener = enterScaleTweener;
            // Flash alpha falls from 0.9 to 0 over 0.8 seconds; Draw shows the flash only while
            // this is playing.
            flashTweener = new Tweener( 0.9f, 0.0f, 0.8f, Easing.Quadratic.EaseOut );
            EnterSound = SoundEffect.PointerOn;
            ClickSound = SoundEffect.Decide;
        }

        public override void Update( GameTime gameTime )
        {
            base.Update( gameTime );

            // アニメーション
            float elapsedTime = ( float )gameTime.ElapsedGameTime.TotalSeconds;
            currentScaleTweener.Update( elapsedTime );
            flashTweener.Update( elapsedTime );
        }

        public override void Draw( GameTime gameTime )
        {
            base.Draw( gameTime );
            DrawButton();
        }

        protected override void OnEnter( EventArgs e )
        {
            base.OnEnter( e );
            
            // ポインタが乗ったときの音
            Singleton<AudioPlayer>.Instance.Play( EnterSound );
            currentScaleTweener = enterScaleTweener;
            // Switching tweener and rewinding restarts the grow from MinScale, even when the leave
            // animation had not finished.
            currentScaleTweener.Rewind();
            flashTweener.Rewind();
        }

        protected override void OnLeave( EventArgs e )
        {
            base.OnLeave( e );
            currentScaleTweener = leaveScaleTweener;
            currentScaleTweener.Rewind();
        }

        protected override void OnClick( UIClickEventArgs e )
        {
            base.OnClick( e );

            if ( e.LeftButton )
            {
                Singleton<AudioPlayer>.Instance.Play( ClickSound );
            }
            
            // Any mouse button restarts the flash, but only the left button plays ClickSound.
            flashTweener.Rewind();
        }

        /// <summary>
        /// ボタンを描きます。
        /// </summary>
        private void DrawButton()
        {
            // The sprite scales about the centre of the texture, placed on the centre of the hit
            // area, which ModifyBounds shrank around the texture centre.
            Vector2 position = new Vector2( Bounds.Center.X, Bounds.Center.Y );
            float scale = currentScaleTweener.GetPositionByIndex( 0 );

            spriteBatch.Begin( SpriteSortMode.Deferred, BlendState.NonPremultiplied );
            spriteBatch.Draw( texButton, position, null, color, 0.0f, origin, scale, SpriteEffects.None, 0.0f );
            spriteBatch.End();

            if ( flashTweener.IsPlaying )
            {
                // Additive blending brightens the button by the flash colour scaled by the tweened
                // alpha.
                spriteBatch.Begin( SpriteSortMode.Deferred, BlendState.Additive );
                spriteBatch.Draw( texFlash, position, null, new Color( new Vector4( 1.0f, 1.0f, 1.0f, flashTweener.GetPositionByIndex( 0 ) ) ), 0.0f, origin, scale, SpriteEffects.None, 0.0f );
                spriteBatch.End();
            }
        }

        /// <summary>
        /// 触れる判定境界を現在のスケールに合わせて設定します。
        /// </summary>
        private void ModifyBounds( float scale )
        {
            // 元のビットマップのサイズと一致しなくなるため、座標とサイズを再計算する
            int width = ( int )( texButton.Width * scale );   // ボタンの幅
            int height = ( int )( texButton.Height * scale ); // ボタンの高さ
            // Keeps the hit area centred on the full-size texture; for a 100x40 texture at 0.8,
            // width 80 and height 32, Location moves by (10, 4) and the centre stays at (50, 20).
            Location = new Point( Location.X + ( texButton.Width - width ) / 2, Location.Y + ( texButton.Height - height ) / 2 );
            Size = new Point( width, height );
        }

        /// <summary>
        /// ボタンの白く光る部分のテクスチャを作成します。
        /// </summary>
        private static Texture2D CreateFlashTexture( Texture2D baseTexture, Color flashColor )
        {
            // The copy has no mipmaps and uses the Color format so its pixels can be written as a
            // Color array.
            Texture2D copy = new Texture2D( baseTexture.GraphicsDevice, baseTexture.Width, baseTexture.Height, false, SurfaceFormat.Color );
            Color[] data = new Color[ copy.Width * copy.Height ];

            baseTexture.GetData( data );

            for ( int i = 0; i < data.Length; ++i )
            {
                // Each pixel takes the flash colour but keeps its own alpha, giving a solid
                // silhouette of the button's shape.
                data[i] = new Color( flashColor.R, flashColor.G, flashColor.B, data[i].A );
            }

            copy.SetData( data );
            return copy;
        }
    }
}
