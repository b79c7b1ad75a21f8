/*
 * Each frame while active, the star tests whether Torino touches it; on a touch it passes itself
 * to Torino.Hit, which scores it by its class, then goes inactive and plays a coin sound.
 */
using Microsoft.Xna.Framework;
using Valnebex.Xna.Toolkit.Utilities;
using Skylight.Audio;
using Skylight.Runtime;

namespace Skylight.Gameplay.Actors
{
    /// <summary>
    /// A star collected on touch, as an egg is; Torino.Hit scores it by its class.
    /// </summary>
    class Star100 : Actor
    {
        public Star100()
            : this(ActorClass.Star100)
        {
        }

        /// <summary>
        /// Star300 passes its own class here, so Torino.Hit gives it a different score.
        /// </summary>
        protected Star100(ActorClass actorClass)
            : base(actorClass)
        {
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (!IsActive)
            {
                return;
            }

            Torino torino = ActorManager.Torino;
            if (TestCollision(torino))
            {
                torino.Hit(this);
                // The IsActive check above then skips it, so one star cannot score twice.
                IsActive = false;
                Singleton<AudioPlayer>.Instance.Play(SoundEffect.Coin);
            }
        }
    }
}
