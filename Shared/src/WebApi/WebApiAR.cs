/*
 * Builds an ARDetailRequest from a user, customers and order types. It answers the request from a
 * local offline procedure or by posting to the server's ar/get endpoint, depending on the settings
 * passed at construction. Whichever path runs, and even if it throws, callers get a non-null
 * response whose Headers and Invoices lists exist, though they may be empty.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Collections.Generic;
using Newtonsoft.Json;
using Shared.Setup;
using Shared.WebApi.Base;
using Shared.WebApi.Objects;
using Shared.WebApi.Offline;

namespace Shared.WebApi
{
	public class WebApiAR : WebApiClient
	{
		private static double timeoutMillis = 5000;
		/// <summary>
		/// Static, so one offline procedure instance serves every WebApiAR.
		/// </summary>
		private static OfflineProcedureAR procedureAR = new OfflineProcedureAR();
		
		private Settings settings;

		public delegate void OnARDetailCompleteHandler(
		AirServices.DTO.Requests.ARDetailRequest request,
		AirServices.DTO.Responses.ARDetailResponse response);

		public event OnARDetailCompleteHandler OnARDetailsComplete;
				
		public WebApiAR(Settings settings) : base(timeoutMillis, 0)
		{
			this.settings = settings;
		}

		public async Task<AirServices.DTO.Responses.ARDetailResponse> Get(
		Setup.Config.User user,
		List<Shared.Ordering.Auxiliary.Customer> customers,
		List<Shared.Ordering.Auxiliary.Type> types)
		{
			AirServices.DTO.Requests.ARDetailRequest request = null;
			AirServices.DTO.Responses.ARDetailResponse response = null;

			try
			{
				request = new AirServices.DTO.Requests.ARDetailRequest {
					User = user,
					Customers = customers,
					OrderTypes = types
				};

				// The offline flag is read on each call, so changing it on the settings object
				// switches the data source without creating a new client.
				if (settings.IsOffline)
				{
					response = await procedureAR.Execute(request);
				}
				else
				{
					string requestUrl = $"{base.url}/ar/get";
					var result = await base.Post<AirServices.DTO.Responses.ARDetailResponse>(requestUrl, request);
					response = result.Value;
				}
			}
			catch (Exception e)
			{
				// Failures from either path end here, and the null checks below turn them into an
				// empty response.
				var message = e.Message;
			}

			if (response == null) {				
				response = new AirServices.DTO.Responses.ARDetailResponse();				
			}

			if (response.Headers == null) {
				response.Headers = new List<ARHeader>();
			}

			if (response.Invoices == null) {
				response.Invoices = new List<ARInvoice>();
			}

			return response;
		}
	}
}
