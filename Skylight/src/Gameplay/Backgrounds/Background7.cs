/*
 * Builds a stage background that crossfades two base images, then layers five rising rainbow
 * strips, a sun with two spinning glow layers, an earth cut off by the top edge with a cyan bloom,
 * and blue fog. Update only turns the earth and sun angles. The crossfade and glow come from eased
 * total game seconds, and the rainbows move and respawn inside Draw using elapsed time.
 * Rainbow.Reset reads the viewport through DrawManager, so LoadContent must run after the graphics
 * device exists and before Update or Draw.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Valnebex.Xna.Extensions;
using Valnebex.Xna.Toolkit.Tweening;

namespace Skylight.Gameplay.Backgrounds
{
    class Background7 : Background
    {
        Texture2D[] texBackgrounds;
        Texture2D texRainbow;
        Texture2D texSun;
        Texture2D texSun2;
        Texture2D texSun3;
        Texture2D texEarth;
        Texture2D texEarthBloom;
        Texture2D texFog;

        Vector2 sunOrigin;
        Vector2 earthOrigin;
        Vector2 earthBloomOrigin;
        
        float earthRotation;
        float sunRotation;

        class Rainbow
        {
            public Vector2 Position;
            public float Velocity;
            public float Scale;
            public float Alpha;
            public float AlphaVelocity;

            public void Reset()
            {
                var rand = RandomManager.Random;
                var vp = DrawManager.Instance.GraphicsDevice.Viewport;
                // X snaps to a 20-pixel grid across the viewport width, and Y starts 0 to 200 px
                // below the bottom edge.
                Position = new Vector2( rand.Next( vp.Width / 20 ) * 20, (float)( rand.NextDouble() * 200 ) + vp.Height );

                // Speed is 30 to 99 pixels per second, because Random.Next excludes its upper
                // bound.
                Velocity = rand.Next( 30, 100 );
                Scale = (float)rand.RandomBetween( 0.2, 1.0 );
                // Alpha follows scale, so larger strips start brighter, up to 0.9.
                Alpha = Scale * 0.9f;

                // fadeTime is the time to rise 200 past the start height, plus 0 to 5 s of slack, so
                // the fade reaches zero around or after the rainbow leaves. For example, Y = 700
                // at speed 50 gives 18 to 23 s.
                float fadeTime = (Position.Y + 200) / Velocity + (float)rand.NextDouble() * 5.0f;
                // The fade rate per second takes Alpha to zero after fadeTime.
                AlphaVelocity = Alpha / fadeTime;
            }

            public void Draw( GameTime gameTime, SpriteBatch sb, Texture2D tex )
            {
                float dt = gameTime.GetElapsedGameSeconds();

                Position.Y -= Velocity * dt;
                Alpha -= AlphaVelocity * dt;
                // The clamp holds a faded strip at zero until it respawns.
                if( Alpha < 0 )
                    Alpha = 0;

                // The strip respawns once its unscaled texture height is fully above the top edge.
                if( 0.0f > ( Position.Y + tex.Height ) )
                {
                    Reset();
                }

                // The origin is the top centre, so Position.X is the horizontal centre and scaling
                // keeps the strip centred.
                sb.Draw( tex, Position, null, new Color( 1, 1, 1, Alpha ), 0.0f, new Vector2( tex.Width / 2, 0 ), Scale, SpriteEffects.None, 0.0f );
            }
        }

        List<Rainbow> rainbows;

        public override void LoadContent()
        {
            base.LoadContent();

            texBackgrounds = new Texture2D[2];
            texBackgrounds[0] = Content.Load<Texture2D>( "Stage7/st7_1" );
            texBackgrounds[1] = Content.Load<Texture2D>( "Stage7/st7_2" );
            texRainbow = Content.Load<Texture2D>( "Stage7/Rainbow" );
            texSun = Content.Load<Texture2D>( "Stage7/Taiyou" );
            texSun2 = Content.Load<Texture2D>( "Stage7/Taiyou2" );
            texSun3 = Content.Load<Texture2D>( "Stage7/Taiyou3" );
            // The earth textures are loaded from the Stage3 asset folder.
            texEarth = Content.Load<Texture2D>( "Stage3/st3_3earth" );
            texEarthBloom = Content.Load<Texture2D>( "Stage3/st3_3earth_bloom" );
            texFog = Content.Load<Texture2D>( "Stage7/Fog" );

            sunOrigin = texSun.GetCenter();
            earthOrigin = texEarth.GetCenter();
            earthBloomOrigin = texEarthBloom.GetCenter();

            rainbows = new List<Rainbow>();
            // Five strips are reset as they are created, so each starts below the screen at its
            // own speed and fade.
            for( int i = 0; i < 5; ++i )
            {
                var rainbow = new Rainbow();
                rainbow.Reset();

                rainbows.Add( rainbow );
            }
        }

        public override void Update( GameTime gameTime )
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // 2 and 4 degrees per second give full turns every 180 s and 90 s.
            earthRotation += MathHelper.ToRadians( 2 ) * dt;
            earthRotation = MathHelper.WrapAngle( earthRotation );

            sunRotation += MathHelper.ToRadians( 4 ) * dt;
            sunRotation = MathHelper.WrapAngle( sunRotation );
        }

        public override void Draw( GameTime gameTime )
        {
            var drawManager = DrawManager.Instance;
            var sb = drawManager.SpriteBatch;

            // This one eased value drives the crossfade: the base is drawn at brightness alpha and
            // the second image at opacity 1 - alpha. It also scales the fog.
            float alpha = Easing.Sine.EaseInOut( gameTime.GetTotalGameSeconds(), 0.0f, 1.0f, 5.0f );
            var vp = sb.GraphicsDevice.Viewport;

            sb.Begin( SpriteSortMode.Deferred, BlendState.Opaque );
            sb.Draw( texBackgrounds[0], Vector2.Zero, new Color( alpha, alpha, alpha, 1.0f ) );
            sb.End();

            sb.Begin( SpriteSortMode.Deferred, BlendState.NonPremultiplied );
            sb.Draw( texBackgrounds[1], Vector2.Zero, new Color( 1, 1, 1, 1 - alpha ) );
            sb.End();

            sb.Begin( SpriteSortMode.Deferred, BlendState.Additive );
            {
                rainbows.ForEach( x =>
                {
                    x.Draw( gameTime, sb, texRainbow );
                } );
            }
            sb.End();

            sb.Begin( SpriteSortMode.Deferred, BlendState.NonPremultiplied );
            // The sun sits horizontally centred, 100 px from the top.
            var sunPos = new Vector2( vp.Width / 2, 100.0f );
            sb.Draw( texSun, sunPos, null, Color.White, 0.0f, sunOrigin, 1.0f, SpriteEffects.None, 0.0f );
            sb.End();

            sb.Begin( SpriteSortMode.Deferred, BlendState.Additive );
            // The glow alpha eases from 0.1 toward 0.8 over 4 s.
            float sunAlpha = Easing.Sine.EaseInOut( gameTime.GetTotalGameSeconds(), 0.1f, 0.7f, 4.0f );
            // The red outer layer is drawn 10% larger than the glow above it, and both rotate by
            // the same angle about the sun's centre.
            sb.Draw( texSun3, sunPos, null, Color.Red, sunRotation, sunOrigin, 1.1f, SpriteEffects.None, 0.0f );
            sb.Draw( texSun2, sunPos, null, new Color( 1.0f, 1.0f, 1.0f, sunAlpha ), sunRotation, sunOrigin, 1.0f, SpriteEffects.None, 0.0f );
            sb.End();

            sb.Begin( SpriteSortMode.Deferred, BlendState.NonPremultiplied );
            // The earth's centre is 30% of its height above the top edge, so only its lower part
            // shows.
            var earthPos = new Vector2( vp.Width / 2, -texEarth.Height * 0.3f );
            sb.Draw( texEarth, earthPos, null, new Color( 0.5f, 0.6f, 0.6f, 1.0f ), earthRotation, earthOrigin, 1.0f, SpriteEffects.None, 0.0f );
            sb.End();

            sb.Begin( SpriteSortMode.Deferred, BlendState.Additive );
            // The bloom is drawn at double size with a cyan tint and no rotation.
            sb.Draw( texEarthBloom, earthPos, null, new Color( 0.0f, 0.8f, 1.0f, 1.0f ), 0.0f, earthBloomOrigin, 2.0f, SpriteEffects.None, 0.0f );
            // The fog rectangle uses integer division; with a 600 viewport it starts at y 200 and
            // is 400 high, reaching the bottom edge.
            sb.Draw( texFog, new Rectangle( 0, vp.Height / 3, vp.Width, vp.Height / 3 * 2 ), new Color( 0.0f, 0.0f, 1.0f, alpha * 0.25f ) );
            sb.End();
        }
    }
}
