// Phone stand-in: the phone's file storage (IFileSystem), on System.IO under the data folder.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Shared.ServiceInterfaces;

namespace Phone
{
    public sealed class PhoneFileSystem : IFileSystem
    {
        public string Path => Platform.DataFolder;
        public string ArchivePath => System.IO.Path.Combine(Platform.DataFolder, "Archive");

        static string Full(string path) => System.IO.Path.Combine(Platform.DataFolder, path);

        static string ForWrite(string file)
        {
            var full = Full(file);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(full));
            return full;
        }

        public string[] GetFiles(string folder) => Directory.Exists(Full(folder)) ? Directory.GetFiles(Full(folder)) : new string[0];
        public int GetFileSize(string file) => File.Exists(Full(file)) ? (int)new FileInfo(Full(file)).Length : 0;
        public DateTime GetFileModified(string file) => File.GetLastWriteTime(Full(file));
        public bool FileExists(string path) => File.Exists(Full(path));
        public string ReadAllText(string file) => File.ReadAllText(Full(file));
        public Stream GetStream(string file) => new FileStream(Full(file), FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
        public void WriteAllText(string file, string text) => File.WriteAllText(ForWrite(file), text);
        public void AppendLine(string file, string text) => File.AppendAllText(ForWrite(file), text + "\n");
        public void CreateFolder(string folder) => Directory.CreateDirectory(Full(folder));
        public void Copy(string source, string dest) => File.Copy(Full(source), ForWrite(dest), true);
        public void ExtractZipFile(string file, string folder) => ZipFile.ExtractToDirectory(Full(file), Full(folder), true);
        public void CheckSD() { }

        public void Delete(string file)
        {
            if (File.Exists(Full(file))) File.Delete(Full(file));
        }

        public void DeleteFolder(string folder)
        {
            if (Directory.Exists(Full(folder))) Directory.Delete(Full(folder), true);
        }

        // The app's embedded resources, looked up in every loaded assembly.
        public void CopyResourceToFile(string resource, string file, bool skipIfExists)
        {
            if (skipIfExists && File.Exists(Full(file))) return;
            var assembly = AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(a => !a.IsDynamic && a.GetManifestResourceNames().Contains(resource))
                ?? throw new FileNotFoundException("No loaded assembly embeds the resource " + resource, resource);
            using (var input = assembly.GetManifestResourceStream(resource))
            using (var output = File.Create(ForWrite(file)))
                input.CopyTo(output);
        }

        public void ZipFiles(string[] filesToZip, string zipFile)
        {
            var full = ForWrite(zipFile);
            if (File.Exists(full)) File.Delete(full);
            using (var zip = ZipFile.Open(full, ZipArchiveMode.Create))
                foreach (var file in filesToZip)
                    zip.CreateEntryFromFile(Full(file), System.IO.Path.GetFileName(file));
        }
    }
}
