/*
 * Declares an FTP upload with credentials and an optional target directory, returning a string.
 */
namespace Shared.ServiceInterfaces
{
    public interface IFtpWebRequest
    {
        string Upload(string FtpUrl, string fileName, string userName, string password, string UploadDirectory = "");
    }
}
