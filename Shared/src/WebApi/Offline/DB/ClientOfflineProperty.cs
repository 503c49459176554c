namespace Shared.WebApi.Offline.DB
{
	/// <summary>
	/// A named value for a procedure script, such as "@user"; every occurrence of Parameter in the
	/// script is replaced by the quoted Value.
	/// </summary>
	public class ClientOfflineProperty
	{
		public ClientOfflineProperty(string parameter, string value) : this(parameter, value, false)
		{
		}

		/// <summary>
		/// isVariable marks a value set by the script itself (SET) rather than passed in.
		/// </summary>
		public ClientOfflineProperty(string parameter, string value, bool isVariable)
		{
			Parameter = parameter;
			Value = value;
			IsVariable = isVariable;
		}

		public string Parameter { get; }
		public string Value { get; set; }
		public bool IsVariable { get; }
	}
}
