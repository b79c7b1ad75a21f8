using Skylight.Runtime;

namespace Skylight.Gameplay.Actors
{
    /// <summary>
    /// Collected like <see cref="Star100"/>; only its class, and so its score, differs.
    /// </summary>
    class Star300 : Star100
    {
        public Star300()
            : base(ActorClass.Star300)
        {
        }
    }
}
