/*
 * Builds a zip archive in two steps: AddFile records files under an archive folder, and Save or
 * GetBytes writes every recorded file through ZipOutputStream. Contents passed as a stream are
 * first copied into a private in-memory file system, so they can be read back when the archive is
 * written. Recorded files are never cleared, so each later Save writes the same entries again.
 * ZipFiles and Extract work on disk through FastZip and do not use the recorded files.
 */
namespace Tallerel.IO
{
    using System;
    using System.Collections.Generic;
    using Tallerel.Collections;
    using ICSharpCode.SharpZipLib.Zip;
    using System.Text;
    using System.IO;

    public class ZipFile : IFileArchive
    {
        private readonly MultiValueDictionary<string, FilePath> _folderToFilePaths = new MultiValueDictionary<string, FilePath>();

        /// <summary>
        /// Contains the files that needs to be added to the zip, but first need to be written to the stream.
        /// </summary>
        private readonly InMemoryFileSystemProvider _inMemoryFiles = new InMemoryFileSystemProvider();

        /// <summary>
        /// DefaultCodePage is a static SharpZipLib setting, so entry names are encoded as UTF-8 for
        /// all zip work in the process, not only in this class.
        /// </summary>
        static ZipFile()
        {
            ZipConstants.DefaultCodePage = Encoding.UTF8.CodePage;
        }

        public void ZipFiles(string zipFileName, string sourceDirectory)
        {
            ZipFiles(zipFileName, sourceDirectory, null);
        }

        public void ZipFiles(string zipFileName, string sourceDirectory, string excludeFilterPattern)
        {
            // The regex matches only names that do not contain the zip file's name, so the archive
            // is not packed into itself. In the filter, a leading "-" marks an exclusion. For zip
            // "out.zip" and exclude "\.tmp$", the filter is "^((?!out\.zip).)*$;-\.tmp$".
            var fileFilterPattern = "^((?!" + System.Text.RegularExpressions.Regex.Escape(zipFileName) + ").)*$";
            if (!String.IsNullOrEmpty(excludeFilterPattern))
            {
                fileFilterPattern += ";-" + excludeFilterPattern;
            }

            var entryFactory = new ZipEntryFactory {IsUnicodeText = true};
            var fastZip = new FastZip { EntryFactory = entryFactory };

            // The archive is written inside sourceDirectory, with subdirectories included, joined
            // by a Windows backslash.
            fastZip.CreateZip(sourceDirectory + "\\" + zipFileName, sourceDirectory, true, fileFilterPattern);
        }

        /// <summary>
        /// Add a file to the zip without an extra sub folder.
        /// </summary>
        public void AddFile(FilePath file)
        {
            AddFile(file, string.Empty);
        }

        public void AddFile(FilePath file, string folder)
        {
            // Existence is checked only here. The file is not opened until the archive is written.
            if (!file.Exists)
            {
                throw new ArgumentException("The file to add doesn't exist");
            }
            _folderToFilePaths.Add(folder, file);
        }

        /// <summary>
        /// The stream is read from its current position to its end and is not disposed. Only the
        /// file name is kept in the archive entry, under folder.
        /// </summary>
        public void AddFile(FilePath file, string folder, Stream contents)
        {
            string directoryPath = Path.GetDirectoryName(file.Path);
            var inMemoryDir = new DirectoryPath(_inMemoryFiles, directoryPath);
            if (!inMemoryDir.Exists)
            {
                inMemoryDir.Create();
            }
            FilePath newInMemoryFile = inMemoryDir.GetFile(Path.GetFileName(file));
            using (Stream write = newInMemoryFile.OpenWrite(true))
            {
                contents.CopyTo(write);
            }

            _folderToFilePaths.Add(folder, newInMemoryFile);
        }

        /// <summary>
        /// Disposing the ZipOutputStream also closes the stream it wraps, since it owns that stream
        /// by default. So each Save overload closes the stream it writes to.
        /// </summary>
        public void Save(string fileName) => Save(global::System.IO.File.Create(fileName));

        public void Save(FilePath file) => Save(file.OpenWrite());

        public void Save(Stream fileStream) => WriteToStream(fileStream);

        public byte[] GetBytes()
        {
            using (var stream = new MemoryStream())
            {
                WriteToStream(stream);
                stream.Flush();
                // MemoryStream.ToArray still returns the data after the zip stream has closed it.
                return stream.ToArray();
            }
        }

        public void Extract(string archiveFilePath, string targetDirectory)
        {
            var fastZip = new FastZip();
            // An empty filter extracts every entry.
            var fileFilter = "";
            fastZip.ExtractZip(archiveFilePath, targetDirectory, fileFilter);
        }

        private void WriteToStream(Stream stream)
        {
            using (var zipStream = new ZipOutputStream(stream))
            {
                zipStream.SetBestSpeedCompressionLevel();
                foreach (var folder in _folderToFilePaths.Keys)
                {
                    zipStream.AddFilesToFolder(folder, _folderToFilePaths[folder]);
                }

                // Finish writes the zip's central directory, and without it the archive cannot be
                // read.
                zipStream.Finish();
            }
        }
    }
}
