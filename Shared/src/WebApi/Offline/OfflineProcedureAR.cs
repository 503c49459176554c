/*
 * Runs the offline AR detail query against the local SQLite store and turns its result sets into
 * an AR detail response. The user, customers and order types from the request are serialized to
 * JSON and passed as named parameters. The first result set becomes the headers and the second
 * becomes the invoices.
 */
using AirServices.DTO.Requests;
using AirServices.DTO.Responses;
using Shared.WebApi.Offline.DB;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Shared.WebApi.Offline
{
    public class OfflineProcedureAR : SQLiteProcedure
    {
        #region Constructors and Destructors

        public OfflineProcedureAR() : base("ar_detail", true)
        {
        }

        #endregion

        #region Methods

        public async Task<ARDetailResponse> Execute(ARDetailRequest request)
        {
            ARDetailResponse response = new ARDetailResponse();

            List<ClientOfflineProperty> properties = new List<ClientOfflineProperty>();
            properties.Add(new ClientOfflineProperty("@user", Serializers.JSON.Serialize(request.User)));
            properties.Add(new ClientOfflineProperty("@customers", Serializers.JSON.Serialize(request.Customers)));
            properties.Add(new ClientOfflineProperty("@ordertype", Serializers.JSON.Serialize(request.OrderTypes)));
			
			List<Objects.ARHeader> headers = new List<Objects.ARHeader>();
			List<Objects.ARInvoice> invoices = new List<Objects.ARInvoice>();
			List<SQLiteResult> results = this.Execute(request.User, properties);
			// Only a non-empty first result set counts as success. Otherwise Status is set to 0,
			// and the response still carries empty header and invoice lists rather than null ones.
			if (results.Count > 0 && results[0].Rows.Count > 0)
			{
				foreach (var row in results[0].Rows)
				{
					headers.Add(new Objects.ARHeader(row));
				}
				foreach (var row in results[1].Rows)
				{
					invoices.Add(new Objects.ARInvoice(row));
				}
			}
			else
			{
				response.Status = 0;
			}
			response.Headers = headers;
			response.Invoices = invoices;

			return response;
        }

        #endregion
    }
}
