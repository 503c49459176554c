/*
 * Fetches customer groups and customers for a user, either from the server or, when settings
 * report offline, from static local procedures. Both methods build the request, choose the path
 * once from the Settings given to the constructor, swallow any exception, and then fill in missing
 * parts. Callers therefore always get a response object with a non-null list.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Collections.Generic;
using Newtonsoft.Json;
using Shared.WebApi.Offline;
using Shared.Setup;
using Shared.WebApi.Base;

namespace Shared.WebApi
{
	/// <summary>
	/// Customer and group client; offline requests go to static local procedures shared by all
	/// instances.
	/// </summary>
	public class WebApiCustomer : WebApiClient
	{
		private static double timeoutMillis = 5000;
		private static OfflineProcedureGroups procedureGroups = new OfflineProcedureGroups();
		private static OfflineProcedureCustomers procedureCustomers = new OfflineProcedureCustomers();

		private Settings settings;

		/// <summary>
		/// The settings object is kept by reference and IsOffline is read on each call, so a change
		/// in offline state applies to the next request.
		/// </summary>
		public WebApiCustomer(Settings settings) : base(timeoutMillis, 60)
		{
			this.settings = settings;
		}

		public async Task<AirServices.DTO.Responses.GroupResponseRev> Groups(
		Setup.Config.User user,
		List<Shared.Ordering.Auxiliary.Group> groups)
		{
			AirServices.DTO.Requests.GroupRequest request = null;
			AirServices.DTO.Responses.GroupResponseRev response = null;

			try
			{
				request = new AirServices.DTO.Requests.GroupRequest {
					User = user,
					Groups = groups
				};

				// Groups and customers are each read from the local data when settings report
				// offline.
				if (settings.IsOffline)
				{
					response = await procedureGroups.Execute(request);
				}
				else
				{
					string requestUrl = $"{base.url}/customer/groups";
					var result = await base.Post<AirServices.DTO.Responses.GroupResponseRev>(requestUrl, request);
					// The result's Value is used whether or not the post succeeded; unlike the
					// category client, there is no connection check or offline retry.
					response = result.Value;
				}
			}
			catch (Exception e)
			{
				// The message is captured but not reported; a request that throws ends with the
				// empty response built below.
				var message = e.Message;
			}

			// Never returns null, and Groups is always a list, possibly empty.
			if (response == null) {
				response = new AirServices.DTO.Responses.GroupResponseRev();
			}

			if (response.Groups == null) {
				response.Groups = new List<Shared.Ordering.Auxiliary.Group>();
			}

			return response;
		}

		public async Task<AirServices.DTO.Responses.CustomerResponseRev> Customers(
		Setup.Config.User user,
		List<Shared.Ordering.Auxiliary.Group> groups)
		{
			AirServices.DTO.Requests.CustomerRequest request = null;
			AirServices.DTO.Responses.CustomerResponseRev response = null;

			try
			{
				// Same request shape as Groups, with the groups list passed through unchanged to
				// either path.
				request = new AirServices.DTO.Requests.CustomerRequest {
					User = user,
					Groups = groups
				};

				if (settings.IsOffline)
				{
					response = await procedureCustomers.Execute(request);
				}
				else
				{
					string requestUrl = $"{base.url}/customer/all";
					var result = await base.Post<AirServices.DTO.Responses.CustomerResponseRev>(requestUrl, request);
					response = result.Value;
				}
			}
			catch (Exception e)
			{
				var message = e.Message;
			}

			// Never returns null, and Customers is always a list, possibly empty.
			if (response == null) {
				response = new AirServices.DTO.Responses.CustomerResponseRev();
			}

			if (response.Customers == null) {
				response.Customers = new List<Shared.Ordering.Auxiliary.Customer>();
			}

			return response;
		}		
	}
}
