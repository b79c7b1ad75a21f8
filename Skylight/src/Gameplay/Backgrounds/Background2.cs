/*
 * Stage 2 backdrop, drawn back to front in five layers: an opaque base image, a second image whose
 * opacity pulses over time, sparkles, a tilted 3D cloud quad whose texture scrolls, and four
 * additive dust particles. Update advances the shared timing state: the overlay alpha, the cloud
 * scroll and each dust particle. Draw reads that state, and it also rewrites the quad's texture
 * coordinates from the scroll value each frame. Each Dust alternates between a hidden wait on its
 * timer and a visible fall across the screen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Valnebex.Xna.Extensions;
using Valnebex.Xna.Toolkit.Tweening;
using Valnebex.Xna.Toolkit.Utilities;

namespace Skylight.Gameplay.Backgrounds
{
    internal class Background2 : Background
    {
        #region Internal Classes

        /// <summary>
        /// One falling particle. While its timer runs it is hidden and does not move. When the
        /// timer finishes it is re-randomised above the top edge, then it falls until it passes Y
        /// 900, which starts a new wait.
        /// </summary>
        private class Dust
        {
            #region Public Properties

            public Vector2 Position, Velocity;
            public float Scale, Alpha;

            #endregion

            #region Private Variables

            private Texture2D texture;
            private ActionTimer timer = new ActionTimer();

            #endregion

            #region Constructors

            public Dust(Texture2D texture)
            {
                this.texture = texture;
                Setup();

                // Staggers first appearances with a random initial wait of 5 to 59, since Next
                // excludes its upper bound. The Setup values are randomised again when this wait
                // finishes.
                timer.Start(RandomManager.Random.Next(5, 60));
            }

            #endregion

            #region Public Methods

            public void Setup()
            {
                Random rnd = RandomManager.Random;

                // Random sizes and durations.
                Position.X = rnd.Next(400, 1200);
                // Starts above the top edge by the texture's height plus up to 299 more pixels, so
                // the particle enters fully hidden and at a varied moment.
                Position.Y = -(texture.Height + rnd.Next(300));

                Scale = (float)rnd.RandomBetween(0.3f, 1.0);
                Alpha = (float)rnd.RandomBetween(0.3, 0.8);

                // Direction is down and to the left at 45 degrees. Normalising first makes the
                // random 100 to 499 the actual speed per second: for example, 200 gives about
                // (-141, 141).
                Velocity = new Vector2(-1, 1);
                Velocity.Normalize();
                Velocity *= (float)rnd.Next(100, 500);
            }

            public void Update(float dt)
            {
                timer.Update(dt, (finished) =>
                {
                    // When the timer finishes if new particles are desired, re-setup
                    // the starting variables and go :).
                    if (finished)
                    {
                        Setup();
                    }
                });

                // Only moves while not waiting; a running timer means the particle is parked and
                // not drawn.
                if (!timer.IsRunning)
                {
                    Position += Velocity * dt;

                    // Once past Y 900 the particle waits 15 to 59 before Setup places it above the
                    // top again.
                    if (Position.Y > 900)
                        timer.Start(RandomManager.Random.Next(15, 60));
                }
            }

            public void Draw(SpriteBatch sb)
            {
                if (!timer.IsRunning)
                {
                    // Linear fade from Alpha at Y 0 to zero at Y 600, so Alpha 0.6 at Y 300 gives
                    // 0.3. Clamping stops negative Y values above the screen from exceeding 1 and
                    // values past Y 600 from going negative.
                    float fadeValue = Easing.Linear.EaseIn(Position.Y, Alpha, -Alpha, 600);
                    fadeValue = MathHelper.Clamp(fadeValue, 0, 1);

                    sb.Draw(texture, Position, null, new Color(1, 1, 1, fadeValue), 0, Vector2.Zero, Scale,
                        SpriteEffects.None, 0);
                }
            }

            #endregion
        }

        #endregion

        #region Private Variables

        private Texture2D[] texBackgrounds;
        private Texture2D texDust, texCloud;
        private List<Dust> dusts = new List<Dust>();

        /// <summary>
        /// Draws the cloud layer as a textured quad in 3D space instead of through SpriteBatch.
        /// </summary>
        private BasicEffect effect;
        private VertexPositionColorTexture[] vtx;

        private SparkleManager sparkles;
        private float bgAlpha;
        private float cloudPosition;

        #endregion

        #region Constructors

        [CLSCompliant(false)]
        public Background2()
        {
        }

        #endregion

        #region Public Methods

        public override void LoadContent()
        {
            base.LoadContent();

            texBackgrounds = new Texture2D[2];
            texBackgrounds[0] = Content.Load<Texture2D>("Stage2/st2_1");
            texBackgrounds[1] = Content.Load<Texture2D>("Stage2/st2_2");

            texDust = Content.Load<Texture2D>("Stage2/st2_dust");
            texCloud = Content.Load<Texture2D>("Stage2/Cloud");
            GraphicsDevice device = texDust.GraphicsDevice;

            effect = new BasicEffect(device);
            // Vertices run top-left, top-right, bottom-left, bottom-right, the order a triangle
            // strip needs. The top pair has alpha 0 and the bottom pair 0.8, so the cloud fades in
            // toward its lower edge.
            vtx = new[]
            {
                new VertexPositionColorTexture(new Vector3(-3, -0.2f, 0), new Color(1, 1, 1, 0f), new Vector2(0, 0)),
                new VertexPositionColorTexture(new Vector3(3, -0.2f, 0), new Color(1, 1, 1, 0f), new Vector2(1, 0)), 
                
                new VertexPositionColorTexture(new Vector3(-3, -3, 0), new Color(1, 1, 1, 0.8f), new Vector2(0, 1)),
                new VertexPositionColorTexture(new Vector3(3, -3, 0), new Color(1, 1, 1, 0.8f), new Vector2(1, 1))
            };
            effect.TextureEnabled = true;
            effect.Texture = texCloud;
            effect.VertexColorEnabled = true;
            // Camera sits 5 units in front of the origin looking at it. The aspect ratio is read
            // only here, so a later viewport change is not picked up.
            effect.View = Matrix.CreateLookAt(new Vector3(0, 0, 5), Vector3.Zero, Vector3.Up);
            effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, device.Viewport.AspectRatio, 1, 1000);
            // Tilts the quad 45 degrees about the X axis so it is seen at an angle rather than
            // face on.
            effect.World = Matrix.CreateRotationX(MathHelper.ToRadians(-45));

            for (int i = 0; i < 4; i++)
                dusts.Add(new Dust(texDust));

            sparkles = new SparkleManager(20, new Rectangle(0, 0, 800, 300));
        }

        [CLSCompliant(false)]
        public override void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Overlay alpha comes from total elapsed time through a sine ease starting at 0.1 and
            // changing by 0.8 over a 5-second duration. It depends on the absolute clock rather
            // than on accumulated dt.
            bgAlpha = Easing.Sine.EaseInOut((float)gameTime.TotalGameTime.TotalSeconds, 0.1f, 0.8f, 5.0f);

            // Scrolls the cloud a twentieth of the texture per second, giving a 20-second cycle.
            // Subtracting 1 keeps the overshoot, and with wrap addressing an offset of 1 equals 0,
            // so the wrap shows no jump.
            cloudPosition += 0.05f * dt;

            if (cloudPosition > 1f)
                cloudPosition -= 1f;

            sparkles.Update(gameTime);

            foreach (Dust dust in dusts)
                dust.Update(dt);
        }

        [CLSCompliant(false)]
        public override void Draw(GameTime gameTime)
        {
            DrawManager dm = DrawManager.Instance;
            SpriteBatch sb = dm.SpriteBatch;

            sb.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
            sb.Draw(texBackgrounds[0], Vector2.Zero, Color.White);
            sb.End();

            // NonPremultiplied blending lets the bgAlpha in the tint fade this layer over the
            // base.
            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            sb.Draw(texBackgrounds[1], Vector2.Zero, new Color(1, 1, 1, bgAlpha));
            sb.End();

            sparkles.Draw();

            // Draw the cloud layer.
            effect.CurrentTechnique.Passes[0].Apply();
            // Wrap addressing is needed because the coordinates set below go negative. For
            // example, cloudPosition 0.25 gives V -0.25 at the top and 0.75 at the bottom.
            effect.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
            // The first two vertices form the top edge (V 0) and the last two the bottom edge (V
            // 1). Subtracting the scroll shifts the whole texture along the quad.
            for (int i = 0; i < vtx.Length; i++)
                vtx[i].TextureCoordinate.Y = (i < 2 ? 0 : 1) - cloudPosition;

            // Two triangles in a strip cover the four vertices of the quad.
            dm.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip, vtx, 0, 2);

            // Now the particles.
            sb.Begin(SpriteSortMode.Deferred, BlendState.Additive);
            foreach (Dust dust in dusts)
                dust.Draw(sb);
            sb.End();
        }

        #endregion
    }
}
