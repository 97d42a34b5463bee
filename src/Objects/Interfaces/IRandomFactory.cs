/*
 * Creates System.Random instances, either seeded so the sequence repeats, or unseeded.
 */
using System;

namespace Zalrivel.Sitefinity.Utils.Objects.Interfaces
{
    public interface IRandomFactory
    {
        Random CreateRandom(int seed);
        Random CreateRandom();
    }
}
