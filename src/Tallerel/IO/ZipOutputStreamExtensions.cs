/*
 * Writes directory and file entries into an open ZipOutputStream. Files that cannot be opened or
 * written are logged and skipped rather than ending the archive. A single static ZipEntryFactory
 * creates every entry.
 */
namespace Tallerel.IO
{
    using System.IO;
    using ICSharpCode.SharpZipLib.Zip;
    using ICSharpCode.SharpZipLib.Zip.Compression;

    internal static class ZipOutputStreamExtensions
    {
        private static readonly ZipEntryFactory ZipEntryFactory = new ZipEntryFactory();

        public static void SetBestSpeedCompressionLevel(this ZipOutputStream zipStream)
        {
            zipStream.SetLevel(Deflater.BEST_SPEED);
        }

        public static void AddFilesToFolder(this ZipOutputStream zipStream, string folder, System.Collections.Generic.IEnumerable<FilePath> files)
        {
            // The empty string means the archive root, which needs no directory entry.
            if (folder != "")
            {
                var folderEntry = ZipEntryFactory.MakeDirectoryEntry(folder);
                zipStream.PutNextEntry(folderEntry);
            }

            foreach (var file in files)
            {
                Stream fileStream = null;
                try
                {
                    // Only an IOException while opening is caught here. Any other exception from
                    // OpenRead leaves the method.
                    fileStream = file.OpenRead();
                    // AddFile catches every exception itself, so a failure while copying one file
                    // does not stop the remaining files.
                    AddFile(zipStream, folder, file.Path, fileStream);
                }
                catch (IOException e)
                {
                    Log.Error(ApplicationLogEvents.UnableToAddFileToZipFolder, "Error occured while trying to open file. The file is ignored and will not be part of zipped output file.", new{ FilePath = file.Path }, e);
                }
                finally
                {
                    if (fileStream != null)
                    {
                        fileStream.Dispose();
                    }
                }
            }
        }

        private static void AddFile(this ZipOutputStream zipStream, string folder, string fileFullName, Stream fileStream)
        {
            var fileName = Path.GetFileName(fileFullName);
            
            // For folder "docs" and "C:\tmp\a.txt", the entry name is "docs\a.txt". With folder
            // "", it is "a.txt".
            var fileEntryName = (folder != "") ? folder + "\\" + fileName : fileName;
            var entry = ZipEntryFactory.MakeFileEntry(fileEntryName);

            try
            {
                // The whole file is read into memory before the entry is started, so a failed read
                // adds no entry.
                byte[] buffer = new byte[fileStream.Length];
                fileStream.Read(buffer, 0, buffer.Length);
                zipStream.PutNextEntry(entry);
                zipStream.Write(buffer, 0, buffer.Length);
            }
            catch (System.Exception e)
            {
                // The failure is logged and swallowed, and the caller continues with the next
                // file.
                Log.Error(ApplicationLogEvents.UnableToAddFileToZipArchive, "Cannot add file to zip archive", new{FileFullName = fileFullName}, e);
            }
        }
    }
}
