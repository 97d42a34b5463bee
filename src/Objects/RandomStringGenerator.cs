/*
 * Builds random strings of a set length by drawing each character with equal chance, repeats
 * allowed, from a string of valid characters. Each call uses a fresh Random from the injected
 * factory.
 */
using System;
using System.Linq;
using System.Text;
using Zalrivel.Sitefinity.Utils.Objects.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Objects
{
    public class RandomStringGenerator : IRandomStringGenerator
    {
        private readonly IRandomFactory _randomFactory;

        public RandomStringGenerator(IRandomFactory randomFactory)
        {
            if (randomFactory == null)
            {
                throw new ArgumentNullException("randomFactory");
            }

            _randomFactory = randomFactory;
        }

        public string GetRandomString(int length, string validCharacters = "0123456789abcdefghijklmnopqrstuvwxyz")
        {
            if (length <= 0)
            {
                throw new ArgumentException("length must be greater than 0");
            }

            // A string made only of whitespace is rejected too, so spaces can be drawn only when
            // other characters are also listed.
            if (string.IsNullOrWhiteSpace(validCharacters))
            {
                throw new ArgumentException("validCharacters must contain at least one character");
            }

            Random random = _randomFactory.CreateRandom();
            char[] chars = validCharacters.ToCharArray();
            int charsLength = chars.Length;

            // For example, length 4 with '01' gives one of 16 strings such as '0110'.
            var builder = new StringBuilder(length);
            for (int i = 0; i < length; i++)
            {
                // Each position in chars is equally likely, so a character listed twice in
                // validCharacters is drawn twice as often.
                builder.Append(chars[random.Next(charsLength)]);
            }

            return builder.ToString();
        }
    }
}
