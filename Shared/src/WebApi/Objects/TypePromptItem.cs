using System.Collections.Generic;
using Shared.Converters;
using Shared.Dashboard;

namespace Shared.WebApi.Objects
{
	/// <summary>
	/// One answer to a type prompt, also drawn as a dashboard tile (the DashboardItem's section, grid
	/// place, colours, icon and the JSON parameters of the tile).
	/// </summary>
	public class TypePromptItem : DashboardItem
	{
		public TypePromptItem Clone() => (TypePromptItem)MemberwiseClone();

		public TypePromptItem()
		{
		}

		public TypePromptItem(Dictionary<string, object> row) : base(row)
		{
			Abbrev = Change.ToString(row, "abbrev");
			Description = Change.ToString(row, "description");
			AllowOnlyOne = Change.ToBool(row, "allowonlyone");
			HasChildren = Change.ToBool(row, "haschildren");
		}

		public string Abbrev { get; set; }
		public string Description { get; set; }
		public bool AllowOnlyOne { get; set; }
		public bool HasChildren { get; set; }
	}
}
