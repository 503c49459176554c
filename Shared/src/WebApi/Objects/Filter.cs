using System.Collections.Generic;
using Shared.Ordering.Auxiliary;

namespace Shared.WebApi.Objects
{
	/// <summary>
	/// What an item search is limited to: the category path, given item numbers, a scanned value
	/// and the chosen extra filters and sorts.
	/// </summary>
	public class Filter
	{
		public Filter()
		{
		}

		/// <summary>
		/// Starts from a copy of the given category path, so adding to it leaves the caller's list
		/// as it was.
		/// </summary>
		public Filter(List<Category> categories)
		{
			Categories = new List<Category>(categories);
		}

		public List<Category> Categories { get; set; } = new List<Category>();
		public List<string> Items { get; set; } = new List<string>();
		public string Scan { get; set; }
		public List<string> AdditionalFilter { get; set; } = new List<string>();
		public List<string> AdditionalSort { get; set; } = new List<string>();
	}
}
