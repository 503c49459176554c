/*
 * Posts an ActivateRequest carrying the user to four user endpoints: supplier, activate,
 * configuration and iddescription, with an id added for the last. Each method catches any
 * exception and reads the result's Value. Supplier, Activate and GetIDDescription replace a
 * missing response with ActivateResponseRev.NullResponse(). Configuration returns whatever came
 * back, which can be null.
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
	public class WebApiActivate : WebApiClient
	{
		private static double timeoutMillis = 5000;

		public WebApiActivate() : base(timeoutMillis, 0)
		{
		}
		
		public async Task<AirServices.DTO.Responses.ActivateResponseRev> Supplier(Setup.Config.User user)
		{
			AirServices.DTO.Requests.ActivateRequest request = null;
			AirServices.DTO.Responses.ActivateResponseRev response = null;
			
			try
			{
				request = new AirServices.DTO.Requests.ActivateRequest
				{
					User = user
				};

				string requestUrl = $"{url}/user/supplier";

				var result = await base.Post<AirServices.DTO.Responses.ActivateResponseRev>(requestUrl, request);

				response = result.Value;
			}
			catch (Exception ex)
			{
				var msg = ex.Message;
			}

			// A null response here means either an exception or a post that yielded no value.
			if (response == null)
			{
				response = AirServices.DTO.Responses.ActivateResponseRev.NullResponse();
			}
			else if (response.Status == 0 && string.IsNullOrEmpty(response.Message))
			{
				response = AirServices.DTO.Responses.ActivateResponseRev.NullResponse();
			}

			return response;
		}

		public async Task<AirServices.DTO.Responses.ActivateResponseRev> Activate(Setup.Config.User user)
		{
			AirServices.DTO.Requests.ActivateRequest request = null;
			AirServices.DTO.Responses.ActivateResponseRev response = null;
			
			try
			{
				request = new AirServices.DTO.Requests.ActivateRequest
				{
					User = user
				};

				string requestUrl = $"{url}/user/activate";

				var result = await base.Post<AirServices.DTO.Responses.ActivateResponseRev>(requestUrl, request);

				response = result.Value;
			}
			catch (Exception) { }

			if (response == null)
			{
				response = AirServices.DTO.Responses.ActivateResponseRev.NullResponse();
			}

			return response;
		}

		public async Task<AirServices.DTO.Responses.ActivateResponseRev> Configuration(Setup.Config.User user)
		{
			AirServices.DTO.Requests.ActivateRequest request = null;
			AirServices.DTO.Responses.ActivateResponseRev response = null;

			// The scanner model is reset before the request is built, so the reset happens even
			// when the post later fails.
			Shared.Scanners.Scandit.Models.ScannerModel.Reset();

			try
			{
				request = new AirServices.DTO.Requests.ActivateRequest
				{
					User = user
				};

				string requestUrl = $"{url}/user/configuration";

				var result = await base.Post<AirServices.DTO.Responses.ActivateResponseRev>(requestUrl, request);

				response = result.Value;
			}
			catch (Exception) { }

			// No NullResponse fallback is applied here, so callers must handle a null result.
			return response;
		}

		public async Task<AirServices.DTO.Responses.ActivateResponseRev> GetIDDescription(Setup.Config.User user, string id)
		{
			AirServices.DTO.Requests.ActivateRequest request = null;
			AirServices.DTO.Responses.ActivateResponseRev response = null;
			
			try
			{
				// Only this request sets Id, taken from the caller's id argument.
				request = new AirServices.DTO.Requests.ActivateRequest
				{
					User = user,
					Id = id
				};

				string requestUrl = $"{url}/user/iddescription";

				var result = await base.Post<AirServices.DTO.Responses.ActivateResponseRev>(requestUrl, request);

				response = result.Value;
			}
			catch (Exception) { }

			if (response == null)
			{
				response = AirServices.DTO.Responses.ActivateResponseRev.NullResponse();
			}

			return response;
		}
	}
}
