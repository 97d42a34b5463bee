/*
 * Declares an interface whose members share names and parameter lists with
 * System.IO.Compression.ZipFile: building archives from directories, extracting them, and opening
 * them. Optional compression level, base-directory and entry-name encoding arguments appear in the
 * longer overloads.
 */
using System.IO.Compression;
using System.Text;

namespace Zalrivel.Sitefinity.Utils.Files.Interfaces
{
    [System.Obsolete("Use System.IO.Compression.ZipFile class instead")]
    public interface IZipFileWrapper
    {
        void CreateFromDirectory(string sourceDirectoryName, string destinationArchiveFileName);
        void CreateFromDirectory(string sourceDirectoryName, string destinationArchiveFileName, CompressionLevel compressionLevel, bool includeBaseDirectory);
        void CreateFromDirectory(string sourceDirectoryName, string destinationArchiveFileName, CompressionLevel compressionLevel, bool includeBaseDirectory, Encoding entryNameEncoding);
        void ExtractToDirectory(string sourceArchiveFileName, string destinationDirectoryName);
        void ExtractToDirectory(string sourceArchiveFileName, string destinationDirectoryName, Encoding entryNameEncoding);
        /// <summary>
        /// The returned ZipArchive is disposable and should be disposed by the caller; in Create or
        /// Update mode the archive is only finalised on disposal.
        /// </summary>
        ZipArchive Open(string archiveFileName, ZipArchiveMode mode);
        ZipArchive Open(string archiveFileName, ZipArchiveMode mode, Encoding entryNameEncoding);
        ZipArchive OpenRead(string archiveFileName);
    }
}
