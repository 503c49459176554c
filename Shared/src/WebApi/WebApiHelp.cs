/*
 * Posts a HelpRequest with the user and a screen name to the help/get endpoint. Returns the
 * server's HelpResponse, or a new empty one when the call throws or yields nothing.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared.Setup;
using Shared.WebApi.Base;

namespace Shared.WebApi
{
	public class WebApiHelp : WebApiClient
	{
		private static double timeoutMillis = 30000;

		public delegate void OnHelpCompleteHandler(
		AirServices.DTO.Requests.HelpRequest request,
		AirServices.DTO.Responses.HelpResponse response);

		public event OnHelpCompleteHandler OnHelpComplete;
		
		public WebApiHelp() : base(timeoutMillis, 60)
		{
		}

		public async Task<AirServices.DTO.Responses.HelpResponse> Get(Setup.Config.User user, string screen)
		{
			AirServices.DTO.Requests.HelpRequest request = null;
			AirServices.DTO.Responses.HelpResponse response = null;

			try
			{
				request = new AirServices.DTO.Requests.HelpRequest {
					User = user,
					Screen = screen
				};

				string requestUrl = $"{base.url}/help/get";
				var result = await base.Post<AirServices.DTO.Responses.HelpResponse>(requestUrl, request);
				response = result.Value;

			}
			catch (System.Net.WebException) { }
			catch (Exception) { }

			if (response == null) {
				response = new AirServices.DTO.Responses.HelpResponse();
			}

			return response;
		}
	}
}
