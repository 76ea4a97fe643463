/*
 * Keeps file contents as byte arrays keyed by the exact path string, and directories as a plain
 * set of names that no file operation consults. OpenRead wraps the stored array in a read-only
 * MemoryStream. OpenWrite returns a MemoryStream subclass that copies its bytes back into the
 * dictionary when disposed, so readers see new content only after the writer is closed.
 */
using System.Collections.Generic;
using System.IO;

namespace Tallerel.IO
{
    /// <summary>
    /// Files kept in memory, by path; what is written is kept when the stream is closed.
    /// </summary>
    public class InMemoryFileSystemProvider : IFileSystemProvider
    {
        private readonly Dictionary<string, byte[]> _files = new Dictionary<string, byte[]>();
        private readonly HashSet<string> _directories = new HashSet<string>();

        public bool FileExists(string path)
        {
            return _files.ContainsKey(path);
        }

        public bool DirectoryExists(string path)
        {
            return _directories.Contains(path);
        }

        public void CreateDirectory(string path)
        {
            _directories.Add(path);
        }

        public Stream OpenRead(string path)
        {
            byte[] contents;
            if (!_files.TryGetValue(path, out contents))
            {
                throw new FileNotFoundException("No such file in memory.", path);
            }
            // The reader keeps the array it was given, so a writer closed later stores a new array
            // and leaves this reader's view unchanged.
            return new MemoryStream(contents, false);
        }

        public Stream OpenWrite(string path, bool truncate)
        {
            var stream = new InMemoryFileStream(this, path);
            byte[] contents;
            // Without truncate, the old bytes are copied in and the position is reset to 0, so
            // writing starts over them: 10 stored bytes overwritten by 4 stay 10 bytes long.
            if (!truncate && _files.TryGetValue(path, out contents))
            {
                stream.Write(contents, 0, contents.Length);
                stream.Position = 0;
            }
            // The path is registered at once, empty when truncating, so FileExists is true while
            // the stream is still open.
            _files[path] = stream.ToArray();
            return stream;
        }

        private class InMemoryFileStream : MemoryStream
        {
            private readonly InMemoryFileSystemProvider _fileSystem;
            private readonly string _path;

            public InMemoryFileStream(InMemoryFileSystemProvider fileSystem, string path)
            {
                _fileSystem = fileSystem;
                _path = path;
            }

            protected override void Dispose(bool disposing)
            {
                // Each dispose stores the current bytes; with two writers on one path, the one
                // closed last wins.
                _fileSystem._files[_path] = ToArray();
                base.Dispose(disposing);
            }
        }
    }
}
