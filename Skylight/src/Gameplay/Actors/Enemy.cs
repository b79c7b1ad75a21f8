/*
 * Base for actors that hurt the player. Init reactivates the enemy at the origin. CheckHitTorino,
 * called by subclasses from their Update, passes a hit on to Torino.Hit.
 */
using Microsoft.Xna.Framework;
using Skylight.Runtime;
using Valnebex.Xna.Toolkit.Utilities;

namespace Skylight.Gameplay.Actors
{
    /// <summary>
    /// トリノが倒すべき <see cref="Actor"/> の基底クラスです。
    /// </summary>
    class Enemy : Actor
    {
        public Enemy(ActorClass actorClass)
            : base(actorClass)
        { }

        public override void Init()
        {
            base.Init();
            IsActive = true;
            // AddActor calls Init before returning, so a position set afterwards with SetFieldMap
            // is kept.
            position = Vector2.Zero;
        }

        /// <summary>
        /// この <see cref="Enemy"/> がトリノに当たったかどうかを判定し、<c>true</c> の場合はトリノにダメージを与えます。
        /// </summary>
        /// <returns>トリノに当たった場合は <c>true</c>、それ以外は <c>false</c>。</returns>
        public bool CheckHitTorino()
        {
            if (!IsActive) { return false; }
            var torino = ActorManager.Torino;
            // An immune player is never hit, and the check then returns false.
            if (!torino.IsImmune && TestCollision(torino))
            {
                torino.Hit(this);
                return true;
            }
            return false;
        }
    }
}
