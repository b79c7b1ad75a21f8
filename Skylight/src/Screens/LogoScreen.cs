/*
 * Shows one logo texture centred on screen, fading in and out over one second each through the
 * screen's transition alpha. The screen ends when a three-second timer advanced in Update runs out
 * or on a new left-button press, and its OnExiting adds the title screen, so the logo hands over
 * to the title.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Valnebex.Xna.Toolkit.Components;
using Valnebex.Xna.Toolkit.Utilities;

namespace Skylight.Screens
{
    /// <summary>
    /// ロゴ画面を表すクラスです。
    /// </summary>
    class LogoScreen : MyGameScreen
    {
        private Texture2D texLogo;
        private ActionTimer waitTimer = new ActionTimer();

        /// <summary>
        /// 新しいインスタンスを初期化します。
        /// </summary>
        public LogoScreen()
        {
            TransitionOnTime = System.TimeSpan.FromSeconds( 1.0 );
            TransitionOffTime = System.TimeSpan.FromSeconds( 1.0 );
            // The timer is only started here; it advances in Update by elapsed game time, so the
            // three seconds are counted from game updates, not from construction.
            waitTimer.Start( 3.0 );
        }

        protected override void OnExiting( System.EventArgs e )
        {
            base.OnExiting( e );

            ScreenManager.AddScreen( new TitleScreen() );
        }

        protected override void LoadContent()
        {
            base.LoadContent();

            Content.RootDirectory = "Content/Screens/LogoScreen";
            texLogo = Content.Load<Texture2D>( "RLogo" );
        }

        protected override void HandleInput( GameTime gameTime )
        {
            if ( Input.LeftButton == MouseButtonState.NewPressed )
            {
                ExitScreen();
            }

            base.HandleInput( gameTime );
        }

        protected override void Update( GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen )
        {
            waitTimer.Update( gameTime.ElapsedGameTime.TotalSeconds, delegate( bool finished ) { if ( finished ) { ExitScreen(); } } );

            base.Update( gameTime, otherScreenHasFocus, coveredByOtherScreen );
        }

        protected override void Draw( GameTime gameTime )
        {
            Viewport vp = GraphicsDevice.Viewport;
            // Integer division centres the logo; an 800x600 viewport with a 400x200 logo gives
            // (200, 200).
            Vector2 position = new Vector2( (vp.Width - texLogo.Width) / 2, (vp.Height - texLogo.Height) / 2 );
            float a = TransitionAlpha;
            // Opaque blending ignores alpha, so the fade is done by scaling the RGB channels
            // toward black.
            Color color = new Color( a, a, a );

            SpriteBatch.Begin( SpriteSortMode.Deferred, BlendState.Opaque );
            SpriteBatch.Draw( texLogo, position, color );
            SpriteBatch.End();
        }
    }
}
