/*
 * Hosts the game: the private constructor checks a runtime license, hooks a process-wide crash
 * handler and sets up an 800x600 window whose content loads from an archive. Initialize adds the
 * input, audio, screen and pointer components, registers content categories and loads the game
 * profile before pushing the logo screen, and Update exits once the screen manager holds no
 * screens. A missing license marks a trial run, which loads and draws a faint trial mark over
 * every frame. Main creates the single instance, exposed through Instance, and disposes it after
 * Run returns.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Valnebex.Xna.Toolkit.Archive;
using Valnebex.Xna.Toolkit.Components;
using Valnebex.Xna.Toolkit.Debugging;
using Valnebex.Xna.Toolkit.Utilities;
using Skylight.Gameplay;
using Skylight.Screens;

namespace Skylight
{
    /// <summary>
    /// ゲームクラスです。
    /// </summary>
    [LicenseProvider( typeof( Skylight.License.MyLicenseProvider ) )]
    class SkylightGame : Game
    {
        /// <summary>このゲームのタイトルを表す定数です。</summary>
        public const string Title = "トリノと星の階段";

        /// <summary>ウインドウの幅を表す定数です。</summary>
        public const int ScreenWidth = 800;

        /// <summary>ウインドウの高さを表す定数です。</summary>
        public const int ScreenHeight = 600;

        /// <summary>ひとつしかないインスタンスです。</summary>
        private static SkylightGame thisInstance;

        /// <summary>ランタイムライセンスです。</summary>
        private System.ComponentModel.License license;

        /// <summary>グラフィックデバイスマネージャ。</summary>
        private GraphicsDeviceManager graphics;

        /// <summary>
        /// 体験版であることを示すビットマップです。
        /// </summary>
        private Texture2D texTrial;

        /// <summary>ひとつしかないインスタンスを取得します。</summary>
        public static SkylightGame Instance
        {
            get { return thisInstance; }
        }

        public GameScreenComponent ScreenManager
        {
            get;
            private set;
        }

        public GameProfile GameProfile
        {
            get;
            private set;
        }

        public SpriteFont DebugFont
        {
            get;
            private set;
        }

        public UI.InputManager Input
        {
            get;
            private set;
        }

        /// <summary>
        /// トライアル版かどうかを取得します。
        /// </summary>
        public bool IsTrial
        {
            get
            {
                // A failed license check in the constructor leaves this null; Dispose also clears
                // it, so after disposal this reports true.
                return license == null;
            }
        }

        /// <summary>
        /// Creates a new SkylightGame.
        /// </summary>
        private SkylightGame()
        {
            // IsValid does not throw on failure; it returns false and leaves the out license null,
            // which is what IsTrial tests.
            LicenseManager.IsValid( typeof( SkylightGame ), this, out license );

            // Hookup our unhandled exception handler so we report an error if we ever
            // have an unhandled exception and also exit as cleanly as possible.
            thisInstance = this;
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler( CurrentDomain_UnhandledException );

            Window.Title = Title;
            graphics = new GraphicsDeviceManager( this )
            {
                PreferredBackBufferWidth = ScreenWidth,
                PreferredBackBufferHeight = ScreenHeight,
            };
            graphics.PreparingDeviceSettings += ( sender, e ) =>
            {
                // PreserveContents keeps the back buffer's contents when render targets are
                // switched instead of leaving them undefined.
                e.GraphicsDeviceInformation.PresentationParameters.RenderTargetUsage = RenderTargetUsage.PreserveContents;
            };

            // Every Content.Load on the game reads from the global archive with paths relative to
            // Content, such as Gameplay/Trial.
            Content = new ArchiveContentManager( Services, GlobalContentManager.Archive, "Content" );
        }

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        protected override void Initialize()
        {
            // Components are added before base.Initialize so the base call initializes them along
            // with the game.
            InitializeComponents();
            GlobalContentManager.AddContentCategory( Services, "Gameplay", "Content/Gameplay/" );
            GlobalContentManager.AddContentCategory( Services, "UI", "Content/UI/" );
            GlobalContentManager.AddContentCategory( Services, "ShaderFX", "Content/ShaderFX/" );

            base.Initialize();

            // Created after base.Initialize; if Load returns false no screen is added, and the
            // first Update finds zero screens and exits.
            GameProfile = new GameProfile();

            // メインプロファイルをロードし、ロゴ画面へ
            if ( GameProfile.Load() )
            {
                ScreenManager.AddScreen( new LogoScreen() );
            }
        }

        /// <summary>
        /// ゲームで必要なコンポーネントの初期化を行います。
        /// </summary>
        private void InitializeComponents()
        {
            Components.Add( new MouseComponent( this ) );
            Components.Add( new KeyboardComponent( this ) );
            Components.Add( new Audio.MyAudioManager( this ) );
            ScreenManager = new GameScreenComponent( this );
            Components.Add( ScreenManager );
            Input = new UI.InputManager( this );
            Components.Add( Input );
            // InputPointer looks InputManager up as a service in its own Initialize and throws if
            // it is not there, so it comes after the InputManager component.
            Components.Add( new UI.InputPointer( this ) );
            Components.Add( new ScreenCaptureComponent( this ) );
        }

        protected override void Dispose( bool disposing )
        {
            // Only on explicit disposal; clearing the field keeps a second Dispose from disposing
            // the license twice.
            if ( disposing && license != null )
            {
                license.Dispose();
                license = null;
            }

            base.Dispose( disposing );
        }

        private void AddDrawableGameComponent( DrawableGameComponent component, int drawOrder )
        {
            // DrawOrder is set before adding so the component takes its drawing position, higher
            // values drawing later, from the start.
            component.DrawOrder = drawOrder;
            Components.Add( component );
        }

        protected override void LoadContent()
        {
            // Set up here once the graphics device exists, and released by the matching calls in
            // UnloadContent.
            Singleton<DrawManager>.Instance.Initialize( GraphicsDevice );
            Singleton<BlockSprite>.Instance.LoadContent();
            Singleton<ActorSpriteDatabase>.Instance.LoadContent();

            if ( IsTrial )
            {
                // Loaded only for trial runs; Draw reads it only under the same IsTrial check.
                texTrial = Content.Load<Texture2D>( "Gameplay/Trial" );
            }

            base.LoadContent();
        }

        protected override void UnloadContent()
        {
            Singleton<DrawManager>.Instance.Uninitialize();
            Singleton<BlockSprite>.Instance.UnloadContent();
            GlobalContentManager.UnloadAllContent();

            base.UnloadContent();
        }

        protected override void Update( GameTime gameTime )
        {
            // Components, including input, update first, so the F1 check below sees this frame's
            // key state.
            base.Update( gameTime );

            // F1 キーで全画面表示の切り替え
            if ( Input.Keyboard.IsNewPressed( Keys.F1 ) )
            {
                graphics.ToggleFullScreen();
            }

            // 画面が一つもない場合ゲームを終了する。
            if ( ScreenManager.Count == 0 )
            {
                // Reached when every screen has removed itself, or right after start-up when the
                // profile failed to load.
                Exit();
            }
        }

        protected override void Draw( GameTime gameTime )
        {
            GraphicsDevice.Clear( Color.Black );
            // The trial mark is drawn after base.Draw so it covers every component, the pointer
            // included.
            base.Draw( gameTime );

            // 体験版ならスクリーン左下に体験版マークを表示する
            if ( IsTrial )
            {
                DrawManager drawManager = Singleton<DrawManager>.Instance;

                drawManager.Begin();

                // The mark sits 8 pixels in from the bottom-right corner at quarter opacity; a
                // 120x40 texture lands at (672, 552).
                drawManager.SpriteBatch.Draw(
                    texTrial,
                    new Vector2( ScreenWidth - texTrial.Width - 8, ScreenHeight - texTrial.Height - 8 ),
                    new Color( 1.0f, 1.0f, 1.0f, 0.25f ) );
                    
                drawManager.End();
            }
        }

        /// <summary>
        /// デバッグコマンドを登録します。
        /// </summary>
        /// <param name="command">コマンドの名前。</param>
        /// <param name="description">コマンドの説明。</param>
        /// <param name="callback">このコマンドが実行されたときに呼ばれるメソッド。</param>
        [Conditional( "DEBUG_CONSOLE" )]
        public void RegisterDebugCommand( string command, string description, DebugCommandExecute callback )
        {
            // Calls are compiled out unless DEBUG_CONSOLE is defined; without a registered
            // IDebugCommandHost service the command is silently ignored.
            IDebugCommandHost host = Services.GetService( typeof( IDebugCommandHost ) ) as IDebugCommandHost;
            
            if ( host != null )
            {
                host.RegisterCommand( command, description, callback );
            }
        }

        /// <summary>
        /// デバッグコマンドの登録を解除します。
        /// </summary>
        /// <param name="command">コマンドの名前。</param>
        [Conditional( "DEBUG_CONSOLE" )]
        public void UnregisterDebugCommand( string command )
        {
            IDebugCommandHost host = Services.GetService( typeof( IDebugCommandHost ) ) as IDebugCommandHost;

            if ( host != null )
            {
                host.UnregisterCommand( command );
            }
        }

        /// <summary>
        /// ゲームを初期化した状態に戻します。
        /// </summary>
        public void Reset()
        {
            // Music stops first, then every current screen is removed and a fresh logo screen
            // added, so play restarts from the logo; the collection afterwards reclaims the
            // dropped screens.
            Singleton<Audio.AudioPlayer>.Instance.StopMusic();

            foreach ( var screen in ScreenManager.GetScreens() )
            {
                ScreenManager.RemoveScreen( screen );
            }

            ScreenManager.AddScreen( new LogoScreen() );
            GC.Collect();
        }

        /// <summary>
        /// ゲームの開始地点です。
        /// </summary>
        static void Main( string[] args )
        {
            using ( SkylightGame game = new SkylightGame() )
            {
                // Run blocks until the game exits; the using block then disposes the game and with
                // it the license.
                game.Run();
            }
        }

        /// <summary>
        /// ゲームが不意に落ちたときに呼ばれます。スタックトレースを出来るだけ残しつつ終了します。
        /// </summary>
        private void CurrentDomain_UnhandledException( object sender, UnhandledExceptionEventArgs e )
        {
            // ログをファイルに書式化して保存する
            try
            {
                // Written to error.log in the working directory; any failure to write is swallowed
                // so the handler still reaches Exit.
                File.WriteAllText( "error.log", e.ExceptionObject.ToString() );
            }
            catch
            {
            }

            // およよ…
            Exit();
        }

        /// <summary>
        /// ドキュメントフォルダ内の格納場所のパスを取得します。
        /// 無ければつくります。
        /// </summary>
        public static string GetPersonalFolderPath()
        {
            string gamepath = Path.Combine( "Valnebex", "Skylight" );
            gamepath = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.Personal ), gamepath );
            // CreateDirectory returns quietly when the folder already exists, so callers need not
            // check first; the result is the Personal folder plus Valnebex/Skylight.
            Directory.CreateDirectory( gamepath );
            return gamepath;
        }
    }
}
