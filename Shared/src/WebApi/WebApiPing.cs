/*
 * Measures reachability and latency of the service and of arbitrary web addresses, and fetches the
 * user's status. Test counts the service as up only when the ping body is "1", and raises
 * OnPingComplete with that result. The timing methods return elapsed wall-clock milliseconds, or
 * -1 on failure, using MaximumConnectionTimeout read through a SettingsReader built from the
 * supplied settings. CheckStatus never returns null.
 */
using System;
using System.Threading.Tasks;
using System.Text;

using System.Net.Http;
using System.Security.Cryptography;

using AirServices.DTO.Requests;
using AirServices.DTO.Responses;
using AirServices.DTO.Responses.Base;

using Shared.Setup;
using Shared.Setup.Config;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Elements;



namespace Shared.WebApi
{
    public class WebApiPing : Base.WebApiClient
    {
        private static double timeoutMillis = 10000;
        private Settings settings;
        private SettingsReader settingsReader;

        /// <summary>
        /// The SettingsReader is created once here and supplies the timeout for all timing methods.
        /// </summary>
        public WebApiPing(Settings settings) : base(timeoutMillis, 0)
        {
            this.settings = settings;
            settingsReader = new SettingsReader(this.settings);
        }

        public delegate void OnPingCompleteHandler(bool success);

        public event OnPingCompleteHandler OnPingComplete;

        /// <summary>
        /// Any exception, or any body other than "1" once quotes are removed, yields false; the
        /// event fires in every case before returning.
        /// </summary>
        public async Task<bool> Test()
        {
            bool successful = false;
            String value = "";

            try
            {
                String fullUrl = url + "/test/ping";

                HttpResponseMessage response = await client.GetAsync(fullUrl);
                value = await response.Content.ReadAsStringAsync();

                // The service may send the value as a JSON string, so "\"1\"" becomes "1" and
                // passes the check below.
                if (String.IsNullOrEmpty(value) == false)
                    value = value.Replace("\"", "");

                if (value == "1")
                    successful = true;
            }
            catch (Exception ex)
            {
            }

            if (OnPingComplete != null)
                OnPingComplete(successful);

            return successful;
        }


        /// <summary>
        /// Any HTTP status counts as reachable, since GetAsync only throws on transport failures or
        /// timeouts; -1 means the request threw.
        /// </summary>
        public async Task<double> TimeToWeb(String webUrlToPing)
        {
            double timeToService = -1;

            try
            {
                String urlToPing = webUrlToPing;

                DateTime start = DateTime.Now;

                // A fresh client without a proxy, so the timing reflects a direct connection and
                // leaves the shared client's timeout untouched.
                var handler = new HttpClientHandler()
                {
                    UseProxy = false
                };

                HttpClient client = new HttpClient(handler);
                client.Timeout = TimeSpan.FromMilliseconds(settingsReader.MaximumConnectionTimeout);

                HttpResponseMessage response = await client.GetAsync(urlToPing);

                DateTime end = DateTime.Now;

                // DateTime.Now is wall-clock time, so a clock change during the request skews the
                // result.
                timeToService = end.Subtract(start).TotalMilliseconds;
            }
            catch
            {
                //Not found or timed out
            }

            return timeToService;
        }


        /// <summary>
        /// Cuts the base url at its last slash and appends /test.html, so a base of a/b/api probes
        /// a/b/test.html.
        /// </summary>
        public async Task<double> TimeToObnovelServices()
        {
            double timeToService = -1;

            try
            {
                String url = this.url.Substring(0, this.url.LastIndexOf("/")) + "/test.html";

                DateTime start = DateTime.Now;

                var handler = new HttpClientHandler()
                {
                    UseProxy = false
                };

                HttpClient client = new HttpClient(handler);
                client.Timeout = TimeSpan.FromMilliseconds(settingsReader.MaximumConnectionTimeout);

                HttpResponseMessage response = await client.GetAsync(url);

                DateTime end = DateTime.Now;

                timeToService = end.Subtract(start).TotalMilliseconds;
            }
            catch
            {
                //Not found or timed out
            }

            return timeToService;
        }


        /// <summary>
        /// Times a full Test call on the shared client; returns -1 unless Test reports success, and
        /// Test also raises OnPingComplete.
        /// </summary>
        public async Task<double> TimeToPingServices()
        {
            double timeToService = -1;

            try
            {
                // Changes the shared client's timeout for Test; if HttpClient refuses because it
                // has already sent a request, the catch returns -1 without timing anything.
                client.Timeout = TimeSpan.FromMilliseconds(settingsReader.MaximumConnectionTimeout);

                DateTime start = DateTime.Now;

                bool serviceSuccess = await this.Test();

                DateTime end = DateTime.Now;

                if(serviceSuccess)
                    timeToService = end.Subtract(start).TotalMilliseconds;
            }
            catch
            {
                //Not found or timed out
            }

            return timeToService;
        }


        /// <summary>
        /// Any exception or undeserializable body falls through to the default response below.
        /// </summary>
        public async Task<StatusResponse> CheckStatus(User user)
        {
            String json = "";
            ActivateRequest request = null;
            StatusResponse response = null;

            try
            {
                request = new ActivateRequest();
                request.User = user;

                String fullUrl = url + "/user/status";

                var content = new StringContent(contentToJSON(request), Encoding.UTF8, "application/json");
                HttpResponseMessage message = await client.PostAsync(fullUrl, content);
                json = await message.Content.ReadAsStringAsync();

                // The raw body is deserialized without checking the HTTP status, so an error body
                // that fails to parse also leads to the default.
                response = Shared.Serializers.JSON.Deserialize<StatusResponse>(json);
            }
            catch (Exception ex)
            {
            }

            if (response == null)
            {
                //Probably connection issue or isn't set up on service yet. We don't want to punish the user...

                response = new StatusResponse();
                // Defaults treat the user as enabled, and LocallySet lets callers tell this
                // fallback from a real service answer.
                response.Disabled = false;
                response.LocallySet = true;
            }

            return response;
        }
    }
}
