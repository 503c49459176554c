/*
 * Registers the "showcase" procedure name with SQLiteProcedure, but Execute queries nothing: it
 * answers every request with a freshly constructed ShowcaseResponse and ignores the request's
 * contents.
 */
using AirServices.DTO.Responses;
using AirServices.DTO.Requests;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Serializers;
using Shared.WebApi.Objects;
using Shared.WebApi.Offline.DB;
using System.Threading.Tasks;

namespace Shared.WebApi.Offline
{
    public class OfflineProcedureShowcase : SQLiteProcedure
    {
        public OfflineProcedureShowcase
        (
        ) : base
        (
            "showcase",
            true
        )
        {
        }

        public async Task<ShowcaseResponse> Execute
        (
            ShowcaseRequest request
        )
        {
            var response = new ShowcaseResponse();

            return response;
        }
    }
}
