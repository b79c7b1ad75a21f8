/*
 * Builds a stage background in five passes: an opaque base, two overlays whose alpha comes from a
 * content Curve, a half-transparent image spinning at the viewport centre, an upward-scrolling
 * tiled pattern, and sixteen rising pattern sprites drawn additively. Nearly all animation runs in
 * Draw from the game's total seconds. Moji sprites also move and respawn inside Draw, so their
 * state changes per draw call. Update only advances a timer that wraps every 5 s. LoadContent must
 * load the twelve pattern textures before the sprites are reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Valnebex.Xna.Extensions;

namespace Skylight.Gameplay.Backgrounds
{
    class Background6 : Background
    {
        Texture2D[] texBackgrounds;
        Texture2D texMobius;
        Texture2D texBGPattern;
        List<Texture2D> texMojiPatterns;

        Curve bgAlphaCurve;
        Curve mobiusRotationCurve;

        public override void LoadContent()
        {
            base.LoadContent();

            texBackgrounds = new Texture2D[3];
            texBackgrounds[0] = Content.Load<Texture2D>( "Stage6/st6_1" );
            texBackgrounds[1] = Content.Load<Texture2D>( "Stage6/st6_2" );
            texBackgrounds[2] = Content.Load<Texture2D>( "Stage6/st6_3" );
            texMobius = Content.Load<Texture2D>( "Stage6/st6_mugen" );
            texBGPattern = Content.Load<Texture2D>( "Stage6/Patterns/st6_ptn" );
            
            texMojiPatterns = new List<Texture2D>();
            for( int i = 0; i < 12; ++i )
            {
                // The format "{0:00}" gives the names 01 through 12.
                texMojiPatterns.Add( Content.Load<Texture2D>( string.Format( "Stage6/Patterns/st6_m{0:00}", i+1 ) ) );
            }

            for( int i = 0; i < 16; ++i )
            {
                var moji = new Moji();
                mojis.Add( moji );

                // Each sprite is reset as soon as it is created, so it starts below the viewport
                // with a random texture and speed.
                moji.Reset( texMobius.GraphicsDevice.Viewport, RandomManager.Random, texMojiPatterns );
            }

            bgAlphaCurve = Content.Load<Curve>( "Stage6/Curve" );
            mobiusRotationCurve = Content.Load<Curve>( "Stage6/MobiusRotationCurve" );
        }

        class Mobius
        {
            public float Rotation;
        }

        Mobius mobius = new Mobius();

        class Moji
        {
            public Vector2 Position;
            public float Velocity;

            public int TextureIndex;

            public void Reset( Viewport vp, Random rnd, IList<Texture2D> textures )
            {
                // Picks any index from 0 to Count - 1.
                TextureIndex = rnd.Next( textures.Count );

                var texture = textures[TextureIndex];

                // X snaps to a grid of texture-width columns; with an 800-wide viewport and a
                // 64-wide texture, the column is 0 to 11, so X is 0 to 704. Y starts 0 to one
                // texture height below the bottom edge.
                this.Position = new Vector2( rnd.Next( 0, vp.Width / texture.Width ) * texture.Width,
                                            (float)( rnd.NextDouble() * texture.Height ) + vp.Height );
                // Speed in pixels per second is drawn from [(H - h) / 5, (H - h) / 2); with a 600
                // viewport and a 100 texture that is 100 to 249.
                this.Velocity = rnd.Next( ( vp.Height - texture.Height ) / 5, ( vp.Height - texture.Height ) / 2 );
            }

            public void Draw( GameTime gameTime, SpriteBatch sb, IList<Texture2D> textures )
            {
                var texture = textures[TextureIndex];

                // Movement uses the elapsed time of this draw call.
                this.Position.Y -= Velocity * gameTime.GetElapsedGameSeconds();

                // Once the whole sprite is above the top edge, it respawns below the viewport with
                // a fresh texture and speed.
                if( ( 0.0f ) > ( Position.Y + texture.Height ) )
                {
                    Reset( sb.GraphicsDevice.Viewport, RandomManager.Random, textures );
                }

                sb.Draw( texture, this.Position, new Color( 1.0f, 1.0f, 1.0f, 0.8f ) );
            }
        }

        List<Moji> mojis = new List<Moji>();

        public override void Update( GameTime gameTime )
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            time += dt;
            if( time > 5.0f )
                time -= 5.0f;
        }

        float time;
        public override void Draw( GameTime gameTime )
        {
            var drawManager = DrawManager.Instance;
            var sb = drawManager.SpriteBatch;
            sb.Begin( SpriteSortMode.Deferred, BlendState.Opaque );
            {
                sb.Draw( texBackgrounds[0], Vector2.Zero, Color.White );
            }
            sb.End();

            sb.Begin( SpriteSortMode.Deferred, BlendState.NonPremultiplied );
            {
                // The second overlay samples the same curve 0.75 later, so the two overlays fade
                // out of step.
                float t = gameTime.GetTotalGameSeconds() * 0.2f;
                float alpha = bgAlphaCurve.Evaluate( t );
                sb.Draw( texBackgrounds[1], Vector2.Zero, new Color( 1, 1, 1, alpha ) );

                alpha = bgAlphaCurve.Evaluate( t + 0.75f );
                sb.Draw( texBackgrounds[2], Vector2.Zero, new Color( 1, 1, 1, alpha ) );
            }
            sb.End();

            sb.Begin( SpriteSortMode.Deferred, BlendState.NonPremultiplied );
            {
                // The scale comes from the curve at one-twentieth speed. The rotation step is
                // added once per Draw, so the spin rate follows the draw rate.
                float scaleBase = mobiusRotationCurve.Evaluate( gameTime.GetTotalGameSeconds() * 0.05f );
                mobius.Rotation += mobiusRotationCurve.Evaluate( gameTime.GetTotalGameSeconds() * 0.2f ) * 0.05f;
                mobius.Rotation = MathHelper.WrapAngle( mobius.Rotation );
                sb.Draw( texMobius, sb.GraphicsDevice.Viewport.GetCenter(), null, new Color( 1, 1, 1, 0.5f ), mobius.Rotation, texMobius.GetCenter(), scaleBase, SpriteEffects.None, 0 );
            }
            sb.End();

            sb.Begin( SpriteSortMode.Deferred, BlendState.NonPremultiplied );
            {
                var vp = sb.GraphicsDevice.Viewport;
                int width = texBGPattern.Width;
                int height = texBGPattern.Height;

                // One extra column covers any partial tile. Two extra rows cover the partial row
                // and the scroll offset; a 600 viewport with 64-high tiles gives 600 / 64 + 2 = 11
                // rows.
                int backW = vp.Width / width + 1;
                int backH = vp.Height / height + 2;

                // The cast and minus bind before %, so Y lies between -height and 0. The pattern
                // scrolls up two tile heights per second and wraps every half second; with height
                // 64 at 0.25 s, Y is -32 % 64 = -32.
                Vector2 pos = new Vector2( 0, -(int)( gameTime.GetTotalGameSeconds() * height * 2.0f ) % height );

                for( int y = 0; y < backH; ++y )
                {
                    for( int x = 0; x < backW; ++x )
                    {
                        sb.Draw( texBGPattern, pos, new Color( 1, 1, 1, 0.3f ) );
                        pos.X += width;
                    }

                    pos.X = 0;
                    pos.Y += height;
                }
            }
            sb.End();

            sb.Begin( SpriteSortMode.Deferred, BlendState.Additive );
            {
                mojis.ForEach( x =>
               {
                   x.Draw( gameTime, sb, texMojiPatterns );
               } );
            }
            sb.End();
        }
    }
}
