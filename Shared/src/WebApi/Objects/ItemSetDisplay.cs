using System.Collections.Generic;
using Shared.Converters;
using Shared.Serializers;

namespace Shared.WebApi.Objects
{
	/// <summary>
	/// How a set of items is shown: list kind ("list", "group", "carousel", "pdf"), the document
	/// behind a pdf set, a message shown on opening, and the set's options.
	/// </summary>
	public class ItemSetDisplay
	{
		public class ItemSetParameters
		{
			public bool AllowScanning { get; set; }
			public bool AutoEnter { get; set; }
			public bool AutoIncrementQty { get; set; }
			public bool EnableCategories { get; set; }
			public bool EnableFiltering { get; set; }
			public bool EnablePrinting { get; set; }
			public string DefaultFilter { get; set; }
			public string DefaultSort { get; set; }
			public List<string> Filters { get; set; } = new List<string>();
			public List<string> Sorts { get; set; } = new List<string>();
			public string KeypadType { get; set; }
			public string HeaderText { get; set; }
		}

		public ItemSetDisplay()
		{
		}

		/// <summary>
		/// Reads an offline "configid" row; the options come as JSON in its "parameters" column.
		/// </summary>
		public ItemSetDisplay(Dictionary<string, object> row)
		{
			Type = Change.ToString(row, "type");
			DocumentPath = Change.ToString(row, "documentpath");
			OnShowTitle = Change.ToString(row, "onshowtitle");
			OnShowMessage = Change.ToString(row, "onshowmessage");

			string parameters = Change.ToString(row, "parameters");
			if (!string.IsNullOrEmpty(parameters))
			{
				try { SetParameters = JSON.Deserialize<ItemSetParameters>(parameters); }
				catch { }
			}
			if (SetParameters == null) SetParameters = new ItemSetParameters();
		}

		public string Type { get; set; } = "";
		public string DocumentPath { get; set; }
		public string OnShowTitle { get; set; }
		public string OnShowMessage { get; set; }
		public ItemSetParameters SetParameters { get; set; } = new ItemSetParameters();
	}
}
