/*
 * Loads categories for a user and an optional order, and posts single-category deletions to
 * categories/delete. Loading uses an offline procedure when settings say offline and the
 * categories/get endpoint otherwise. A failed online load triggers a connectivity check, and if
 * settings then report offline, the same request is retried through the offline procedure. Get
 * always returns a response with non-null CategorySet and Categories.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Collections.Generic;
using Newtonsoft.Json;
using Shared.Setup;
using Shared.WebApi.Base;
using Shared.Connectivity;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Headers;
using Shared.WebApi.Offline;

namespace Shared.WebApi
{
	public class WebApiCategory : WebApiClient
	{
		private static double timeoutMillis = 20000;
		private static OfflineProcedureCategories procedureCategories = new OfflineProcedureCategories();
		
		private Settings settings;

		public WebApiCategory(Settings settings) : base(timeoutMillis, 5)
		{
			this.settings = settings;
		}

		public async Task<AirServices.DTO.Responses.CategoryResponseRev> Get(
		Setup.Config.User user,
		Order order,
		List<Category> categories)
		{
			AirServices.DTO.Requests.CategoryRequest request = null;
			AirServices.DTO.Responses.CategoryResponseRev response = null;

            bool calling = true;
			// Calling is cleared at the start of each pass. It is set again only after a failed
			// online post when settings then report offline, so the next pass takes the offline
			// branch.
			while (calling)
			{
				calling = false;

				try
				{
					// Order may be null, in which case the key, customers and types are sent as
					// null.
					request = new AirServices.DTO.Requests.CategoryRequest
					{
						User = user,
						ActiveOrderKey = order?.Key,
						Customers = order?.Customers,
						OrderTypes = order?.Types,
						Categories = categories
					};

					if (settings.IsOffline)
					{
						response = await procedureCategories.Execute(request);
						// Continue ends the loop here, since calling is still false.
						continue;
					}

					string requestUrl = $"{base.url}/categories/get";
					var result = await base.Post<AirServices.DTO.Responses.CategoryResponseRev>(requestUrl, request);
					// The value is kept even when the post fails, and is replaced only if the
					// offline retry runs.
					response = result.Value;
					if (!result.Successful)
					{
						await ConnectionV2.AssessAndAlert(false, true, false);

						if (settings.IsOffline)
						{
							calling = true;
						}
					}
				}
				catch (Exception e)
				{
					var message = e.Message;
				}
			}

			if (response == null) {				
				response = new AirServices.DTO.Responses.CategoryResponseRev();				
			}

			if (response.CategorySet == null) {				
				response.CategorySet = new CategorySet();				
			}

			if (response.Categories == null) {
				response.Categories = new List<Category>();
			}

			return response;
		}

		public async Task<bool> Delete(Setup.Config.User user, Order order, Category category)
		{
			bool successful = false;
			AirServices.DTO.Requests.CategoryRequest request = null;

			try
			{
				var catList = new List<Category> { category };

				request = new AirServices.DTO.Requests.CategoryRequest {
					User = user,
					Customers = order.Customers,
					OrderTypes = order.Types,
					Categories = catList
				};

				string requestUrl = $"{base.url}/categories/delete";
				var values = await base.Post<AirServices.DTO.Responses.CategoryResponseRev>(requestUrl, request);

				// Only Status 1 counts as success. Any exception, including one from a null order
				// or a null Value, also leaves the result false.
				if (values.Value.Status == 1)
				{
					successful = true;
				}
			}
			catch (Exception) { }

			return successful;
		}
	}
}
