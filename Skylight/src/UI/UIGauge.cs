using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Valnebex.Xna.Extensions;
using Valnebex.Xna.Toolkit.Tweening;
using Valnebex.Xna.Toolkit.Utilities;
using Skylight.Audio;

namespace Skylight.UI
{
    internal class UIGauge : UIControl
    {
        #region Public Events

        /// <summary>
        /// The event starts with an empty handler, so it can be raised without a null check.
        /// </summary>
        public event EventHandler ValueChanged = (e, es) => { };

        #endregion

        #region Public Properties

        public float Value
        {
            get
            {
                return gaugeValue;
            }

            set
            {
                // Values outside 0..1 are clamped. ValueChanged fires on every set, even when the
                // value is unchanged, and it also fires once from the constructor.
                gaugeValue = MathHelper.Clamp(value, 0.0f, 1.0f);
                OnValueChanged(EventArgs.Empty);
            }
        }

        public Color Color
        {
            get
            {
                return color;
            }
            set
            {
                color = value;
            }
        }

        #endregion

        #region Private Fields

        private const int Margin = 0;

        #endregion

        #region Private Variables

        private SpriteBatch spriteBatch;
        private Texture2D texGauge, texFlash;
        private Color color = Color.White;
        private float gaugeValue = 1.0f;

        private Tweener gaugeTweener, flashTweener;

        #endregion

        #region Constructors

        [CLSCompliant(false)]
        public UIGauge(string name, float initialValue, Texture2D gaugeTexture, Color flashColor)
            : base(name)
        {
            spriteBatch = new SpriteBatch(gaugeTexture.GraphicsDevice);
            texGauge = gaugeTexture;
            texFlash = CreateFlashTexture(gaugeTexture, flashColor);

            Location = new Point(0, 0);
            Size = new Point(texGauge.Width, texGauge.Height);

            Value = initialValue;

            // This is a zero-length tween holding the initial value, so the first draw shows the
            // full starting fill with no animation.
            gaugeTweener = new Tweener(initialValue, initialValue, 0f);
            // The flash pulses from 0.7 alpha down to 0 over one second and loops while the
            // pointer is over the gauge.
            flashTweener = new Tweener(0.7f, 0.0f, 1.0f, Easing.Sine.EaseInOut);
            flashTweener.IsLooping = true;
        }

        #endregion

        #region Public Methods

        [CLSCompliant(false)]
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            gaugeTweener.Update(dt);
            flashTweener.Update(dt);
        }

        [CLSCompliant(false)]
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            DrawGauge();
        }

        #endregion

        #region Protected Methods

        protected override void OnClick(UIClickEventArgs e)
        {
            if (e.LeftButton)
            {
                // The click's X position relative to the gauge's left edge becomes a 0..1
                // fraction. For example, with a 200 px texture, a click 50 px in gives 0.25.
                float t = (1.0f / texGauge.Width) * MathHelper.Clamp(e.Location.X - Bounds.X, 0, texGauge.Width);

                // Clicks within 2% of either end snap to full or empty, so the extremes are easy
                // to hit.
                if (t > 0.98f) t = 1f;
                else if (t < 0.02f) t = 0f;

                // The displayed fill animates from the old value to the new one over 0.8 s, while
                // Value changes at once. The tween must be built before Value is overwritten so
                // that it starts from the old value.
                gaugeTweener = new Tweener(Value, t, 0.8f, Easing.Exponential.EaseOut);
                gaugeTweener.Start();
                Value = t;
            }

            base.OnClick(e);
        }

        protected override void OnEnter(EventArgs e)
        {
            AudioPlayer.Instance.Play(SoundEffect.PointerOn);
            flashTweener.Rewind();

            base.OnEnter(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            flashTweener.Stop();

            base.OnLeave(e);
        }

        protected virtual void OnValueChanged(EventArgs e)
        {
            ValueChanged(this, e);
        }

        #endregion

        #region Private Methods

        private void DrawGauge()
        {
            // The drawn fill follows the tween, not Value, so it can lag behind Value during the
            // animation.
            float v = gaugeTweener.GetPositionByIndex(0);

            // Draw the gauge itself.
            Rectangle source = new Rectangle(0, 0, (int)(texGauge.Width * v), texGauge.Height);
            // Drawing uses Location only. Size is the texture size, so the gauge is never
            // stretched.
            Vector2 pos = Location.ToVector2();

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            // Draw the shadow first. Perfectly placed atm. We don't want the source rect, just
            // to draw the whole texture.
            spriteBatch.Draw(texGauge, pos, new Color(0, 0, 0, 128));
            // Now we draw the actual gauge over it, limiting the source of the texture to what
            // we wish to display we the point adjusted "power" of this gauge.
            spriteBatch.Draw(texGauge, pos, source, color);
            spriteBatch.End();

            if (flashTweener.IsPlaying)
            {
                // Now we draw the flashing texture, making sure to only flash in the part of the
                // texture that we are showing is valid for the current power.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
                spriteBatch.Draw(texFlash, pos, source, new Color(new Vector4(1.0f, 1.0f, 1.0f, flashTweener.GetPositionByIndex(0))));
                spriteBatch.End();
            }
        }

        /// <summary>
        /// This returns a new texture of the same size. Every pixel takes the flash colour's RGB
        /// and keeps the base pixel's alpha, so the flash has exactly the gauge's shape.
        /// </summary>
        [CLSCompliant(false)]
        private static Texture2D CreateFlashTexture(Texture2D baseTexture, Color flashColor)
        {
            // The flash texture will be the same size as the base texture, while also being
            // the same opacity as the base texture, needed for the clipping of the texture.
            // Now run through the texture adjusting it's color, and setting up the transparency.

            int width = baseTexture.Width;
            int height = baseTexture.Height;

            // Create a new texture with the supplied base.
            Texture2D flashTexture = new Texture2D(baseTexture.GraphicsDevice, width, height, false, SurfaceFormat.Color);

            // Copy the base texture over.
            Color[] baseColors = new Color[width * height];
            baseTexture.GetData<Color>(baseColors);

            // Run through the base texture setting up the pixel colors.
            for (int i = 0; i < baseColors.Length; i++)
            {
                baseColors[i] = new Color(flashColor.R, flashColor.G, flashColor.B, baseColors[i].A);
            }

            flashTexture.SetData<Color>(baseColors);

            return flashTexture;
        }

        #endregion
    }
}
