using Zalrivel.Sitefinity.Utils.Objects.Interfaces;
using System;

namespace Zalrivel.Sitefinity.Utils.Objects
{
    public class RandomFactory : IRandomFactory
    {
        public Random CreateRandom(int seed)
        {
            return new Random(seed);
        }

        public Random CreateRandom()
        {
            // Seeded from a new Guid, so Random objects created within the same tick still produce
            // different sequences.
            return CreateRandom(Guid.NewGuid().GetHashCode());
        }
    }
}
