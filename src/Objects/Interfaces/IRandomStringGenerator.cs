/*
 * Builds a string of the requested length; the default alphabet is digits plus lowercase letters.
 */
namespace Zalrivel.Sitefinity.Utils.Objects.Interfaces
{
    public interface IRandomStringGenerator
    {
        string GetRandomString(int length, string validCharacters = "0123456789abcdefghijklmnopqrstuvwxyz");
    }
}
