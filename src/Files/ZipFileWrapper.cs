/*
 * Obsolete instance wrapper whose methods each forward unchanged to the matching static
 * System.IO.Compression.ZipFile method, so zip work can be reached through an injected interface.
 */
using System.IO.Compression;
using System.Text;
using Zalrivel.Sitefinity.Utils.Files.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Files
{
    [System.Obsolete("Use System.IO.Compression.ZipFile class instead")]
    public class ZipFileWrapper : IZipFileWrapper
    {
        public void CreateFromDirectory(string sourceDirectoryName, string destinationArchiveFileName)
        {
            // ZipFile throws IOException if the destination archive already exists.
            ZipFile.CreateFromDirectory(sourceDirectoryName, destinationArchiveFileName);
        }

        public void CreateFromDirectory(
            string sourceDirectoryName,
            string destinationArchiveFileName,
            CompressionLevel compressionLevel,
            bool includeBaseDirectory)
        {
            // With includeBaseDirectory true, entries are stored under the source folder's name.
            // With false, they start from the folder's contents.
            ZipFile.CreateFromDirectory(sourceDirectoryName, destinationArchiveFileName, compressionLevel, includeBaseDirectory);
        }

        public void CreateFromDirectory(
            string sourceDirectoryName,
            string destinationArchiveFileName,
            CompressionLevel compressionLevel,
            bool includeBaseDirectory,
            Encoding entryNameEncoding)
        {
            // entryNameEncoding sets the encoding used for entry names in the archive.
            ZipFile.CreateFromDirectory(
                sourceDirectoryName,
                destinationArchiveFileName,
                compressionLevel,
                includeBaseDirectory,
                entryNameEncoding);
        }

        public void ExtractToDirectory(string sourceArchiveFileName, string destinationDirectoryName)
        {
            // Throws IOException if an extracted file would overwrite an existing one.
            ZipFile.ExtractToDirectory(sourceArchiveFileName, destinationDirectoryName);
        }

        public void ExtractToDirectory(string sourceArchiveFileName, string destinationDirectoryName, Encoding entryNameEncoding)
        {
            ZipFile.ExtractToDirectory(sourceArchiveFileName, destinationDirectoryName, entryNameEncoding);
        }

        public ZipArchive Open(string archiveFileName, ZipArchiveMode mode)
        {
            // The returned ZipArchive holds the file open until the caller disposes it.
            return ZipFile.Open(archiveFileName, mode);
        }

        public ZipArchive Open(string archiveFileName, ZipArchiveMode mode, Encoding entryNameEncoding)
        {
            return ZipFile.Open(archiveFileName, mode, entryNameEncoding);
        }

        public ZipArchive OpenRead(string archiveFileName)
        {
            // Equivalent to calling Open with ZipArchiveMode.Read.
            return ZipFile.OpenRead(archiveFileName);
        }
    }
}
