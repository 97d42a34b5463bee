/*
 * Contract for building and verifying password hashes and for recognising a string as a hash.
 */
namespace Zalrivel.Sitefinity.Utils.Encryption.Interfaces
{
    public interface IPasswordHasher
    {
        string BuildHash(string password);
        bool IsHash(string testValue);
        bool VerifyHash(string password, string hash);
        string GetMarker();
    }
}
