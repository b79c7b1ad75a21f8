/*
 * Builds a stage background from an opaque base, a second image and a spinning black hole that
 * fade on a 16 s clock, three stones that fly in to the screen centre, and blue sparkles. Each
 * Stone alternates between sleeping and flying. Reset places it 800 px from the centre (400, 300)
 * and aims it to arrive exactly when its lifetime ends, shrinking and fading on the way. After
 * that it sleeps 3 to 15 s and starts again. Update advances all motion and Draw only reads it,
 * and LoadContent must run before either.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Valnebex.Xna.Extensions;
using Valnebex.Xna.Toolkit.Tweening;

namespace Skylight.Gameplay.Backgrounds
{
    class Background5 : Background
    {
        Texture2D[] texBackgrounds;
        Texture2D texStone;
        Texture2D texBlackhole;
        Vector2 stoneOrigin;
        Vector2 blackholeOrigin;
        float blackholeAlpha;
        float rotation;
        SparkleManager sparkles;

        float bgAlpha;
        bool changedColor = false;

        public override void LoadContent()
        {
            base.LoadContent();

            texBackgrounds = new Texture2D[2];
            texBackgrounds[0] = Content.Load<Texture2D>( "Stage5/st5_1" );
            texBackgrounds[1] = Content.Load<Texture2D>( "Stage5/st5_2" );
            texStone = Content.Load<Texture2D>( "Stage5/stone" );
            texBlackhole = Content.Load<Texture2D>( "Stage5/st5_blak" );

            stoneOrigin = texStone.GetCenter();
            blackholeOrigin = texBlackhole.GetCenter();

            sparkles = new SparkleManager( 40, new Rectangle( 0, 0, 800, 600 ) );
            sparkles.RgbColor = new Color( 0.0f, 0.5f, 1.0f );

            // The stones list is created by its field initializer, so it already exists when
            // LoadContent fills it.
            for( int i = 0; i < 3; ++i )
                stones.Add( new Stone() );
        }

        class Stone
        {
            public Vector2 Position;
            public Vector2 Velocity;
            public float ScaleStart;
            public float ScaleEnd;
            public float Rotation;
            public float Lifetime;
            public float Age;
            public float SleepTime;

            /// <summary>
            /// Reset also sets a first sleep of 2 to 6 s, so a new stone waits at its start point
            /// before its first flight.
            /// </summary>
            public Stone()
            {
                Reset();
            }

            public void Reset()
            {
                var rand = RandomManager.Random;

                Lifetime = (float)rand.RandomBetween( 2.0, 5.0 );
                Age = 0;

                Position = VectorHelper.CreateFromAngle( (float)rand.NextDouble() * MathHelper.TwoPi );
                // The length of (400, 300) is 500, the half-diagonal of the 800×600 area, so the
                // radius is 800 and the start point lies outside the screen area.
                Position *= new Vector2( 400, 300 ).Length() + 300;
                Position += new Vector2( 400, 300 );

                // The direction points at the centre, and speed = distance / Lifetime, so the
                // stone reaches the centre as Age reaches Lifetime; with Lifetime 4, 800 / 4 = 200
                // px/s.
                Velocity = new Vector2( 400, 300 ) - Position;
                float speed = Velocity.Length() / Lifetime;
                Velocity.Normalize();
                Velocity *= speed;

                ScaleStart = (float)rand.RandomBetween( 0.5, 1.0 );
                ScaleEnd = (float)rand.RandomBetween( 0.05f, 0.2f );
                Rotation = (float)rand.NextDouble() * MathHelper.TwoPi;
                SleepTime = (float)rand.RandomBetween( 2.0, 6.0 );
            }

            public void Update( float dt )
            {

                // The small threshold counts a stone as awake at zero; the wake-up path below sets
                // SleepTime to exactly 0.
                if( SleepTime <= 1e-5f )
                {
                    Age += dt;
                    Position += Velocity * dt;
                    Rotation += 0.5f * dt;

                    if( Age > Lifetime )
                    {
                        // The stone stops here, because the flight branch runs only while
                        // SleepTime is near zero.
                        SleepTime = (float)RandomManager.Random.RandomBetween( 3, 15 );
                    }
                }
                else
                {
                    SleepTime -= dt;
                    if( SleepTime <= 0 )
                    {
                        // Reset picks a new random SleepTime, and zeroing it right after starts
                        // the flight at once, so only the wait set after a flight applies.
                        Reset();
                        SleepTime = 0;
                    }
                }
            }

            public void Draw( SpriteBatch sb, Texture2D texture, Vector2 origin )
            {
                // Scale goes linearly from ScaleStart to ScaleEnd over the lifetime, for example
                // 0.8 down to 0.1.
                float scale = Easing.Linear.EaseOut( Age, ScaleStart, ScaleEnd - ScaleStart, Lifetime );
                // Alpha eases from 1 toward 0 over the lifetime.
                float alpha = Easing.Exponential.EaseIn( Age, 1.0f, -1.0f, Lifetime );
                sb.Draw( texture, Position, null, new Color( 1.0f, 1.0f, 1.0f, alpha ), Rotation, origin, scale, SpriteEffects.None, 0.0f );
            }
        }

        List<Stone> stones = new List<Stone>( 2 );

        float time;
        public override void Update( GameTime gameTime )
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            time += dt;

            this.bgAlpha = Easing.Sine.EaseInOut( time, 0.0f, 1.0f, 8.0f );
            // bgAlpha eases from 0 toward 1 and the black hole from 0.2 toward 0.5, both over 8 s
            // of a clock that restarts at 16 s.
            this.blackholeAlpha = Easing.Sine.EaseInOut( time, 0.2f, 0.3f, 8.0f );

            if( time >= 16.0f )
            {
                time = 0.0f;
                changedColor = !changedColor;
            }

            // 45 degrees per second is one full turn every 8 s.
            this.rotation += MathHelper.ToRadians( 45f ) * dt;
            rotation = MathHelper.WrapAngle( rotation );
            // The pivot moves around a 30-pixel circle about the texture centre as it turns, so
            // the black hole wobbles as well as spins.
            blackholeOrigin = VectorHelper.CreateFromAngle( rotation ) * 30 + texBlackhole.GetCenter();

            foreach( var stone in stones )
                stone.Update( dt );

            sparkles.Update( gameTime );
        }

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
            sb.Draw( texBackgrounds[1], Vector2.Zero, new Color( 1, 1, 1, bgAlpha ) );

            sb.Draw( texBlackhole, new Vector2( 400.0f, 300.0f ), null, new Color( 1.0f, 1.0f, 1.0f, blackholeAlpha ), rotation, blackholeOrigin, 1.0f, SpriteEffects.None, 0.0f );

            // The stones are drawn after the black hole in the same batch, so they appear over it.
            foreach( var stone in stones )
                stone.Draw( sb, texStone, stoneOrigin );

            sb.End();

            sparkles.Draw();
        }
    }
}
