using System.IO;

namespace Tallerel.IO
{
    /// <summary>
    /// A file's path on a file system; a path alone names a file on the disk.
    /// </summary>
    public class FilePath
    {
        private readonly IFileSystemProvider _fileSystem;

        public FilePath(string path)
            : this(DiskFileSystemProvider.Instance, path)
        {
        }

        public FilePath(IFileSystemProvider fileSystem, string path)
        {
            _fileSystem = fileSystem;
            Path = path;
        }

        public string Path { get; }

        public bool Exists
        {
            get { return _fileSystem.FileExists(Path); }
        }

        public string ReadAllText()
        {
            using (var reader = new StreamReader(OpenRead()))
            {
                return reader.ReadToEnd();
            }
        }

        public Stream OpenRead()
        {
            return _fileSystem.OpenRead(Path);
        }

        /// <summary>
        /// Opens the file for writing anew, creating it if needed, so nothing of an older and
        /// longer content stays behind (ZipFile.Save writes a whole archive through it).
        /// </summary>
        public Stream OpenWrite()
        {
            return OpenWrite(true);
        }

        public Stream OpenWrite(bool truncate)
        {
            return _fileSystem.OpenWrite(Path, truncate);
        }

        public static implicit operator string(FilePath filePath)
        {
            return filePath.Path;
        }

        public override string ToString()
        {
            return Path;
        }
    }

    /// <summary>
    /// A directory's path on a file system.
    /// </summary>
    public class DirectoryPath
    {
        private readonly IFileSystemProvider _fileSystem;
        private readonly string _path;

        public DirectoryPath(IFileSystemProvider fileSystem, string path)
        {
            _fileSystem = fileSystem;
            _path = path;
        }

        public bool Exists
        {
            get { return _fileSystem.DirectoryExists(_path); }
        }

        public void Create()
        {
            _fileSystem.CreateDirectory(_path);
        }

        public FilePath GetFile(string name)
        {
            return new FilePath(_fileSystem, System.IO.Path.Combine(_path, name));
        }
    }
}
