using System.Collections.Generic;
using Shared.Converters;

namespace Shared.WebApi.Objects
{
	/// <summary>
	/// The order type question asked while creating a header; Key names the type set the
	/// answers belong to.
	/// </summary>
	public class TypePrompt
	{
		public TypePrompt()
		{
		}

		public TypePrompt(Dictionary<string, object> row)
		{
			Key = Change.ToString(row, "key");
			Description = Change.ToString(row, "description");
			Header = Change.ToString(row, "header");
			AlwaysShow = Change.ToBool(row, "alwaysshow");
		}

		public string Key { get; set; }
		public string Description { get; set; }
		public string Header { get; set; }

		/// <summary>
		/// Shows the prompt even when it has a single choice.
		/// </summary>
		public bool AlwaysShow { get; set; }
		public List<TypePromptItem> Items { get; set; } = new List<TypePromptItem>();
	}
}
