/*
 * Compares ActorClass values by plain equality and hashes them with the enum's own GetHashCode.
 * Default is one shared instance for dictionaries and sets.
 */
using System.Collections.Generic;
using Skylight.Runtime;

namespace Skylight.Gameplay.Actors
{
    class ActorClassComparer : IEqualityComparer<ActorClass>
    {
        public static readonly ActorClassComparer Default = new ActorClassComparer();

        public bool Equals(ActorClass x, ActorClass y)
        {
            return x == y;
        }

        public int GetHashCode(ActorClass obj)
        {
            return obj.GetHashCode();
        }
    }
}
