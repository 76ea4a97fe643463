/*
 * Signals a corrupted file, putting the path and the whole file content into the exception
 * message.
 */
using System;
using Tallerel.IO;

namespace Tallerel.Persistence
{
    [Serializable]
    public class FileCorruptionException : Exception
    {
        public FileCorruptionException(FilePath filePath, string fileContent) : base(string.Format("File {0} is corrupted. File content: {1}", filePath, fileContent))
        {
            
        }
    }
}
