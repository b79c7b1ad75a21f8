/*
 * Trails a moving point with grey smoke and an orange-tinted fire layer. The base class builds the
 * smoke emitter and renderer, and this constructor retunes that smoke and adds a second emitter
 * that shares its texture. Every AddSmoke, Update and Draw call is forwarded to both emitters,
 * smoke first. The shared renderer's blend mode is switched only for the fire pass and then
 * restored.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Valnebex.Xna.Toolkit.Utilities;
using Valnebex.Xna.Toolkit.ParticleSystem;

namespace Skylight.Gameplay.Effects
{
    internal class BallSmokeEmitter : SmokeEmitter
    {
        private ParticleEmitter fireEmitter;

        public BallSmokeEmitter()
        {
            // A zero emission radius makes the smoke start exactly at the given point, narrowing
            // the base class's spread of 0 to 8.
            emitter.EmissionsPerSecond = 20;
            emitter.MinEmissionRadius = 0;
            emitter.MaxEmissionRadius = 0;
            emitter.Force = new Vector2(0, 0);
            EmissionParameters ep = emitter.EmissionParameters;
            ep.MinLifetime = 1f;
            ep.MaxLifetime = 1.5f;
            ep.MinInitialSpeed = 20f;
            ep.MaxInitialSpeed = 60f;
            ep.DirectionAngle = 0f;
            ep.SpreadAngle = MathHelper.PiOver2;
            ep.RotationStart = 0f;
            ep.RotationStart = MathHelper.Pi;
            ep.RotationVariation = 0.5f;
            ep.ScaleStart = 0.1f;
            ep.ScaleEnd = 1.5f;
            ep.ScaleVariation = 0.2f;
            ep.TintStart = new Vector4(0.5f, 0.5f, 0.5f, 0.3f);
            ep.TintEnd = new Vector4(0.5f, 0.5f, 0.5f, 0);
            ep.TintVariation = 0f;
            ep.AlphaVariation = 0f;

            // Holds at most 128 particles, half of the base smoke emitter's 256.
            fireEmitter = new ParticleEmitter(128);
            // Copies the texture settings from the base emitter, which the base constructor has
            // already set up before this body runs.
            fireEmitter.SetParticleTexture(emitter.ParticleTexture, emitter.ParticleRectangle, emitter.ParticleOrigin);
            fireEmitter.EmissionsPerSecond = 20;
            fireEmitter.Force = new Vector2(0, 0);
            ep = fireEmitter.EmissionParameters;
            ep.MinLifetime = 0.5f;
            ep.MaxLifetime = 1f;
            ep.MinInitialSpeed = 10f;
            ep.MaxInitialSpeed = 80f;
            ep.DirectionAngle = 0f;
            ep.SpreadAngle = MathHelper.PiOver4;
            ep.RotationStart = 0f;
            ep.RotationStart = MathHelper.Pi;
            ep.RotationVariation = 0.5f;
            ep.ScaleStart = 0.1f;
            ep.ScaleEnd = 1f;
            ep.ScaleVariation = 0.2f;
            // Orange tint whose alpha goes from 0.4 down to 0, drawn additively in Draw.
            ep.TintStart = new Vector4(1, 0.25f, 0, 0.4f);
            ep.TintEnd = new Vector4(1, 0.25f, 0, 0);
            ep.TintVariation = 0f;
            ep.AlphaVariation = 0f;
        }

        public override void AddSmoke(float dt, Vector2 position)
        {
            base.AddSmoke(dt, position);
            fireEmitter.FireAt(dt, position);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            fireEmitter.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            // Fire is drawn after the smoke so it lands on top, and additive blending brightens
            // it.
            renderer.BlendMode = BlendState.Additive;
            renderer.Draw(gameTime, fireEmitter);
            // Restores the base blend mode so the next smoke pass in base.Draw blends as it was
            // set up.
            renderer.BlendMode = BlendState.NonPremultiplied;
        }
    }
}
