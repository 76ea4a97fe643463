/*
 * Keeps one object of type T in a file under the user's application-data folder, written and read
 * with BinaryFormatter. The file path joins the root, the folder name and the file name given to
 * the constructor with backslashes. LoadStorage and IsCorrectType treat a file that cannot be read
 * back as a T as not holding valid data, and LoadStorage deletes such a file. SaveStorage creates
 * the folder when needed and replaces the file's contents.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Tallerel.Utils
{
    using IO = System.IO;

    public class BinaryStorage<T>
    {
        /// <summary>
        /// Resolved once per instance at construction, so every path this instance builds uses the
        /// same root.
        /// </summary>
        private readonly string ApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        private readonly string FolderName = "";

        private readonly string StorageFileName = "";

        public BinaryStorage(string folderName, string fileName)
        {
            FolderName = folderName;
            StorageFileName = fileName;
        }

        private string AbsolutePath()
        {
            // With root R, folder "App" and file "data.bin" this gives "R\App\data.bin".
            return string.Format("{0}\\{1}\\{2}", ApplicationData, FolderName, StorageFileName);
        }

        private string StorageFolderPath()
        {
            return string.Format("{0}\\{1}", ApplicationData, FolderName);
        }

        public string GetStorageFolderPath()
        {
            return StorageFolderPath();
        }

        public string GetStorageFilePath()
        {
            return AbsolutePath();
        }

        public bool StorageFileExists()
        {
            return IO.File.Exists(AbsolutePath());
        }

        /// <summary>
        /// A missing file counts as correct, so this returns true. An existing file gives true only
        /// if it deserializes to a T; a deserialization failure leaves obj null and gives false.
        /// </summary>
        public bool IsCorrectType()
        {
            if (IO.File.Exists(AbsolutePath()))
            {
                IFormatter formatter = new BinaryFormatter();
                IO.Stream stream = new IO.FileStream(AbsolutePath(), IO.FileMode.Open, IO.FileAccess.Read, IO.FileShare.Read);
                object obj = null;
                try
                {
                    obj = formatter.Deserialize(stream);
                }
                catch
                {
                }
                finally
                {
                    stream.Close();
                }
                return obj is T;
            }
            return true;
        }

        public T LoadStorage()
        {
            if (IO.File.Exists(AbsolutePath()))
            {
                IFormatter formatter = new BinaryFormatter();
                IO.Stream stream = new IO.FileStream(AbsolutePath(), IO.FileMode.Open, IO.FileAccess.Read, IO.FileShare.Read);
                object obj = null;
                try
                {
                    obj = formatter.Deserialize(stream);
                }
                catch (Exception)
                {
                }
                finally
                {
                    stream.Close();
                }
                // A file that failed to deserialize or holds another type is deleted, so the next
                // load finds no file and also returns default(T).
                if (obj is T)
                    return (T)obj;
                IO.File.Delete(AbsolutePath());
                return default(T);

            }
            return default(T);
        }

        public void SaveStorage(T obj)
        {
            // The folder is created first because opening a FileStream does not create missing
            // directories.
            if (!IO.Directory.Exists(StorageFolderPath()))
            {
                IO.Directory.CreateDirectory(StorageFolderPath());
            }
            IFormatter formatter = new BinaryFormatter();
            // Serialized before the file is opened, so an object that cannot be serialized throws
            // and leaves the stored file as it was.
            var buffer = new IO.MemoryStream();
            formatter.Serialize(buffer, obj);

            IO.Stream stream;
            // Truncate empties an existing file before the new bytes are written; Create makes a
            // new file.
            if (IO.File.Exists(AbsolutePath()))
            {
                stream = new IO.FileStream(AbsolutePath(), IO.FileMode.Truncate, IO.FileAccess.Write, IO.FileShare.None);
            }
            else
            {
                stream = new IO.FileStream(AbsolutePath(), IO.FileMode.Create, IO.FileAccess.Write, IO.FileShare.None);
            }
            try
            {
                // The whole serialized buffer is copied in one pass. An exception while writing is
                // caught here and not passed on to the caller.
                buffer.WriteTo(stream);
            }
            catch (Exception)
            {
            }
            finally
            {
                stream.Close();
            }

        }

        public void RemoveStorage()
        {
            IO.File.Delete(AbsolutePath());
        }
    }
}
