/*
 * Registers itself in the game's service container under its own type, so other code can fetch the
 * shared instance from there. It starts disabled and hidden. It also creates a SpriteBatch and a
 * 4x4 all-white texture once the graphics device is available.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Valnebex.Xna.Toolkit.Debugging
{
    public class DebugManager : DrawableGameComponent
    {
        public SpriteBatch SpriteBatch { get; private set; }
        public Texture2D WhiteTexture { get; private set; }
        public SpriteFont DebugFont { get; set; }

        public DebugManager( Game game ) : base( game )
        {
            // Registering in the constructor means a second instance would be rejected by the
            // service container, because a service type can be added only once.
            game.Services.AddService( typeof( DebugManager ), this );
            Enabled = false;
            Visible = false;
        }

        protected override void LoadContent()
        {
            SpriteBatch = new SpriteBatch( GraphicsDevice );
            WhiteTexture = new Texture2D( GraphicsDevice, 4, 4, false, SurfaceFormat.Color );
            var colors = new Color[this.WhiteTexture.Width * this.WhiteTexture.Height];
            for ( var i = 0; i < colors.Length; ++i )
                colors[i] = Color.White;
            this.WhiteTexture.SetData<Color>( colors );

            base.LoadContent();
        }
    }
}
