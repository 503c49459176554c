/*
 * Runs the offline customer groups query against local SQLite, with the user and the requested
 * groups as JSON parameters. The first row of the first result set becomes the GroupSet, and every
 * row of the second set becomes a Group.
 */
using AirServices.DTO.Requests;
using AirServices.DTO.Responses;
using Shared.Legacy.Objects;
using Shared.Ordering.Auxiliary;
using Shared.Serializers;
using Shared.WebApi.Offline.DB;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Shared.WebApi.Offline
{
    public class OfflineProcedureGroups : SQLiteProcedure
    {
        #region Constructors and Destructors

        public OfflineProcedureGroups() : base("customer_groups", true)
        {
        }

        #endregion

        #region Methods

        public async Task<GroupResponseRev> Execute(GroupRequest request)
        {
            GroupResponseRev response = new GroupResponseRev();
            // The groups are passed under the singular name @group, unlike the @groups name the
            // customer list query uses.
            List<ClientOfflineProperty> properties = new List<ClientOfflineProperty>()
            {
                new ClientOfflineProperty("@user", JSON.Serialize(request.User)),
                new ClientOfflineProperty("@group", JSON.Serialize(request.Groups))
            };
            List<SQLiteResult> results = this.Execute(request.User, properties);
            // Status becomes 0 only when no result sets come back at all.
            if (results.Count > 0)
            {
                response.GroupSet = new GroupSet(results[0].Rows[0]);
                response.Groups = new List<Group>();
                foreach (var row in results[1].Rows)
                {
                    response.Groups.Add(new Group(row));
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
