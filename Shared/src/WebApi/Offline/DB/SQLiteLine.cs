using System.Collections.Generic;
using System.Linq;

namespace Shared.WebApi.Offline.DB
{
	/// <summary>
	/// One statement of a procedure script. The first word gives its type: IF ... (a condition
	/// up to a closing word), ENDIF (or END IF), SET @name = value, PARAM (or DECLARE) @a, @b,
	/// SELECT (a result set) or any other SQL (a command). The statement keeps its ';' terminator.
	/// </summary>
	public class SQLiteLine
	{
		public SQLiteLine(string text)
		{
			Text = string.IsNullOrEmpty(text) ? "" : text + ";";

			string[] words = text.Split(new[] { ' ', '(' }, System.StringSplitOptions.RemoveEmptyEntries);
			string first = words.Length > 0 ? words[0].ToUpper() : "";
			string second = words.Length > 1 ? words[1].ToUpper() : "";

			if (first == "") Type = SQLiteLineType.UNKNOWN;
			else if (first == "ENDIF" || (first == "END" && second == "IF")) Type = SQLiteLineType.ENDIF;
			else if (first == "IF") Type = SQLiteLineType.IF;
			else if (first == "SET") Type = SQLiteLineType.SET;
			else if (first == "PARAM" || first == "DECLARE") Type = SQLiteLineType.PARAM;
			else if (first == "SELECT") Type = SQLiteLineType.SELECT;
			else Type = SQLiteLineType.COMMAND;

			if (Type == SQLiteLineType.PARAM)
			{
				Parameters = text.Substring(text.IndexOf(' ') + 1).Split(',', ' ')
					.Where(x => x.StartsWith("@")).ToList();
			}
			else if (Type == SQLiteLineType.SET && text.Contains("="))
			{
				Variables.Add(text.Substring(text.IndexOf(' '), text.IndexOf('=') - text.IndexOf(' ')).Trim());
			}
		}

		public string Text { get; }
		public SQLiteLineType Type { get; }

		/// <summary>
		/// Names declared by a PARAM line.
		/// </summary>
		public List<string> Parameters { get; } = new List<string>();

		/// <summary>
		/// Names assigned by a SET line.
		/// </summary>
		public List<string> Variables { get; } = new List<string>();

		/// <summary>
		/// For an IF line, its matching ENDIF: where execution resumes when the condition fails.
		/// </summary>
		public SQLiteLine IfStatementExit { get; set; }
	}
}
