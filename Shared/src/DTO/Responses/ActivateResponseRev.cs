using AirServices.DTO.Responses.Base;
using Shared.Legacy.Objects;
using Shared.Masters;

namespace AirServices.DTO.Responses
{
	/// <summary>
	/// Reply of the activation calls: the next prompt to show (none once activation is done), the
	/// supplier, the user's configuration, or an id's description.
	/// </summary>
	public class ActivateResponseRev : Response
	{
		public ActivateResult Result { get; set; }
		public ActivatePrompt Prompt { get; set; }
		public ActivateConfiguration Configuration { get; set; }
		public SupplierConfiguration Supplier { get; set; }
		public string Description { get; set; }

		/// <summary>
		/// Stands in for a reply that never came: failed, with a message to show.
		/// </summary>
		public static ActivateResponseRev NullResponse()
		{
			return new ActivateResponseRev
			{
				Status = 0,
				Message = "Unable to reach the server. Please check your connection and try again."
			};
		}
	}
}
