/*
 * Draws a stage background in three passes: a dimmed opaque base image, a second image rotated and
 * pulsed about (400, 300) through the "RasterSpiral" effect with additive blending, then sparkles.
 * Update drives the animation, and Draw only reads what it leaves behind. Update runs a clock that
 * restarts every 16 s, eases bgAlpha from it, and flips the tint mode of the spiral layer on each
 * restart. It also turns the rotation and spiral angles, which feed the pulse scale and the
 * shader's raster values. LoadContent must run before either.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Valnebex.Xna.Extensions;

namespace Skylight.Gameplay.Backgrounds
{
    class Background4 : Background
    {
        Effect effect;
        Texture2D[] texBackgrounds;
        Vector2 origin;

        float scale = 1.0f;
        float rotation;
        Vector2 rasterScale = Vector2.Zero;
        SparkleManager sparkles;

        Vector3 hsv = Vector3.One;
        float bgAlpha;
        float rasterOffsetY;
        float spiralRotation;
        bool changedColor = false;

        public override void LoadContent()
        {
            base.LoadContent();

            effect = GlobalContentManager.GetContentManager( "ShaderFX" ).Load<Effect>( "RasterSpiral" );
            texBackgrounds = new Texture2D[2];
            texBackgrounds[0] = Content.Load<Texture2D>( "Stage4/st4_1" );
            texBackgrounds[1] = Content.Load<Texture2D>( "Stage4/st4_2" );
            origin = texBackgrounds[1].GetCenter();

            sparkles = new SparkleManager( 40, new Rectangle( 0, 0, 800, 600 ) );
        }

        float time = 0.0f;
        public override void Update( GameTime gameTime )
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            time += dt;

            // Eases from 0 toward 0.6 over 8 s of the clock; the clock restarts at 16 s below, so
            // the curve repeats each lap.
            bgAlpha = Valnebex.Xna.Toolkit.Tweening.Easing.Sine.EaseInOut( time, 0.0f, 0.6f, 8.0f );

            if( time >= 16.0f )
            {
                time = 0.0f;
                // Each 16 s lap switches Draw between the fixed grey tint and the colour built
                // from hsv.
                changedColor = !changedColor;
            }

            // Only X changes, at 0.1 per second, wrapping into 0 to 1, so it cycles every 10 s;
            // the other two components stay at 1.
            hsv.X += 0.1f * dt;
            if( hsv.X > 1.0f )
                hsv.X -= 1.0f;

            rotation += MathHelper.ToRadians( 10.0f ) * dt;
            rotation = MathHelper.WrapAngle( rotation );

            spiralRotation += MathHelper.ToRadians( 5.0f ) * dt;
            spiralRotation = MathHelper.WrapAngle( spiralRotation );
            // Ranges from 1.0 to 1.08; for example, a sine of 1 gives 1 + 2 × 0.04 = 1.08.
            scale = 1.0f + (float)(( 1.0 + Math.Sin( spiralRotation * 70.0f ) ) * 0.04);

            // X swings between -0.02 and 0.02 while Y stays 20; both go to the shader as
            // RasterScale.
            rasterScale.X = (float)Math.Cos( spiralRotation * 30.0f ) * 0.02f;
            rasterScale.Y = 20.0f;

            rasterOffsetY += 1.0f * dt;

            sparkles.Update( gameTime );
        }

        public override void Draw( GameTime gameTime )
        {
            var drawManager = DrawManager.Instance;
            var sb = drawManager.SpriteBatch;
            sb.Begin( SpriteSortMode.Deferred, BlendState.Opaque );
            {
                // Darkens the base as bgAlpha rises; bgAlpha 0.6 gives 1 - 0.3 = 0.7, and bgAlpha
                // 0 leaves it at full brightness.
                float alpha = (1.0f - (bgAlpha * 0.5f));
                sb.Draw( texBackgrounds[0], Vector2.Zero, new Color( alpha, alpha, alpha ) );
            }
            sb.End();

            // Immediate sort mode with the effect, so the spiral shader applies to this sprite draw.
            sb.Begin( SpriteSortMode.Immediate, BlendState.Additive, null, null, null, effect );
            effect.Parameters["RasterScale"].SetValue( rasterScale );
            effect.Parameters["RasterOffsetY"].SetValue( rasterOffsetY );
            // RadianScale swings between -2.5 and 2.5 as the spiral angle turns.
            effect.Parameters["RadianScale"].SetValue( (float)Math.Cos( spiralRotation * 5.0f ) * 2.5f );

            // Both branches carry bgAlpha, so the spiral layer fades with the same curve that
            // darkens the base.
            Color color = changedColor ? hsv.HsvToColor( bgAlpha ) : new Color( 0.8f, 0.8f, 0.8f, bgAlpha );
            sb.Draw( texBackgrounds[1], new Vector2( 400.0f, 300.0f ), null, color, rotation, origin, scale, SpriteEffects.None, 0 );
            sb.End();

            // Sparkles are drawn last, so they appear over both layers.
            sparkles.Draw();
        }
    }
}
