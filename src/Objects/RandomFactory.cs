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
            // Seeded from the tick count, so Random objects created within the same tick produce
            // the same sequence.
            return CreateRandom(Environment.TickCount);
        }
    }
}
