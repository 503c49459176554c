/*
 * Runs the "order_parameters" procedure and maps its result sets by position: parameters and
 * totals, then optionally startups, shortcuts and dashboard items. Each set becomes a list of one
 * type, built row by row. All five lists are assigned to the response whether or not any rows came
 * back.
 */
using AirServices.DTO.Responses;
using Shared.Ordering.Auxiliary;
using Shared.Serializers;
using Shared.WebApi.Offline.DB;
using System.Collections.Generic;
using AirServices.DTO.Requests;
using System.Threading.Tasks;
using Shared.Dashboard;

namespace Shared.WebApi.Offline
{
    public class OfflineProcedureParams : SQLiteProcedure
    {
        public OfflineProcedureParams
        (
        ) : base
        (
            "order_parameters",
            true
        )
        {
        }

        public async Task<OrderParameterResponseRev> Execute
        (
            OrderParameterRequest request
        )
        {
            var response = new OrderParameterResponseRev();

            List<ClientOfflineProperty> properties = new List<ClientOfflineProperty>
            {
                new ClientOfflineProperty("@user", JSON.Serialize(request.User)),
                new ClientOfflineProperty("@customers", JSON.Serialize(request.Customers)),
                new ClientOfflineProperty("@ordertype", JSON.Serialize(request.OrderTypes))
            };

            // Created up front so every response list is non-null; a list is empty when the
            // procedure returned nothing or fewer sets.
            List<Parameter> parameters = new List<Parameter>();
            List<Total> totals = new List<Total>();
            List<Startup> startups = new List<Startup>();
            List<Shortcut> shortcuts = new List<Shortcut>();
            List<DashboardItem> dashboardItems = new List<DashboardItem>();

            List<SQLiteResult> results = Execute(request.User, properties);

            if (results.Count > 0)
            {
                foreach (var row in results[0].Rows)
                {
                    parameters.Add(new Parameter(row));
                }

                // The first two sets are read without a count check, so any non-empty result must
                // hold at least two sets. The later three are read only if present.
                foreach (var row in results[1].Rows)
                {
                    totals.Add(new Total(row));
                }

                // For example, three result sets fill startups, while shortcuts and dashboard
                // items stay empty.
                if (results.Count > 2)
                {
                    foreach (var row in results[2].Rows)
                    {
                        startups.Add(new Startup(row));
                    }
                }

                if (results.Count > 3)
                {
                    foreach (var row in results[3].Rows)
                    {
                        shortcuts.Add(new Shortcut(row));
                    }
                }

                if (results.Count > 4)
                {
                    foreach (var row in results[4].Rows)
                    {
                        dashboardItems.Add(new DashboardItem(row));
                    }
                }
            }
            else
            {
                // Status becomes NotFound only when no result set came back; empty sets still
                // count as found.
                response.Status = Status.NotFound;
            }

            response.Parameters = parameters;
            response.Totals = totals;
            response.Startups = startups;
            response.Shortcuts = shortcuts;
            response.DashboardItems = dashboardItems;

            return response;
        }
    }
}
