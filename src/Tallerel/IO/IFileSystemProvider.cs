using System.IO;

namespace Tallerel.IO
{
    /// <summary>
    /// Where the files of FilePath and DirectoryPath live: on the disk or in memory.
    /// </summary>
    public interface IFileSystemProvider
    {
        bool FileExists(string path);

        bool DirectoryExists(string path);

        void CreateDirectory(string path);

        Stream OpenRead(string path);

        /// <summary>
        /// Opens the file for writing, creating it if needed; truncate drops what it held.
        /// </summary>
        Stream OpenWrite(string path, bool truncate);
    }

    /// <summary>
    /// The files on the disk.
    /// </summary>
    public class DiskFileSystemProvider : IFileSystemProvider
    {
        public static readonly DiskFileSystemProvider Instance = new DiskFileSystemProvider();

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        public Stream OpenRead(string path)
        {
            return File.OpenRead(path);
        }

        public Stream OpenWrite(string path, bool truncate)
        {
            return new FileStream(path, truncate ? FileMode.Create : FileMode.OpenOrCreate, FileAccess.Write);
        }
    }
}
