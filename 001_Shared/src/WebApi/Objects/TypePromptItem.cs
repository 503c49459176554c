using System.Collections.Generic;
using Newtonsoft.Json;
using Shared.Converters;
using Shared.Dashboard;
using Shared.Serializers;

namespace Shared.WebApi.Objects
{
	/// <summary>
	/// One answer to a type prompt, also drawn as a dashboard tile (section, grid place, colours,
	/// icon and the JSON parameters of the tile).
	/// </summary>
	public class TypePromptItem
	{
		public TypePromptItem Clone() => (TypePromptItem)MemberwiseClone();

		public TypePromptItem()
		{
		}

		public TypePromptItem(Dictionary<string, object> row)
		{
			Abbrev = Change.ToString(row, "abbrev");
			Description = Change.ToString(row, "description");
			AllowOnlyOne = Change.ToBool(row, "allowonlyone");
			HasChildren = Change.ToBool(row, "haschildren");
			Action = Change.ToString(row, "action");
			Backcolor = Change.ToString(row, "backcolor");
			Forecolor = Change.ToString(row, "forecolor");
			Section = Change.ToString(row, "section");
			Row = Change.ToInt32(row, "row");
			RowSpan = Change.ToInt32(row, "rowspan");
			Column = Change.ToInt32(row, "column");
			ColumnSpan = Change.ToInt32(row, "columnspan");
			Icon = Change.ToString(row, "icon");
			Parameters = Change.ToString(row, "parameters");
			Height = Change.ToDouble(row, "height");
			FontSize = Change.ToDouble(row, "fontsize");
			HelpUrl = Change.ToString(row, "helpurl");
		}

		public string Abbrev { get; set; }
		public string Description { get; set; }
		public bool AllowOnlyOne { get; set; }
		public bool HasChildren { get; set; }
		public string Action { get; set; }
		public string Backcolor { get; set; }
		public string Forecolor { get; set; }
		public string Section { get; set; }
		public int Row { get; set; }
		public int RowSpan { get; set; }
		public int Column { get; set; }
		public int ColumnSpan { get; set; }
		public string Icon { get; set; }
		public string Parameters { get; set; }
		public double Height { get; set; }
		public double FontSize { get; set; }
		public string HelpUrl { get; set; }

		DashboardItem.DashboardParameter dashboardParameters;

		/// <summary>
		/// Built from Parameters on first read, like DashboardItem.DashboardParameters; never null.
		/// </summary>
		[JsonIgnore]
		public DashboardItem.DashboardParameter DashboardParameters
		{
			get
			{
				if (dashboardParameters == null && !string.IsNullOrEmpty(Parameters))
				{
					try { dashboardParameters = JSON.Deserialize<DashboardItem.DashboardParameter>(Parameters); }
					catch { }
				}
				if (dashboardParameters == null) dashboardParameters = new DashboardItem.DashboardParameter();
				return dashboardParameters;
			}
		}
	}
}
