/*
 * Stage 1 backdrop: a grey-tinted opaque base image, then 32 sparkles, then a second image added
 * on top at 30% strength whose texture a shader scrolls vertically. Update advances the scroll
 * amount, and Draw hands that value to the effect every frame.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Valnebex.Xna.Toolkit.Utilities;

namespace Skylight.Gameplay.Backgrounds
{
    internal class Background1 : Background
    {
        #region Private Variables

        private Effect effect;
        private List<Texture2D> textures;

        private SparkleManager sparkles;
        private float rotation, position;

        #endregion

        #region Constructors

        [CLSCompliant(false)]
        public Background1()
        {
        }

        #endregion

        #region Public Methods

        public override void LoadContent()
        {
            base.LoadContent();

            textures = new List<Texture2D>();
            textures.Add(Content.Load<Texture2D>("Stage1/st1_86"));
            textures.Add(Content.Load<Texture2D>("Stage1/st1_3"));

            effect = GlobalContentManager.GetContentManager("ShaderFX").Load<Effect>("TextureScroll");

            sparkles = new SparkleManager(32, new Rectangle(0, 0, 800, 500));
        }

        [CLSCompliant(false)]
        public override void Update(GameTime gameTime)
        {
            // Scrolls a tenth of the texture per second. At 60 fps each frame adds about 0.0017,
            // so one cycle takes about 10 seconds.
            position += (float)(0.1f * gameTime.ElapsedGameTime.TotalSeconds);

            // Snaps back to 0 once past 1 rather than keeping the remainder.
            if (position > 1)
                position = 0;

            rotation += (float)(MathHelper.ToRadians(30f) * gameTime.ElapsedGameTime.TotalSeconds);

            sparkles.Update(gameTime);
        }

        [CLSCompliant(false)]
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch sb = DrawManager.Instance.SpriteBatch;

            // Opaque blending makes this layer overwrite whatever is already in its area, and the
            // Gray tint darkens the base image.
            sb.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
            sb.Draw(textures[0], new Vector2(0, 0), Color.Gray);
            sb.End();

            sparkles.Draw();

            // Immediate sort mode is needed so the effect pass set up below applies to this sprite
            // draw.
            // Wrap addressing lets the shifted texture coordinates repeat instead of clamping at
            // the edge.
            sb.Begin(SpriteSortMode.Immediate, BlendState.Additive, SamplerState.LinearWrap, null, null, effect);

            // Passes the current scroll amount as a vertical texture offset. It is set before the
            // Draw call so the immediate-mode batch uses this frame's value.
            effect.Parameters["TextureOffset"].SetValue(new Vector2(0, position));

            // Additive blending scales the texture by the 0.3 alpha and adds it, so the layer
            // lightens what lies beneath instead of covering it.
            sb.Draw(textures[1], new Vector2(0, 0), new Color(1, 1, 1, 0.3f));

            sb.End();
        }

        #endregion
    }
}
