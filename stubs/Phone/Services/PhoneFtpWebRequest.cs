// Phone stand-in: the FTP upload (IFtpWebRequest): the file goes into the Outbox folder of the data folder.
// Like the phone's FtpWebRequest it answers the server's status text, or the error message.
using System;
using System.IO;
using Shared.ServiceInterfaces;

namespace Phone
{
    public sealed class PhoneFtpWebRequest : IFtpWebRequest
    {
        public static string Outbox => Path.Combine(Platform.DataFolder, "Outbox");

        public string Upload(string FtpUrl, string fileName, string userName, string password, string UploadDirectory = "")
        {
            try
            {
                var source = Path.Combine(Platform.DataFolder, fileName);
                var folder = Path.Combine(Outbox, (UploadDirectory ?? "").Trim('/', '\\'));
                Directory.CreateDirectory(folder);
                File.Copy(source, Path.Combine(folder, Path.GetFileName(source)), true);
                return "226 Transfer complete.";
            }
            catch (Exception e) { return e.Message; }
        }
    }
}
