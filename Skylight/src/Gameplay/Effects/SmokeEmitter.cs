/*
 * Emits fading smoke particles at positions fed in each frame and draws them. The constructor gets
 * the smoke texture and graphics device from the shared "Gameplay" content manager, configures the
 * emitter and creates the renderer. AddSmoke, Update and Draw are virtual and each forwards to
 * that emitter or renderer, so a subclass can run further emitters alongside it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Valnebex.Xna.Toolkit.Utilities;
using Valnebex.Xna.Toolkit.ParticleSystem;

namespace Skylight.Gameplay.Effects
{
    internal class SmokeEmitter
    {
        /// <summary>
        /// Protected so subclasses can retune it and share its texture.
        /// </summary>
        protected ParticleEmitter emitter;
        protected Renderer renderer;

        public SmokeEmitter()
        {
            ContentManager cm = GlobalContentManager.GetContentManager("Gameplay");
            GraphicsDevice device = (cm.ServiceProvider.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService).GraphicsDevice;

            emitter = new ParticleEmitter(256);
            emitter.EmissionsPerSecond = 20;
            emitter.SetParticleTexture(cm.Load<Texture2D>("Particles/Smoke"));
            emitter.MinEmissionRadius = 0;
            emitter.MaxEmissionRadius = 8;
            // A positive Y force drifts the smoke down the screen.
            emitter.Force = new Vector2(0, 25);
            EmissionParameters ep = emitter.EmissionParameters;
            ep.MinLifetime = 0.4f;
            ep.MaxLifetime = 1.2f;
            ep.MinInitialSpeed = 10f;
            ep.MaxInitialSpeed = 60f;
            ep.DirectionAngle = 0f;
            ep.SpreadAngle = MathHelper.Pi;
            ep.RotationStart = 0f;
            ep.RotationEnd = MathHelper.Pi;
            ep.RotationVariation = 0.5f;
            ep.ScaleStart = 0.2f;
            ep.ScaleEnd = 1f;
            ep.ScaleVariation = 0.2f;
            // Starts at alpha 0.2 and fades to fully transparent over each particle's life.
            ep.TintStart = new Vector4(1, 1, 1, 0.2f);
            ep.TintEnd = new Vector4(1, 1, 1, 0);
            ep.TintVariation = 0f;
            ep.AlphaVariation = 0f;

            renderer = new Renderer(device);
            // Non-premultiplied blending lets the tint's alpha control transparency.
            renderer.BlendMode = BlendState.NonPremultiplied;
        }

        public virtual void AddSmoke(float dt, Vector2 position)
        {
            emitter.FireAt(dt, position);
        }

        public virtual void Update(GameTime gameTime)
        {
            emitter.Update(gameTime);
        }

        public virtual void Draw(GameTime gameTime)
        {
            renderer.Draw(gameTime, emitter);
        }

        protected class Renderer : BasicParticleRenderer
        {
            public Renderer(GraphicsDevice device) : base(device)
            {
            }

            /// <summary>
            /// Only calls the base, so drawing behaves as in BasicParticleRenderer.
            /// </summary>
            protected override void BeginDraw(ParticleEmitter emitter)
            {
                base.BeginDraw(emitter);
            }
        }
    }
}
