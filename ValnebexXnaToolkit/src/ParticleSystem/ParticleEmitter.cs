using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Valnebex.Xna.Extensions;
using Valnebex.Xna.Toolkit.Utilities;

namespace Valnebex.Xna.Toolkit.ParticleSystem
{
    /// <summary>
    /// Emits particles over time.
    /// </summary>
    public class ParticleEmitter
    {
        /// <summary>
        /// Represents a method that accepts a particle, performs some work and then returns it.
        /// </summary>
        /// <param name="p">When the <see cref="Action"/> returns, contains the procesed <see cref="Particle"/>.</param>
        public delegate void Action(ref Particle p);

        /* Private Fields
           ---------------------------------------------------------------------------------------------------------*/
        
        Random random;
        /// <summary>
        /// The pool owns particle storage; activeList holds the pool indices currently in use, in
        /// emission order.
        /// </summary>
        StructPool<Particle> pool;
        List<int> activeList;

        /// <summary>
        /// Fractional particles left over from the last emission, carried forward so low rates
        /// still emit over several frames.
        /// </summary>
        float emissionResidue;
        bool emitting;

        Vector2 position;
        Vector2 prevPosition;
        /// <summary>
        /// Zero by default, so Update never advances the age and emission runs until StopEmission
        /// is called.
        /// </summary>
        float emitterLifetime;
        float emitterAge;

        float emissionInterval;
        float minEmissionRadius;
        float maxEmissionRadius;

        /// <summary>
        /// Time accumulated toward the next burst; only used when emissionInterval is above zero.
        /// </summary>
        float intervalCounter;

        Vector2 force;

        Texture2D particleTexture;
        Rectangle particleRectangle;
        Vector2 particleOrigin;

        /* Properties
         * ----------------------------------------------------------------------------------------------------------*/

        #region Properties

        /// <summary>
        /// Gets a <see cref="IList{IParticleModifier}"/> containing the modifiers for this emitter.
        /// Modifiers will be used in the processing of all emitted particles.
        /// </summary>
        public IList<IParticleModifier> Modifiers => modifiers;

        /// <summary>
        /// Gets the capacity of this particle emitter
        /// </summary>
        public int Capacity => pool.Capacity;

        /// <summary>
        /// Gets the number of emit able particles the emitter can emit  without exceeding its <see cref="ParticleEmitter.Capacity"/>.
        /// </summary>
        public int AvailableCount => pool.AvailableCount;

        /// <summary>
        /// Gets the number of particles being currently emitted.
        /// </summary>
        public int ActiveCount => activeList.Count;

        /// <summary>
        /// Gets a value indicating whether the emitter is currently emitting particles.
        /// </summary>
        public bool IsEmitting => emitting;

        /// <summary>
        /// Gets or sets the emitter's source position.
        /// </summary>
        public Vector2 Position
        {
            get => position;
            // Setting both positions stops the next emission from spreading particles along a line
            // from the old position to the new one.
            set => position = prevPosition = value;
        }

        /// <summary>
        /// Gets or sets the emitter's total lifetime in seconds.
        /// </summary>
        public float EmitterLifetime
        {
            get => emitterLifetime;
            // Negative values clamp to zero.
            set => emitterLifetime = MathHelper.Clamp(value, 0, float.MaxValue);
        }

        /// <summary>
        /// Gets the emitter's current age.
        /// </summary>
        public float EmitterAge => emitterAge;

        /// <summary>
        /// Gets or sets the emitter's interval duration in seconds.
        /// An interval of <see cref="float.Zero"/> indicates that no interval is used.
        /// </summary>
        public float EmissionInterval
        {
            get => emissionInterval;
            // Negative values clamp to zero, which disables interval bursts.
            set => emissionInterval = MathHelper.Clamp(value, 0, float.MaxValue);
        }

        /// <summary>
        /// Gets or sets the total number of particles to emit every second.
        /// </summary>
        public int EmissionsPerSecond
        {
            get => emissionsPerSecond; 
            set
            {
                // Zero is allowed and makes the emitter release nothing, though Fired is still
                // raised.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }

                emissionsPerSecond = value;
            }
        }

        /// <summary>
        /// Gets or sets the minimum distance at which to emit particles around the emitter's <see cref="ParticleEmitter.Position"/>.
        /// </summary>
        public float MinEmissionRadius
        {
            get => minEmissionRadius;
            // Nothing keeps this below MaxEmissionRadius; both are passed straight to
            // RandomBetween.
            set => minEmissionRadius = MathHelper.Clamp(value, 0, float.MaxValue);
        }

        /// <summary>
        /// Gets or sets the maximum distance at which to emit particles around the emitter's <see cref="ParticleEmitter.Position"/>.
        /// </summary>
        public float MaxEmissionRadius
        {
            get => maxEmissionRadius;
            set => maxEmissionRadius = MathHelper.Clamp(value, 0, float.MaxValue);
        }

        /// <summary>
        /// Gets or sets the direction and strength of the wind force to be applied to all emitted particles.
        /// </summary>
        public Vector2 Force
        {
            get => force; 
            set => force = value;
        }      

        /// <summary>
        /// Gets or sets the <see cref="Texture2D"/> containing all particles in this emitter.
        /// </summary>
        public Texture2D ParticleTexture
        {
            get => particleTexture;
            set => particleTexture = value;
        }

        /// <summary>
        /// Gets or sets the <see cref="Rectangle"/> containing the source texture used to draw the particles.
        /// </summary>
        public Rectangle ParticleRectangle
        {
            get => particleRectangle;
            set => particleRectangle = value;
        }

        /// <summary>
        /// Gets or sets the <see cref="Vector2"/> representing the central point of the source texture used to draw the particles.
        /// </summary>
        public Vector2 ParticleOrigin
        {
            get => particleOrigin;
            set => particleOrigin = value;
        }

        /// <summary>
        /// Gets the <see cref="EmissionParameters"/> instance for this emitter.
        /// </summary>
        public EmissionParameters EmissionParameters => parameters;

        #endregion Properties

        /* Events
         *-----------------------------------------------------------------------------------------------------------*/

        #region Events

        public event EventHandler Fired;

        #endregion Events

        /* Fields
         *-----------------------------------------------------------------------------------------------------------*/

        #region Fields

        private List<IParticleModifier> modifiers = new List<IParticleModifier>();
        /// <summary>
        /// Defaults to one particle per second.
        /// </summary>
        private int emissionsPerSecond = 1;
        private EmissionParameters parameters = new EmissionParameters();

        #endregion Fields

        /* Constructor
         *-----------------------------------------------------------------------------------------------------------*/

        #region Constructor

        /// <summary>
        /// Initialzes a new instance of <see cref="ParticleEmitter"/>.
        /// </summary>
        /// <param name="howManyParticles">The number of particles initially contained in the <see cref="ParticleEmitter"/>.</param>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="howManyParticles"/> is negative.</exception>
        public ParticleEmitter(int howManyParticles)
        {
            // Zero is allowed; such an emitter never has a particle available.
            if (howManyParticles < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(howManyParticles));
            }

            random = new Random();
            pool = new StructPool<Particle>(howManyParticles);
            // Sized to the pool so adding indices never grows the list.
            activeList = new List<int>(howManyParticles);

            emitting = false;
        }

        #endregion Constructor

        /* Methods
         *-----------------------------------------------------------------------------------------------------------*/

        #region Public Methods

        /// <summary>
        /// Sets the <see cref="ParticleEmitter"/> source texture, texture rectangle and texture draw origin. 
        /// </summary>
        /// <param name="texture">The source <see cref="Texture2D"/> containing all particles for this emitter.</param>
        /// <param name="sourceRectangle">The <see cref="Rectangle"/> containing the source texture used to draw the particles.</param>
        /// <param name="origin">The <see cref="Vector2"/> representing the central point of the texture used to draw the particles. </param>
        public void SetParticleTexture(Texture2D texture, Rectangle? sourceRectangle = null, Vector2? origin = null)
        {
            particleTexture = texture;

            // An explicit rectangle wins; with neither a rectangle nor a texture the previous
            // rectangle is kept.
            if (sourceRectangle != null ) 
            {
                particleRectangle = sourceRectangle.Value;
            }
            else if (texture != null)
            {
                particleRectangle = new Rectangle(0, 0, texture.Width, texture.Height);
            }

            if (origin != null)
            {
                particleOrigin = origin.Value;
            }
            else
            {
                // Integer division, so a 5x7 rectangle gives an origin of (2, 3).
                particleOrigin = new Vector2(particleRectangle.Width / 2, particleRectangle.Height / 2);
            }
        }

        /// <summary>
        /// Starts the emission of particles.
        /// </summary>
        public void StartEmission()
        {
            emitting = true;
            emitterAge = 0;
            intervalCounter = 0;
        }

        /// <summary>
        /// Stops the emission of particles.
        /// </summary>
        public void StopEmission()
        {
            emitting = false;
            // Pushing the age past the lifetime keeps Update from advancing the timer or stopping
            // again.
            emitterAge = emitterLifetime + 99;// "stopped" value
            intervalCounter = 0;
        }

        /// <summary>
        /// Kills all particles currently being emitted.
        /// </summary>
        public void KillAllParticles() 
        {
            // Both are cleared together so no index stays in activeList after its pool slot is
            // freed.
            activeList.Clear();
            pool.Clear();
        }

        /// <summary>
        /// Moves the emitter to the specified center point.
        /// </summary>
        /// <param name="position">A <see cref="Vector2"/> representing the new desired emitting position.</param>
        public void MoveTo(Vector2 position)
        {
            // Unlike the Position setter, prevPosition is left alone so the next emission spreads
            // particles between the old and new positions.
            this.position = position;
        }

        /// <summary>
        /// Emits a single burst of random particles at the current emitter position.
        /// </summary>
        /// <param name="dt">The delta time (usually the game's update <see cref="GameTime.ElapsedGameTime"/>) in seconds. </param>
        public void Fire(float dt)
        {
            // Goes through the same interval gate and rate as timed emission, so a burst can emit
            // nothing.
            AddParticles(dt, null);
        }

        /// <summary>
        /// Emits a single burst of random particles at the specified position.
        /// </summary>
        /// <param name="dt">The delta time (usually the game's update <see cref="GameTime.ElapsedGameTime"/>) in seconds. </param>
        /// <param name="position">The point at which to emit the particles.</param>
        public void FireAt(float dt, Vector2 position)
        {
            AddParticles(dt, position);
        }

        /// <summary>
        /// Updates the emitter and all its emitted particles.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;            

            // Update Emitter Timers
            //------------------------------------------------------
            if (emitterAge < emitterLifetime)
            {
                // Only runs while the age is below the lifetime, so a zero lifetime never stops
                // emission by itself.
                emitterAge += dt;

                if (emitterAge > emitterLifetime)
                {
                    StopEmission();
                }
            }

            // update active particles and do other stuff here

            new List<int>(activeList).ForEach(index =>
            {
                pool.DoAction(index, (ref Particle p) =>
                {
                    UpdateParticle(dt, ref p);

                    // Modifiers see the particle only after the emitter has moved it this frame.
                    if (p.IsActive)
                    {   
                        for (int i = 0; i < modifiers.Count; i++)
                        {
                            modifiers[i].ProcessActiveParticle(this, dt, ref p);
                        }
                    }
                    else
                    {                        
                        // execute modifier for each removed particle
                        for (int i = 0; i < modifiers.Count; i++)
                        {
                            modifiers[i].ProcessRemovedParticle(this, dt, ref p);
                        }

                        // The pool slot is returned and the index dropped in the same step so the
                        // two never disagree.
                        pool.Return(index);
                        activeList.Remove(index);
                    }
                });
            });

            // emit new particles
            //----------------------------
            if (emitting)
            {
                // New particles are added after the update pass, so they are not aged on the frame
                // they appear.
                AddParticles(dt, null);
            }

            // Read by InitializeParticle to spread the next frame's particles between the old and
            // new positions.
            prevPosition = Position;
        }

        /// <summary>
        /// Performs the specified <see cref="Action"/> on all particles currently in the emitter.
        /// </summary>
        /// <param name="action">The action to perform on the <see cref="Particle"/> instances.</param>
        public void DoAction(Action action)
        {           
            // Adapts the public delegate to the pool's delegate type.
            Utilities.StructPool<Particle>.Action poolAction = (ref Particle p) => action.Invoke(ref p);

            activeList.ForEach(index => pool.DoAction(index, poolAction));
        }

        #endregion Public Methods

        #region Private Methods

        private void AddParticles(float dt, Vector2? origin)
        {
            /* EMISSION PER INTERVAL
             * Examples: 
             * A) emissionsPerSecond = 20, interval = 1f - out between bursts: 20 * 1f = 20, emits a total of 20 particles per burst.
             * B) emissionsPerSecond = 20, interval = 0.5f - out between bursts: 20 * 0.5f = 10, emits a total of 10 particles per burst.
             * C) emissionsPerSecond = 10, interval = 2f - out between bursts : 10 * 2f = 20, emits a total of 20 particles per burst.
             * D) emissionsPerSecond = 10, no interval -  emits 1 particle every dt, where dt is the time between the last and the current Update;
             */

            if (emissionInterval > 0)
            {
                // With an interval, particles come out only in bursts once the counter passes the
                // interval; time beyond it is dropped.
                intervalCounter += dt;

                if (intervalCounter > emissionInterval)
                {
                    intervalCounter = 0;
                }
                else
                {
                    return;
                }
            }

            // FireAt moves the emitter and resets prevPosition, so these particles start at the
            // given point with no spread.
            if (origin != null)
            {
                position.X = prevPosition.X = origin.Value.X;
                position.Y = prevPosition.Y = origin.Value.Y;
            }

            // At 10 per second and dt 0.016 this gives 0.16, so nothing is emitted until about the
            // seventh frame. A burst emits what its whole interval would (examples A to C).
            float dtEmitPS = (EmissionsPerSecond * (emissionInterval > 0 ? emissionInterval : dt)) + emissionResidue;

            int howManyToEmit = (int)dtEmitPS;
            emissionResidue = dtEmitPS - howManyToEmit;

            // Particles beyond the free pool slots are dropped, not queued; the residue was
            // already reduced.
            howManyToEmit = Math.Min(howManyToEmit, pool.AvailableCount);            

            while (howManyToEmit-- > 0)
            {
                int index = pool.Get();

                pool.DoAction(index, (ref Particle p) => 
                {
                    // Each particle keeps its own pool index.
                    p.id = index;
                    InitializeParticle(ref p);

                    // execute modifier for each added particle
                    for (int i = 0; i < modifiers.Count; i++)
                    {
                        modifiers[i].ProcessAddedParticle(this, dt, ref p);
                    }

                    // Added inside the pool action, after the modifiers have run.
                    activeList.Add(index);
                });
            }

            // Raised on every call that passes the interval gate, even when no particle was
            // emitted.
            OnFired(EventArgs.Empty);
        }

        /// <summary>
        /// Initializes the specified <see cref="Particle"/> instance. 
        /// </summary>
        protected virtual void InitializeParticle(ref Particle p)
        {
            // direction
            Vector2 offset;
            Vector2 orientation;
            GenerateParticleOffsetAndOrientation(out offset, out orientation);

            float lifetime = (float)random.RandomBetween(parameters.MinLifetime, parameters.MaxLifetime);

            p.Lifetime = lifetime;
            p.Age = 0f;
            p.Acceleration = Vector2.Zero;

            // position
            p.Position.X = prevPosition.X + (Position.X - prevPosition.X) * (float)random.NextDouble();
            // A random point between the old and new emitter positions, so a moving emitter leaves
            // a continuous trail.
            p.Position.Y = prevPosition.Y + (Position.Y - prevPosition.Y) * (float)random.NextDouble();

            p.Position.X += offset.X;
            p.Position.Y += offset.Y;

            // Any direction on the full circle, at a radius from the emission ring.
            Vector2 radial = VectorHelper.CreateFromAngle((float)random.RandomBetween(-Math.PI, Math.PI));
            float radius = (float)random.RandomBetween(minEmissionRadius, maxEmissionRadius);

            p.Position.X += radial.X * radius;
            p.Position.Y += radial.Y * radius;

            // velocity

            float speed = (float)random.RandomBetween(parameters.MinInitialSpeed, parameters.MaxInitialSpeed);
            p.Velocity.X = orientation.X * speed;
            p.Velocity.Y = orientation.Y * speed;

            // acceleration            

            p.RadialAcceleration = (float)random.RandomBetween(parameters.MinRadialAcceleration, parameters.MaxRadialAcceleration);

            p.SpiralAcceleration = (float)random.RandomBetween(parameters.MinSpiralAcceleration, parameters.MaxSpiralAcceleration);

            // scale

            p.Scale = GetRandomVariationValue(parameters.ScaleStart, parameters.ScaleEnd, parameters.ScaleVariation);
            // Change per second so the scale reaches ScaleEnd at the end of the lifetime; a zero
            // lifetime makes this divide by zero.
            p.ScaleDelta = GetDelta(p.Scale, parameters.ScaleEnd, lifetime);

            // rotation

            p.Rotation = GetRandomVariationValue(parameters.RotationStart, parameters.RotationEnd, parameters.RotationVariation);
            p.RotationDelta = GetDelta(p.Rotation, parameters.RotationEnd, lifetime);

            // tint

            p.Tint.X = GetRandomVariationValue(parameters.TintStart.X, parameters.TintEnd.X, parameters.TintVariation);
            p.Tint.Y = GetRandomVariationValue(parameters.TintStart.Y, parameters.TintEnd.Y, parameters.TintVariation);
            p.Tint.Z = GetRandomVariationValue(parameters.TintStart.Z, parameters.TintEnd.Z, parameters.TintVariation);
            // Alpha uses AlphaVariation; the colour channels share TintVariation.
            p.Tint.W = GetRandomVariationValue(parameters.TintStart.W, parameters.TintEnd.W, parameters.AlphaVariation);

            p.TintDelta.X = GetDelta(p.Tint.X, parameters.TintEnd.X, lifetime);
            p.TintDelta.Y = GetDelta(p.Tint.Y, parameters.TintEnd.Y, lifetime);
            p.TintDelta.Z = GetDelta(p.Tint.Z, parameters.TintEnd.Z, lifetime);
            p.TintDelta.W = GetDelta(p.Tint.W, parameters.TintEnd.W, lifetime);

        }

        /// <summary>
        /// Generates a random particle offset and orientation based on the emitter's<see cref="EmissionParameters"/>.
        /// </summary>
        protected virtual void GenerateParticleOffsetAndOrientation(out Vector2 offset, out Vector2 orientation)
        {
            // Centres the spread on the direction: a spread of 1 gives an offset from -0.5 to 0.5.
            float nextAngle = (float)random.RandomBetween(0, parameters.SpreadAngle) - (parameters.SpreadAngle * 0.5f);
            // Subtracting PiOver2 makes a DirectionAngle of zero point up on screen, given the
            // y-down screen space.
            float angle = (parameters.DirectionAngle - MathHelper.PiOver2) + nextAngle;

            // each particle needs to have its own starting position
            offset.X = (float)random.RandomBetween(-2, 2);
            offset.Y = (float)random.RandomBetween(-2, 2);
            
            orientation = VectorHelper.CreateFromAngle(angle);
        }

        /// <summary>
        /// Updates the specified <see cref="Particle"/> instance.
        /// </summary>
        protected virtual void UpdateParticle(float dt, ref Particle p)
        {
            p.Age += dt;

            var radial = new Vector2(p.Position.X - Position.X, p.Position.Y - Position.Y);
            // A particle exactly on the emitter position gives a zero vector here, and normalising
            // it gives NaN.
            radial.Normalize();
            var tangential = radial;

            radial.X *= p.RadialAcceleration;
            radial.Y *= p.RadialAcceleration;

            // Rotates the unit radial by 90 degrees to get the tangent used for spiral motion.
            float x = tangential.X;
            tangential.X = -tangential.Y;
            tangential.Y = x;
            
            tangential.X *= p.SpiralAcceleration;
            tangential.Y *= p.SpiralAcceleration;

            p.Acceleration.X += (radial.X + tangential.X);
            p.Acceleration.Y += (radial.Y + tangential.Y);
            p.Acceleration.X += force.X;
            p.Acceleration.Y += force.Y;

            // Velocity is updated before position, so the new acceleration counts in the same
            // frame.
            p.Velocity.X += p.Acceleration.X * dt;
            p.Velocity.Y += p.Acceleration.Y * dt;

            p.Position.X += p.Velocity.X * dt;
            p.Position.Y += p.Velocity.Y * dt;

            // Acceleration is rebuilt each frame from the radial, spiral and wind terms.
            p.Acceleration = Vector2.Zero;

            p.Scale += p.ScaleDelta * dt;
            p.Rotation += p.RotationDelta * dt;

            p.Tint.X += p.TintDelta.X * dt;
            p.Tint.Y += p.TintDelta.Y * dt;
            p.Tint.Z += p.TintDelta.Z * dt;
            p.Tint.W += p.TintDelta.W * dt;
        }

        /// <summary>
        /// Raises the <see cref="ParticleEmitter.Fired"/> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> representing the event.</param>
        protected virtual void OnFired(EventArgs e)
        {
            Fired?.Invoke(this, e);
        }

        /// <summary>
        /// Generates a randmon <see cref="float"/> value based on the specified range and factor.
        /// </summary>
        /// <param name="start">The start value.</param>
        /// <param name="end">The end value.</param>
        /// <param name="variation">The variation to be applied to the start/end.</param>
        protected float GetRandomVariationValue(float start, float end, float variation)
        {
            // The variation scales how far toward the end value the start may go: start 1, end 3,
            // variation 0.5 gives a value between 1 and 2.
            return (float)random.RandomBetween(start, start + ((end - start) * variation));
        }

        /// <summary>
        /// Finds the difference between a start and an end value, and divides it by an amount.
        /// </summary>
        /// <param name="start">The start value.</param>
        /// <param name="end">The end value.</param>
        /// <param name="amount">The amount to divide the delta by.</param>
        protected static float GetDelta(float start, float end, float amount)
        {
            // amount is the lifetime in seconds; a zero lifetime gives infinity or NaN.
            return (end - start) / amount;
        }

        #endregion Private Methods
    }
}
