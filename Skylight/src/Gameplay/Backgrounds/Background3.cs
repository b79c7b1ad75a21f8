/*
 * Stage 3 backdrop: an opaque base image, a second image pulsing in opacity on a 10-second sine
 * ease, 40 sparkles, then a slowly spinning earth centred on the viewport's bottom-right corner. A
 * moon circles the earth and an additive glow is drawn over both. Update advances the pulse and
 * the shared earthRotation angle, which Draw uses both to spin the earth and to place the moon.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Valnebex.Xna.Extensions;
using Valnebex.Xna.Toolkit.Tweening;
using Valnebex.Xna.Toolkit.Utilities;

namespace Skylight.Gameplay.Backgrounds
{
    internal class Background3 : Background
    {
        #region Private Variables

        private Texture2D[] texBackgrounds;
        private Texture2D texEarth, texEarthBloom, texMoon;
        private Vector2 earthOrigin, earthBloomOrigin, moonOrigin;
        private float earthRotation;

        private SparkleManager sparkles;
        private float bgAlpha;

        #endregion

        #region Constructors

        [CLSCompliant(false)]
        public Background3()
        {
        }

        #endregion

        #region Public Methods

        public override void LoadContent()
        {
            base.LoadContent();

            texBackgrounds = new Texture2D[2];
            texBackgrounds[0] = Content.Load<Texture2D>("Stage3/st3_2");
            texBackgrounds[1] = Content.Load<Texture2D>("Stage3/st3_1");
            texEarth = Content.Load<Texture2D>("Stage3/st3_3earth");
            texEarthBloom = Content.Load<Texture2D>("Stage3/st3_3earth_bloom");
            texMoon = Content.Load<Texture2D>("Stage3/st3_4moon");

            // Centre origins make the sprites rotate and scale about their middles and let pos
            // mark the earth's centre.
            earthOrigin = texEarth.GetCenter();
            earthBloomOrigin = texEarthBloom.GetCenter();
            moonOrigin = texMoon.GetCenter();
            sparkles = new SparkleManager(40, new Rectangle(0, 0, 800, 600));
        }

        [CLSCompliant(false)]
        public override void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            bgAlpha = Easing.Sine.EaseInOut((float)gameTime.TotalGameTime.TotalSeconds, 0.1f, 0.8f, 10.0f);

            earthRotation += MathHelper.ToRadians(6f) * dt;
            // WrapAngle keeps the angle within -π to π so it never grows without bound. At 6
            // degrees per second a full turn takes 60 seconds.
            earthRotation = MathHelper.WrapAngle(earthRotation);

            sparkles.Update(gameTime);
        }

        [CLSCompliant(false)]
        public override void Draw(GameTime gameTime)
        {
            DrawManager dm = DrawManager.Instance;
            SpriteBatch sb = dm.SpriteBatch;

            sb.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
            sb.Draw(texBackgrounds[0], Vector2.Zero, Color.White);
            sb.End();

            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            sb.Draw(texBackgrounds[1], Vector2.Zero, new Color(1, 1, 1, bgAlpha));
            sb.End();

            sparkles.Draw();

            Viewport viewport = dm.GraphicsDevice.Viewport;

            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            // The viewport's bottom-right corner, so only the earth's upper-left quarter can fall
            // on screen.
            Vector2 pos = new Vector2(viewport.Width, viewport.Height);
            sb.Draw(texEarth, pos, null, new Color(0.9f, 0.9f, 1f), earthRotation, earthOrigin, 1, SpriteEffects.None, 0);

            Matrix rotationMatrix = Matrix.CreateRotationZ(earthRotation);
            // Rotates a left-pointing unit vector by the earth's angle, then scales it to a
            // 700-pixel orbit around pos, so the moon turns with the earth. At angle 0 it sits 700
            // pixels left of the corner. At 90 degrees, reached after 15 seconds, the vector is
            // (0, -1) and the moon sits directly above.
            Vector2 moonPosition = Vector2.TransformNormal(new Vector2(-1f, 0), rotationMatrix);
            moonPosition *= 700f;
            moonPosition += pos;
            sb.Draw(texMoon, moonPosition, null, Color.White, 0, moonOrigin, 1, SpriteEffects.None, 0);

            sb.End();

            sb.Begin(SpriteSortMode.Deferred, BlendState.Additive);
            // The glow is unrotated, drawn at twice its texture size in its own additive batch
            // after the earth and moon, so it brightens both.
            sb.Draw(texEarthBloom, pos, null, new Color(0f, 0.8f, 1f), 0, earthBloomOrigin, 2, SpriteEffects.None, 0);

            sb.End();
        }

        #endregion
    }
}
