/*
 * Declares an interface whose members share names and parameter lists with the static
 * System.IO.Path helpers, and an obsolete attribute flags each use with a warning.
 */
namespace Zalrivel.Sitefinity.Utils.Files.Interfaces
{
    [System.Obsolete("Use .net Path class instead")]
    public interface IPathWrapper
    {
        string ChangeExtension(string path, string extension);
        string Combine(string path1, string path2, string path3);
        string Combine(string path1, string path2);
        string Combine(string path1, string path2, string path3, string path4);
        /// <summary>
        /// The params overload takes any number of segments. Calls with two, three or four
        /// arguments bind to the fixed overloads above, so no array is built at those call sites.
        /// </summary>
        string Combine(params string[] paths);
        string GetDirectoryName(string path);
        string GetExtension(string path);
        string GetFileName(string path);
        string GetFileNameWithoutExtension(string path);
        string GetFullPath(string path);
        char[] GetInvalidFileNameChars();
        char[] GetInvalidPathChars();
        string GetPathRoot(string path);
        string GetRandomFileName();
        string GetTempFileName();
        string GetTempPath();
        bool HasExtension(string path);
        bool IsPathRooted(string path);
    }
}
