/*
 * An enemy that runs the base Enemy update, then plays the mine-hit sound whenever CheckHitTorino
 * reports contact with the player.
 */
using Microsoft.Xna.Framework;
using Valnebex.Xna.Toolkit.Utilities;
using Skylight.Audio;
using Skylight.Runtime;

namespace Skylight.Gameplay.Actors
{
    class Toge : Enemy
    {
        public Toge()
            : base(ActorClass.Toge)
        {
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (CheckHitTorino())
            {
                Singleton<AudioPlayer>.Instance.Play(SoundEffect.HitMine);
            }
        }
    }
}
