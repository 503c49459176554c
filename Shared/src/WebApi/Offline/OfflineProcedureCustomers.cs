/*
 * Runs the offline customer list query against local SQLite, passing the user and the requested
 * groups as JSON. The result is mapped into a customer response: the first row of the first result
 * set becomes the CustomerSet, and every row of the second set becomes a Customer.
 */
using AirServices.DTO.Requests;
using AirServices.DTO.Responses;
using Shared.Legacy.Objects;
using Shared.Ordering.Auxiliary;
using Customer = Shared.Ordering.Auxiliary.Customer;
using Shared.Serializers;
using Shared.WebApi.Offline.DB;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Shared.WebApi.Offline
{
    public class OfflineProcedureCustomers : SQLiteProcedure
    {
        #region Constructors and Destructors

        public OfflineProcedureCustomers() : base("customer_list", true)
        {
        }

        #endregion

        #region Methods

        public async Task<CustomerResponseRev> Execute(CustomerRequest request)
        {
            CustomerResponseRev response = new CustomerResponseRev();
            List<ClientOfflineProperty> properties = new List<ClientOfflineProperty>()
            {
                new ClientOfflineProperty("@user", JSON.Serialize(request.User)),
                new ClientOfflineProperty("@groups", JSON.Serialize(request.Groups))
			};

            List<SQLiteResult> results = this.Execute(request.User, properties);
            // Any result set at all counts as success here. Only an empty result list sets Status
            // to 0, in which case CustomerSet and Customers are not assigned.
            if (results.Count > 0)
            {
                response.CustomerSet = new CustomerSet(results[0].Rows[0]);
                response.Customers = new List<Customer>();
                foreach (var row in results[1].Rows)
                {
                    response.Customers.Add(new Customer(row));
                }
            }
            else
            {
                response.Status = 0;
            }

            return response;
        }
        #endregion
    }
}
