using System.Collections.Generic;

namespace Shared.WebApi.Objects
{
	/// <summary>
	/// What an item browse asks for: keywords (category or list ids) and free text.
	/// </summary>
	public class BrowseRequestParameters
	{
		public List<string> Keywords { get; set; } = new List<string>();
		public string Text { get; set; }
	}
}
