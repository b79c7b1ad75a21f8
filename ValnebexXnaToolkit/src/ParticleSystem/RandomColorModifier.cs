using System;
using Microsoft.Xna.Framework;
using Valnebex.Xna.Extensions;

namespace Valnebex.Xna.Toolkit.ParticleSystem
{
    /// <summary>
    /// Assigns a random tint to each particle added to an emitter.
    /// </summary>
    public class RandomColorModifier : IParticleModifier
    {
        private Random random;

        /// <summary>
        /// Initialzes a new instance of <see cref="RandomColorModifier"/>.
        /// </summary>
        public RandomColorModifier() : this(1f)
        {
        }

        /// <summary>
        /// Scales each random colour channel; 1 allows the full range from 0 to 1.
        /// </summary>
        private float tintFactor = 1f;

        /// <summary>
        /// Initialzes a new instance of <see cref="RandomColorModifier"/>.
        /// </summary>
        public RandomColorModifier(float tintFactor)
        {
            this.random = new Random();
            this.tintFactor = tintFactor;
        }

        /// <summary>
        /// Manipulates a particle as it has just been added to the emitter.
        /// </summary>
        /// <param name="emitter">The <see cref="ParticleEmitter"/> instance being modified.</param>
        /// <param name="dt">The delta time in seconds.</param>
        /// <param name="p">The added particle.</param>
        public void ProcessAddedParticle(ParticleEmitter emitter, float dt, ref Particle p)
        {
            EmissionParameters parameters = emitter.EmissionParameters;

            // Replaces the tint and tint delta set by the emitter; the alpha range still comes
            // from the emission parameters.
            SetRandomParticleColor(
                parameters.TintStart.W, 
                parameters.TintEnd.W, 
                parameters.TintVariation, 
                parameters.AlphaVariation,
                ref p);
        }

        /// <summary>
        /// Manipulates a particle while it is active in the emitter.
        /// </summary>
        /// <param name="emitter">The <see cref="ParticleEmitter"/> instance being modified.</param>
        /// <param name="dt">The delta time in seconds.</param>
        /// <param name="p">The particle to manipulate.</param>
        public void ProcessActiveParticle(ParticleEmitter emitter, float dt, ref Particle p)
        {
            
        }

        /// <summary>
        /// Manipulates a particle as it has just been marked for removal by the emitter.
        /// </summary>
        /// <param name="emitter">The <see cref="ParticleEmitter"/> instance being modified.</param>
        /// <param name="dt">The delta time in seconds.</param>
        /// <param name="p">The particle that will be remove.</param>
        public void ProcessRemovedParticle(ParticleEmitter emitter, float dt, ref Particle p)
        {
            
        }


        void SetRandomParticleColor(float startAlpha, float endAlpha, float tintVariation, float alphaVariation, ref Particle p)
        { 
            // Method for setting a random color to a particle

            float randR = (float)random.NextDouble() * tintFactor;
            float randG = (float)random.NextDouble() * tintFactor;
            float randB = (float)random.NextDouble() * tintFactor;
    
            // Start and end share the random colour, so only alpha changes over the particle's
            // life.
            var tintStart = new Vector4(randR, randG, randB, startAlpha);
            var tintEnd = new Vector4(randR, randG, randB, endAlpha);

            p.Tint.X = GetRandomVariationValue(tintStart.X, tintEnd.X, tintVariation);
            p.Tint.Y = GetRandomVariationValue(tintStart.Y, tintEnd.Y, tintVariation);
            p.Tint.Z = GetRandomVariationValue(tintStart.Z, tintEnd.Z, tintVariation);
            p.Tint.W = GetRandomVariationValue(tintStart.W, tintEnd.W, alphaVariation);

            // Uses the lifetime the emitter already gave the particle, so this modifier must run
            // after InitializeParticle.
            p.TintDelta.X = GetDelta(p.Tint.X, tintEnd.X, p.Lifetime);
            p.TintDelta.Y = GetDelta(p.Tint.Y, tintEnd.Y, p.Lifetime);
            p.TintDelta.Z = GetDelta(p.Tint.Z, tintEnd.Z, p.Lifetime);
            p.TintDelta.W = GetDelta(p.Tint.W, tintEnd.W, p.Lifetime);
        }

        float GetRandomVariationValue(float start, float end, float variation)
        {
            return (float) random.RandomBetween(start, start + ((end - start) * variation));
        }

        static float GetDelta(float start, float end, float amount)
        {
            return (end - start) / amount;
        }
    }
}
