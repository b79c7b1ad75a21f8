using Microsoft.Xna.Framework;

namespace Valnebex.Xna.Toolkit.ParticleSystem
{
    /// <summary>
    /// An interface representing animation sequences that are applied to individual pixels.  This interface
    /// is implemented in the library by two concrete particle modifiers (speed and scale) and
    /// can also be implemented by library users for advanced behaviors not available in the
    /// concrete types.
    /// </summary>
    public interface IParticleModifier
    {
        /// <summary>
        /// Called when a particle is initialized.
        /// </summary>
        /// <param name="emitter">The parent emitter.</param>
        /// <param name="p">The particle that was initialized.</param>
        void ProcessAddedParticle(ParticleEmitter emitter, float dt, ref Particle p);

        /// <summary>
        /// Called once for each active particle.  Frequently called and should be
        /// optimized to run quickly.
        /// </summary>
        /// <param name="emitter">The parent emitter.</param>
        /// <param name="p">The updated particle.</param>
        void ProcessActiveParticle(ParticleEmitter emitter, float dt, ref Particle p);

        /// <summary>
        /// Called when a particle is retired due to either TTL or because the emitter is stopped.
        /// </summary>
        /// <param name="emitter">The parent emitter.</param>
        /// <param name="p">The particle that was retired.</param>
        void ProcessRemovedParticle(ParticleEmitter emitter, float dt, ref Particle p);
    }
}
