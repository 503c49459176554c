/*
 * Platform file-system abstraction: base and archive paths, file listing, size and modified-time
 * queries, whole-file text reads and writes, line appends and streams. It also covers file and
 * folder deletion, folder creation, resource and file copies, zip extraction and creation, and an
 * SD check.
 */
using System;
using System.IO;

namespace Shared.ServiceInterfaces
{
    public interface IFileSystem
    {
        string Path { get; }
        string ArchivePath { get; }

        string[] GetFiles(string folder);
        int GetFileSize(string file);
        DateTime GetFileModified(string file);
        bool FileExists(string path);
        string ReadAllText(string file);
        Stream GetStream(string file);
        void WriteAllText(string file, string text);
        void AppendLine(string file, string text);
        void Delete(string file);
        void DeleteFolder(string folder);
        void CreateFolder(string folder);
        void CopyResourceToFile(string resource, string file, bool skipIfExists);
        void Copy(string source, string dest);
        void ExtractZipFile(string file, string folder);
        void ZipFiles(string[] filesToZip, string zipFile);
        void CheckSD();
    }
}
