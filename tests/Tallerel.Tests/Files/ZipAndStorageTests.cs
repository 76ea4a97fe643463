/*
 * Covers building zip archives from disk files, in-memory streams and whole directories, and
 * extracting them. It also covers saving, loading and removing a serialized object in a storage
 * file. Each test instance works in its own uniquely named temporary folder, created in the
 * constructor and deleted recursively in Dispose. Archives are checked by reading them back with
 * SharpZipLib into a map from entry name to content.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Tallerel.IO;
using Tallerel.Persistence;
using Tallerel.Utils;
using Xunit;
using SharpZip = ICSharpCode.SharpZipLib.Zip;

namespace Tallerel.Tests.Files
{
    public class ZipAndStorageTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps separate test instances from sharing files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "tallerel-" + Guid.NewGuid().ToString("N"));

        public ZipAndStorageTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Maps each entry name to its text, read with StreamReader's default encoding, and maps
        /// directory entries to null. ToDictionary throws if two entries share a name.
        /// </summary>
        private static Dictionary<string, string> ReadBack(byte[] zip)
        {
            using (var archive = new SharpZip.ZipFile(new MemoryStream(zip)))
            {
                return archive.Cast<SharpZip.ZipEntry>().ToDictionary(
                    entry => entry.Name,
                    entry => entry.IsDirectory ? null : new StreamReader(archive.GetInputStream(entry)).ReadToEnd());
            }
        }

        [Fact]
        public void ZipsFilesOnDiskAndInMemoryContents()
        {
            var onDisk = Path.Combine(_folder, "notes.txt");
            File.WriteAllText(onDisk, "on disk");
            var zip = new ZipFile();
            // Without a folder the file goes to the archive root. With a folder, a directory entry
            // such as docs/ is added alongside the file.
            zip.AddFile(new FilePath(onDisk));
            zip.AddFile(new FilePath(onDisk), "docs");
            // The stream supplies the content and the path only gives the entry name, so this file
            // never exists on disk.
            zip.AddFile(new FilePath("reports/summary.txt"), "reports", new MemoryStream(Encoding.UTF8.GetBytes("in memory")));
            // A path to a file that is absent is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => zip.AddFile(new FilePath(Path.Combine(_folder, "missing.txt"))));

            var expected = new Dictionary<string, string>
            {
                { "notes.txt", "on disk" },
                { "docs/", null },
                { "docs/notes.txt", "on disk" },
                { "reports/", null },
                { "reports/summary.txt", "in memory" },
            };
            Assert.Equal(expected.OrderBy(x => x.Key), ReadBack(zip.GetBytes()).OrderBy(x => x.Key));

            var saved = Path.Combine(_folder, "saved.zip");
            // The target is first filled with 100000 zero bytes, so the read-back would catch any
            // tail left over if Save did not replace a longer existing file.
            File.WriteAllBytes(saved, new byte[100000]);
            zip.Save(new FilePath(saved));
            Assert.Equal(expected.OrderBy(x => x.Key), ReadBack(File.ReadAllBytes(saved)).OrderBy(x => x.Key));
        }

        [Fact]
        public void ZipsAndExtractsADirectory()
        {
            var source = Path.Combine(_folder, "source");
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "a.txt"), "a");
            File.WriteAllText(Path.Combine(source, "sub", "b.txt"), "b");
            File.WriteAllText(Path.Combine(source, "c.log"), "c");

            var zip = new ZipFile();
            // The third argument is a regular expression naming files to leave out, here .log
            // files. The archive is created inside the source folder yet does not list itself, and
            // the name with spaces and parentheses is used as given.
            zip.ZipFiles("all (1).zip", source, @"\.log$");
            var archive = Path.Combine(source, "all (1).zip");
            Assert.Equal(new[] { "a.txt", "sub/b.txt" }, ReadBack(File.ReadAllBytes(archive)).Keys.OrderBy(x => x));

            var target = Path.Combine(_folder, "target");
            // Extraction recreates the subfolder under the target.
            zip.Extract(archive, target);
            Assert.Equal("b", File.ReadAllText(Path.Combine(target, "sub", "b.txt")));
        }

        /// <summary>
        /// The attribute lets the serializer write this class. Its subclass lacks the attribute, so
        /// the serializer rejects it.
        /// </summary>
        [Serializable]
        public class Settings
        {
            public string Room;
        }

        public class Unsaveable : Settings
        {
        }

        [Fact]
        public void BinaryStorageSavesLoadsAndRemoves()
        {
            var folderName = "tallerel-tests-" + Guid.NewGuid().ToString("N");
            // A unique folder name keeps runs apart, and the finally block deletes the whole
            // storage folder.
            var storage = new BinaryStorage<Settings>(folderName, "settings.bin");
            try
            {
                Assert.False(storage.StorageFileExists());
                // Before any save, the file is absent and loading gives null.
                Assert.Null(storage.LoadStorage());
                storage.SaveStorage(new Settings { Room = "Oak" });
                Assert.True(storage.StorageFileExists());
                Assert.True(storage.IsCorrectType());
                Assert.Equal("Oak", storage.LoadStorage().Room);
                // A failed save leaves the earlier stored object readable.
                Assert.Throws<System.Runtime.Serialization.SerializationException>(() => storage.SaveStorage(new Unsaveable()));
                Assert.Equal("Oak", storage.LoadStorage().Room);
                // A storage typed as string reads the same file and reports that its content is of
                // another type.
                Assert.False(new BinaryStorage<string>(folderName, "settings.bin").IsCorrectType());

                storage.RemoveStorage();
                Assert.False(storage.StorageFileExists());
            }
            finally
            {
                Directory.Delete(storage.GetStorageFolderPath(), true);
            }
        }

        [Fact]
        public void FileCorruptionExceptionNamesTheFileAndItsContent()
        {
            var exception = new FileCorruptionException(new FilePath("/data/rooms.csv"), "garbage");
            // The message joins the path and the raw content.
            Assert.Equal("File /data/rooms.csv is corrupted. File content: garbage", exception.Message);
        }
    }
}
