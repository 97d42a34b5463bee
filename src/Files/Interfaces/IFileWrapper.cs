/*
 * Declares an interface whose members share names and parameter lists with the static
 * System.IO.File methods for reading, testing, creating, opening, moving, copying and deleting
 * files. Callers can then receive file access as an injected dependency rather than calling File
 * directly.
 */
using System.IO;
using System.Security.AccessControl;

namespace Zalrivel.Sitefinity.Utils.Files.Interfaces
{
    /// <summary>
    /// The attribute carries only a message, so every reference to this interface is flagged with a
    /// warning, not a build error.
    /// </summary>
    [System.Obsolete("Use .net Directory class instead")]
    public interface IFileWrapper
    {
        string ReadAllText(string path);
        bool Exists(string path);
        FileStream Create(string path);
        FileStream Create(string path, int bufferSize);
        FileStream Create(string path, int bufferSize, FileOptions options);
        FileStream Create(string path, int bufferSize, FileOptions options, FileSecurity fileSecurity);
        void Move(string sourceFileName, string destFileName);
        FileStream Open(string path, FileMode mode, FileAccess access, FileShare share);
        FileStream Open(string path, FileMode mode);
        FileStream Open(string path, FileMode mode, FileAccess access);
        FileStream OpenRead(string path);
        StreamReader OpenText(string path);
        FileStream OpenWrite(string path);
        void Copy(string sourceFileName, string destFileName);
        void Copy(string sourceFileName, string destFileName, bool overwrite);
        void Delete(string path);
    }
}
