/*
 * A collectible actor: each update it checks for contact with the player and, on a hit, plays the
 * one-up sound.
 */
using Microsoft.Xna.Framework;
using Valnebex.Xna.Toolkit.Utilities;
using Skylight.Audio;
using Skylight.Runtime;

namespace Skylight.Gameplay.Actors
{
    class Egg : Actor
    {
        public Egg()
            : base(ActorClass.Egg)
        {
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (CheckHitTorino())
            {
                Singleton<AudioPlayer>.Instance.Play(SoundEffect.OneUp);
            }
        }

        /// <summary>
        /// Hits at most once: an inactive egg returns false, and a hit passes this egg to
        /// Torino.Hit and then deactivates it.
        /// </summary>
        protected bool CheckHitTorino()
        {
            if (!IsActive)
            {
                return false;
            }

            Torino torino = ActorManager.Torino;

            if (TestCollision(torino))
            {
                torino.Hit(this);
                IsActive = false;
                return true;
            }
            return false;
        }
    }
}
