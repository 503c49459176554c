/*
 * Runs the offline category lists query against local SQLite and returns the category set together
 * with its categories. Along with the user, customers and order types, the requested categories
 * are passed as a JSON array in @lists. The first row of the first result set describes the set,
 * and each row of the second set becomes a Category.
 */
using AirServices.DTO.Requests;
using AirServices.DTO.Responses;
using Shared.Ordering.Auxiliary;
using Shared.Serializers;
using Shared.WebApi.Offline.DB;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Shared.WebApi.Offline
{
    public class OfflineProcedureCategories : SQLiteProcedure
    {
        #region Constructors and Destructors

        public OfflineProcedureCategories() : base("lists", true)
        {
        }

        #endregion

        #region Methods

        public async Task<CategoryResponseRev> Execute(CategoryRequest request)
        {
            CategoryResponseRev response = new CategoryResponseRev();
            List<ClientOfflineProperty> properties = new List<ClientOfflineProperty>()
            {
                new ClientOfflineProperty("@user", JSON.Serialize(request.User)),
                new ClientOfflineProperty("@customers", JSON.Serialize(request.Customers)),
                new ClientOfflineProperty("@ordertype", JSON.Serialize(request.OrderTypes))
            };
			string lists = JSON.Serialize(request.Categories);
			// Falls back to an empty JSON array when the categories are null or serialize to an
			// empty string, so @lists always holds an array.
			if (string.IsNullOrEmpty(lists) || request.Categories == null)
            {
                lists = "[]";
            }
            properties.Add(new ClientOfflineProperty("@lists", lists));
            CategorySet categorySet = null;
            List<Category> categories = null;
            List<SQLiteResult> results = this.Execute(request.User, properties);
            // Success needs at least two result sets and a non-empty second set. Otherwise Status
            // is set to 0, and both CategorySet and Categories stay null.
            if (results.Count > 1 && results[1].Rows.Count > 0)
            {
                categorySet = new CategorySet(results[0].Rows[0]);
                categories = new List<Category>();
                foreach (var row in results[1].Rows)
                {
                    categories.Add(new Category(row));
                }
            }
            else
            {
                response.Status = 0;
            }
            response.CategorySet = categorySet;
            response.Categories = categories;

            return response;
        }
        #endregion
    }
}
