// Phone stand-in: the download manager (IDownloader): fetches a url into a local file.
using System.IO;
using System.Net.Http;
using Shared.ServiceInterfaces;

namespace Phone
{
    public sealed class PhoneDownloader : IDownloader
    {
        static readonly HttpClient http = new HttpClient();

        public void Download(string url, string local)
        {
            var file = Path.Combine(Platform.DataFolder, local);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var response = http.Send(new HttpRequestMessage(HttpMethod.Get, url)))
            {
                response.EnsureSuccessStatusCode();
                var part = file + ".part";
                using (var output = File.Create(part))
                    response.Content.ReadAsStream().CopyTo(output);
                File.Move(part, file, true);
            }
        }
    }
}
