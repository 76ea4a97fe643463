/*
 * Archive builder contract: add files, optionally into a folder, save to a file name, path or
 * stream, and extract archives into a directory.
 */
using System.IO;

namespace Tallerel.IO
{
	interface IFileArchive
	{
		void AddFile(FilePath file);
		void AddFile(FilePath file, string folder);
		void Save(string fileName);
		void Save(FilePath filePath);
		void Save(Stream fileStream);
		void Extract(string archiveFilePath, string targetDirectory);
	}
}
