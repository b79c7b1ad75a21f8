/*
 * A stationary enemy that checks every frame whether the player touches it. It plays its hit sound
 * when CheckHitTorino reports a hit.
 */
using Valnebex.Xna.Toolkit.SpriteTool;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Valnebex.Xna.Extensions;
using Valnebex.Xna.Toolkit.Utilities;
using Skylight.Runtime;
using Skylight.Audio;

namespace Skylight.Gameplay.Actors
{
    class DarkHole : Enemy
    {
        public DarkHole()
            : base(ActorClass.DarkHole)
        { }

        /// <inheritdoc />
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (CheckHitTorino())
            {
                AudioPlayer.Instance.Play(SoundEffect.HitDarkHole);
            }
        }
    }
}
