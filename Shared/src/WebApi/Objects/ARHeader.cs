using System.Collections.Generic;

namespace Shared.WebApi.Objects
{
	/// <summary>
	/// A receivables header row; its columns are kept by name as the service or offline data
	/// gives them.
	/// </summary>
	public class ARHeader
	{
		public ARHeader()
		{
		}

		public ARHeader(Dictionary<string, object> row)
		{
			Values = new Dictionary<string, object>(row);
		}

		public Dictionary<string, object> Values { get; set; } = new Dictionary<string, object>();
	}
}
