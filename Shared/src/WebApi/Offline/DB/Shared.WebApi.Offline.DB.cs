/*
 * Runs a scripted offline procedure, read from a text file, against the local SQLite database and
 * returns one row set per SELECT statement. SQLiteProcedure loads the file into a list of
 * SQLiteLine statements, expanding run(...) lines into the statements of other procedure files,
 * then links each IF line to its matching ENDIF and gathers all declared variable names. Execute
 * walks that list on one connection, substituting the caller's ClientOfflineProperty values into
 * each statement's text, evaluating IF blocks, and letting SET statements add or update properties
 * that later lines see. SET values can come from a literal, a query or one of the built-in json_,
 * convert_upce and split_into_table helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using Xamarin.Forms;

using SQLite;

using Shared.ServiceInterfaces;
using Shared.Setup.Config;
using Shared.Setup;
using Newtonsoft.Json.Linq;

namespace Shared.WebApi.Offline.DB{
	/// <summary>
	/// Holds the rows of one SELECT, each row mapping column name to value.
	/// </summary>
	public class SQLiteResult{
		public List<Dictionary<string, object>> Rows = new List<Dictionary<string, object>>();

		public void Add(Dictionary<string,object> row){
			Rows.Add(row);
		}
	}

	/// <summary>
	/// Not thread-safe: commands, variables, lastLine and lastError are shared instance state
	/// rewritten by load and Execute.
	/// </summary>
	public class SQLiteProcedure{
		private IFileSystem FileSystem{ get { return DependencyService.Get<IFileSystem>(); } }
		private string sqliteDatabase{ get { return FileSystem.Path + "/Offline" + "/offline.sql"; } }

		/// <summary>
		/// False for procedures built to expand a run(...) line, so the IF/ENDIF links and variable
		/// list are only built once, by the outer procedure, over the spliced list.
		/// </summary>
		private bool runPostProcessing;

		private string lastLine = "";
		/// <summary>
		/// Text of the statement being run when Execute stopped, or of the last one run if none
		/// failed.
		/// </summary>
		public string LastLine{ get { return lastLine; } }

		private string lastError = "";
		public string LastError { get{ return lastError; } }

		private List<string> parameters = new List<string>();
		public List<string> Parameters { get { return parameters; } }

		private List<string> variables = new List<string>();
		public List<string> Variables { get { return variables; } }

		private List<SQLiteLine> commands = new List<SQLiteLine>();
		/// <summary>
		/// Lazily loads on first read; this is how a nested run(...) procedure gets loaded.
		/// </summary>
		public List<SQLiteLine> Commands {
			get {
				if (commands.Count == 0) {
					load ();
				}

				return commands;
			}
		} 

		/// <summary>
		/// Compared with the settings' PreviousDataDateTime so that newer offline data forces a
		/// reload.
		/// </summary>
		private DateTime lastLoadDateTime = DateTime.Now;

		private string fileName = "";
		private User user;
		private SettingsReader settingsReader;
		public SQLiteProcedure(string fileName, bool runPostProcessing=true){
			settingsReader = new SettingsReader (Settings.Instance);

			this.fileName = fileName;

			this.runPostProcessing = runPostProcessing;
		}

		/// <summary>
		/// Reloads when nothing is loaded yet, or when the offline data time in settings is later
		/// than this instance's last load.
		/// </summary>
		private bool requiresLoad(){
			if (commands.Count == 0) {
				return true;
			}

			if (Settings.Instance.Offline.PreviousDataDateTime.HasValue) {
				if (Settings.Instance.Offline.PreviousDataDateTime.Value.CompareTo (lastLoadDateTime) > 0) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Rebuilds all three lists from the file. Lines are trimmed, lines starting with "--" are
		/// dropped, and the rest are joined with spaces, so a statement may span lines and any ';'
		/// ends one.
		/// </summary>
		private void load(){
			parameters.Clear ();
			variables.Clear ();
			commands.Clear ();

			lastLoadDateTime = DateTime.Now;

			string filePath = FileSystem.Path + "/Offline" + "/" + fileName;
			string procedure = FileSystem.ReadAllText (filePath);

			string command = "";

			string[] lines = procedure.Split ('\n');
			foreach (string line in lines) {
				string parse_line = line.Replace ("\t", "").Replace("\r", "").Replace("\n", "").Trim();

				if (parse_line.StartsWith ("--"))
					continue;

				command += parse_line + " ";
			}

			string[] commandLines = command.Split (';');
			foreach (string c in commandLines) {
				if (c.ToLower ().Contains ("run(")) {
					// The nested procedure reads its own file and expands its own run(...) lines
					// the same way, and its statements replace this one in place.
					SQLiteProcedure subProc = new SQLiteProcedure (parseSubCommandFile (c), false);
					commands.AddRange (subProc.Commands);
				} else {
					commands.Add (new SQLiteLine (c.Replace ("\t", "").Replace("\r", "").Replace("\n", "").Trim ()));
				}
			}
			// Drops the empty pieces left by a trailing ';' or by consecutive semicolons.
			commands.RemoveAll (x => x.Text == "");

			if (runPostProcessing == true) {
				// Set variables
				List<SQLiteLine> ifStack = new List<SQLiteLine> ();
				foreach (SQLiteLine sqliteLine in commands) {
					if (sqliteLine.Type == SQLiteLineType.PARAM) {
						foreach (string param in sqliteLine.Parameters) {
							if (!Variables.Contains (param)) {
								Variables.Add (param);
							}
						}
					}

					foreach (string setVars in sqliteLine.Variables) {
						if (!Variables.Contains (setVars)) {
							Variables.Add (setVars);
						}
					}

					if (sqliteLine.Type == SQLiteLineType.IF) {
						ifStack.Add (sqliteLine);
					} else if (sqliteLine.Type == SQLiteLineType.ENDIF) {
						if (ifStack.Count > 0) {
							SQLiteLine ifLineEntry = ifStack [ifStack.Count - 1];
							ifStack.Remove (ifLineEntry);
							ifLineEntry.IfStatementExit = sqliteLine;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the text between the first '(' and the first ')', so "run(sub.sql)" gives
		/// "sub.sql".
		/// </summary>
		private string parseSubCommandFile(string line){
			int start = line.IndexOf ('(');
			int end = line.IndexOf (')');
			return line.Substring(start+1, end-start-1);
		}

		/// <summary>
		/// Runs every loaded statement in order on one connection and returns the SELECT results in
		/// the order they ran. The properties list is modified in place by SET lines. Any exception
		/// ends the run early: the remaining statements are skipped, LastError and the log get the
		/// message, and results gathered so far are still returned.
		/// </summary>
		public List<SQLiteResult> Execute(User user, List<ClientOfflineProperty> properties){
			writeLoggingLine ("***************** " + fileName + " ********************");
			List<string> logThis = new List<string> ();
			foreach (ClientOfflineProperty prop in properties) {
				string propStr = prop.Parameter + " = " + prop.Value;
				writeLoggingLine (propStr);
				logThis.Add (propStr);
			}
			writeLoggingLine ("*******************************************************");
			
			if (requiresLoad ()) {
				load ();
			}

			lastError = "";
			lastLine = "";
			List<SQLiteResult> result = new List<SQLiteResult> ();
			try{
				using (SQLiteConnection conn = new SQLiteConnection (sqliteDatabase, true)) {
					SQLiteCommand cmd = conn.CreateCommand ("");
					// Value 2 makes SQLite keep temporary tables and indices in memory.
					cmd.CommandText = "PRAGMA temp_store = 2;";
					cmd.ExecuteNonQuery ();
					SQLiteLine ifSkip = null;
					foreach (SQLiteLine sqliteLine in commands) {
						// While skipping a false IF, every line up to and including its matching
						// ENDIF is passed over. Nested IFs inside the skipped block are never
						// looked at.
						if (ifSkip != null) {
							if (sqliteLine == ifSkip) {
								ifSkip = null;
							}
							continue;
						}

						lastLine = sqliteLine.Text;
						writeLoggingLine ("L:"+lastLine);

						SQLiteLineType type = sqliteLine.Type;
						switch (type) {
						case SQLiteLineType.IF:
							{
								// The condition is taken between the first and last spaces, so the
								// text needs a trailing word. For "IF @A = 'B' THEN", block is "@A
								// = 'B'", giving left "@A", com "=" and right "B"; a right side
								// with spaces keeps them.
								int start = sqliteLine.Text.IndexOf (' ');
								int end = sqliteLine.Text.LastIndexOf (' ');
								string block = sqliteLine.Text.Substring (start, end - start).Trim ();
								string left = block.Substring (0, block.IndexOf (' ')); block = block.Substring (block.IndexOf (' ') + 1);
								string com = block.Substring (0, block.IndexOf (' ')); block = block.Substring (block.IndexOf (' ') + 1);
								string right = block.Replace ("'", "");

								bool doThis = false;
								// The left side is resolved through the properties and the quotes
								// are then stripped, so it compares as bare text; a name that
								// isn't a property stays as literal text.
								string leftValue = prepareCommandText (left, properties).Replace ("'", "");
								if (com == "=" && leftValue == right) {
									doThis = true;
								} else if ((com == "<>" || com == "!=") && leftValue != right) {
									doThis = true;
								} else if (com == "LIKE" && leftValue.Contains (right)) {
									doThis = true;
								} else if (com == "NOTLIKE" && !leftValue.Contains (right)) {
									doThis = true;
								} else if (com == ">" && Convert.ToDouble (leftValue) > Convert.ToDouble(right)) {
									doThis = true;
								} else if (com == "<" && Convert.ToDouble (leftValue) < Convert.ToDouble(right)) {
									doThis = true;
								}

								// A true condition just continues, so the lines inside the block
								// run and the ENDIF line itself matches no case below.
								if (doThis)
									continue;

								// When the IF has no matching ENDIF this stays null, and nothing
								// is skipped.
								ifSkip = sqliteLine.IfStatementExit;
							}
							break;
						case SQLiteLineType.SET:
							{
								// Takes the text after the first space and drops its final
								// character before splitting at the first '='. "SET @X = 5;" would
								// give attribute "@X" and value "5".
								string variable = sqliteLine.Text.Substring (sqliteLine.Text.IndexOf (' ')).Trim();
								variable = variable.Substring (0, variable.Length - 1);
								string attribute = variable.Substring(0, variable.IndexOf('=')).Trim();
								string value = variable.Substring(variable.IndexOf('=') + 1).Trim();

								// Checks run in this order, so a value containing both "json_" and
								// "select " is treated as a JSON function.
								if (value.ToLower().Contains("json_")) {
									value = performJsonFunction (value, properties);
								} else if (value.ToLower().Contains("convert_upce")) {
									value = performConvertUPCE (value, properties);
								} else if (value.ToLower().Contains("split_into_table")) {
									value = performSplitIntoTable (value, properties, cmd);
								} else if (value.ToLower().Contains("select ")) {
									cmd.CommandText = prepareCommandText (value, properties);
									value = "";
									List<Dictionary<string, object>> allrows = cmd.ExecuteQuery ();
									// Only the first column of the first row is kept; no rows or a
									// null value gives "".
									if (allrows.Count > 0) {
										KeyValuePair<string,object> firstColumn = allrows [0].First ();
										value = firstColumn.Value == null ? "" : firstColumn.Value.ToString ();
									}
								} else {
									value = value.Replace ("'", "");
								}

								// Later statements see the new value because prepareCommandText
								// reads this same list.
								ClientOfflineProperty existing = properties.FirstOrDefault (x => x.Parameter == attribute);
								if (existing != null) {
									// Update
									existing.Value = value;
								} else {
									properties.Add (new ClientOfflineProperty (attribute, value, true));
								}
							}
							break;
						case SQLiteLineType.COMMAND: 
							{
								cmd.CommandText = prepareCommandText (sqliteLine.Text, properties);
								cmd.ExecuteNonQuery ();
							}
							break;
						case SQLiteLineType.SELECT: 
							{
								cmd.CommandText = prepareCommandText (sqliteLine.Text, properties);
								List<Dictionary<string, object>> allrows = cmd.ExecuteQuery ();
								SQLiteResult addResult = new SQLiteResult ();
								foreach (Dictionary<string,object> row in allrows) {
									addResult.Add (row);
								}
								result.Add (addResult);
							}
							break;
						}
					}
					conn.Close ();
				}
			} catch (Exception ex){
				lastError = ex.Message;
				// LastLine still holds the statement that failed.
				writeLoggingLine ("ERROR: " + ex.Message + " at line:"+LastLine);
			}

			// Reporting failures are ignored so they can't change the returned result.
			try {
				if (settingsReader.OfflineDebugLog) {
					List<string> reportLog = new List<string> ();
					reportLog.Add ("***** BEGIN: " + fileName + " *****");
					foreach (string log in logThis) {
						reportLog.Add (log);
					}
					if (!string.IsNullOrEmpty (lastError)) {
						reportLog.Add ("\tERROR: " + lastError);
					}
					reportLog.Add ("*****   END: " + fileName + " *****");
					reportLog.Add ("");
					WebApiOfflineV2 webApiOffline = new WebApiOfflineV2 ();
					webApiOffline.ReportOfflineCallLogs (user, reportLog);
				}
			} catch { }

			return result;
		}

		/// <summary>
		/// Appends a timestamped, tab-separated line to offlinelog.txt; any file error is
		/// swallowed.
		/// </summary>
		void writeLoggingLine(string text){
			try {
				IFileSystem fileSystem = DependencyService.Get<IFileSystem>();
				fileSystem.AppendLine (fileSystem.Path + "/offlinelog.txt", DateTime.Now.ToString () + "\t-\t"+ text);
			} catch{}
		}

		/// <summary>
		/// Splits a resolved value into rows of a freshly recreated table and returns the number of
		/// rows as text. For example, value "a;b;;c" split on ";" inserts a, b and c and returns
		/// "3". With fewer than three arguments nothing is touched and "0" is returned.
		/// </summary>
		private string performSplitIntoTable(string text, List<ClientOfflineProperty> properties, SQLiteCommand cmd){
			int start = text.IndexOf ('(');
			int end = text.LastIndexOf (')');
			// The arguments lie between the first '(' and the last ')'.
			string block = text.Substring (start+1, end - start-1);
			List<string> arguments = splitContained (block, ',');
			if (arguments.Count < 3) {
				return "0";
			}

			string value = arguments[0];
			string tableName = arguments[1];
			string splitOn = arguments [2];

			value = prepareCommandText (value, properties).Replace ("'", "");

			cmd.CommandText = "DROP TABLE IF EXISTS " + tableName;
			cmd.ExecuteNonQuery ();

			cmd.CommandText = "CREATE TABLE " + tableName + " (Value nvarchar(100))";
			cmd.ExecuteNonQuery ();

			// Empty pieces are dropped, so the count and the table only include non-empty entries.
			string[] lines = value.Split (new string[]{ splitOn }, StringSplitOptions.RemoveEmptyEntries);
			foreach (string line in lines) {
				cmd.CommandText = "INSERT INTO " + tableName + " (Value) VALUES ('" + line.Trim () + "')";
				cmd.ExecuteNonQuery ();
			}

			return lines.Length.ToString();
		}
			
		//split_into_table(@MultientryBarcodeText, TEMP_Multi, ;)
		private List<string> splitContained(string text, char split){
			List<string> result = new List<string> ();

			// The lookahead matches a separator only when an even number of single quotes follows
			// it, so separators inside quotes are kept. "'a,b',c" splits into "a,b" and "c" once
			// the quotes are removed.
			string[] results = Regex.Split (text, split.ToString() + "(?=(?:[^']*'[^']*')*(?![^']*'))");

			foreach (string line in results) {
				result.Add (line.Replace ("'", ""));
			}

			return result;
		}

		/// <summary>
		/// Expands an 8-digit UPC-E value to a 12-digit UPC-A string. Digits 2–7 are used; the
		/// first and last input digits are ignored, and the number system is always written as "0".
		/// Any other length is returned unchanged after substitution. For example, "04252614" gives
		/// X1..X6 = 4,2,5,2,6,1, so upc1 "42100" and upc2 "00526", and the result is "04210000526"
		/// followed by check digit "4".
		/// </summary>
		private string performConvertUPCE(string text, List<ClientOfflineProperty> properties){
			string functionName = text.Substring (0, text.IndexOf ('(')).ToLower ();
			string param = text.Substring (text.IndexOf ('('));
			param = param.Substring (1, param.Length - 2);

			string value = "";
			string prefix = "";
			if (param.Contains (",")) {
				value = param.Substring (0, param.IndexOf (',')).Trim();
				prefix = param.Substring (param.IndexOf (',') + 1).Trim();
				// Strips the first and last characters, which are expected to be quotes, from the
				// second argument.
				prefix = prefix.Substring (1, prefix.Length - 2);
			} else {
				value = param;

			}

			value = prepareCommandText (value, properties).Replace("'","");
			if (value.Length != 8) {
				// Not a valid UPC
				return value;
			}

			string UPCEFive= value.Substring (1, 6);
			string X1 = UPCEFive.Substring (0, 1);
			string X2 = UPCEFive.Substring (1, 1);
			string X3 = UPCEFive.Substring (2, 1);
			string X4 = UPCEFive.Substring (3, 1);
			string X5 = UPCEFive.Substring (4, 1);
			string X6 = UPCEFive.Substring (5, 1);
			string upc1 = "";
			string upc2 = "";
			// The last of the six digits chooses where the manufacturer and product digits go and
			// where zeros are padded in.
			switch (X6) {
			case "0":
				{
					upc1 = X1 + X2 + X6 + "00";
					upc2 = "00" + X3 + X4 + X5;
				}
				break;
			case "1":
				{
					upc1 = X1 + X2 + X6 + "00";
					upc2 = "00" + X3 + X4 + X5;
				}
				break;
			case "2":
				{
					upc1 = X1 + X2 + X6 + "00";
					upc2 = "00" + X3 + X4 + X5;
				}
				break;
			case "3":
				{
					upc1 = X1 + X2 + X3 + "00";
					upc2 = "000" + X4 + X5;
				}
				break;
			case "4":
				{
					upc1 = X1 + X2 + X3 + X4 + "0";
					upc2 = "0000" + X5;
				}
				break;
			default:
				{
					upc1 = X1 + X2 + X3 + X4 + X5;
					upc2 = "0000" + X6;
				}
				break;
			}

			string completeValue = "0" +  upc1 + upc2;
			string checkDigit = CalcCheckDigit (completeValue);

			return completeValue + checkDigit;
		}
			
		/// <summary>
		/// Weights odd positions by 7 and even positions by 9 and keeps the last digit. This equals
		/// the usual 3-and-1 UPC rule, because 7 and 9 are −3 and −1 modulo 10. For "04210000526"
		/// the sums are 13×7 + 7×9 = 154, giving '4'.
		/// </summary>
		private string CalcCheckDigit(string strMsg){
			// Calculate the odd sum using the rule(s) provided
			int oddSum = 0;
			for (int i = 1; i <= 11; i++) {
				string strDigit = strMsg.Substring (i - 1, 1);
				if (isOdd (i) == true) {
					oddSum += (Convert.ToInt32 (strDigit) * 7);
				} else {
					oddSum += (Convert.ToInt32 (strDigit) * 9);
				}
			}

			// Take the low-order digit of the sum to complete calcuations
			oddSum = oddSum % 10;
			// Adds '0' (0x30) to turn the digit 0–9 into its character.
			oddSum += 0x30;

			char c = (char)oddSum;
			return c.ToString();
		}
			
		private bool isEven(int y) { if ((y % 2) != 1) return true; else return false; }//function determines if number is even
		private bool isOdd(int y) { return !isEven(y); }//function determines if number is odd

		/// <summary>
		/// Evaluates a json_ function and returns its result as text, or "" for an unknown name.
		/// The first argument is resolved through substituteValues and then has its outer
		/// characters stripped before parsing. For an array, jo is its first element. Text that
		/// fails to parse leaves both jo and ja null.
		/// </summary>
		private string performJsonFunction(string text, List<ClientOfflineProperty> properties){
			string result = "";
			string functionName = text.Substring (0, text.IndexOf ('(')).ToLower ();
			string param = text.Substring (text.IndexOf ('('));
			param = param.Substring (1, param.Length - 2);

			string value = "";
			string value2 = "";
			if (param.Contains (",")) {
				value = param.Substring (0, param.IndexOf (',')); 
				value2 = param.Substring (param.IndexOf (',') + 1).Trim();
				// The second argument loses its first and last characters, meant to be its quotes.
				value2 = value2.Substring (1, value2.Length - 2).Trim();
			} else {
				value = param;
			}
			value = substituteValues (value, properties);

			JObject jo = null;
			JArray ja = null;
			try{
				string json = value.Substring(1,value.Length-2);
				if (json.StartsWith ("[")) {
					ja = JArray.Parse (json);
					if (ja.Count > 0) {
						jo = (JObject)ja [0];
					}
				} else {
					jo = JObject.Parse (json);
				}
			} catch { }
			switch (functionName) {
			case "json_extract":
				{
					if (jo != null) {
						// A path such as "$[2].name" gives index "2" and key "name". "$.name" or
						// "$[0].name" read from jo, so the first element of an array. A missing
						// key or an out-of-range index gives "".
						string index = value2.Substring (0, value2.IndexOf ('.')).Replace ("$", "").Replace ("[", "").Replace ("]", "");
						string key = value2.Substring (value2.IndexOf ('.') + 1);
						if (index == "" || index == "0") {
							result = jo [key]?.ToString () ?? "";
						} else if (ja != null) {
							int intindex = 0;
							int.TryParse (index, out intindex);
							if (intindex < ja.Count) {
								result = ((JObject)ja [intindex]) [key]?.ToString () ?? "";
							}
						}
					}
				}
				break;
			case "json_contains":
				{
					if (jo != null || ja != null) {
						// Only the first property of the search object is compared. The result is
						// "1" if any array element, or the single object, has that property with
						// the same string value.
						JObject search = JObject.Parse (value2);
						string key = "";
						string val = "";
						foreach (JProperty prop in search.Properties()) {
							key = prop.Name;
							val = prop.Value?.ToString () ?? "";
							break;
						}

						result = "0";
						if (ja != null) {
							foreach (JObject item in ja) {
								foreach (JProperty prop in item.Properties()) {
									if(key == prop.Name){
										if(val == (prop.Value?.ToString() ?? "")){
											result = "1";
											break;
										}
									}
								}
								if(result == "1")
									break;
							}
						} else {
							foreach(JProperty prop in jo.Properties()){
								if(key == prop.Name){
									if(val == (prop.Value?.ToString() ?? "")){
										result = "1";
										break;
									}
								}
							}
						}
					} else {
						result = "0";
					}
				}
				break;
			case "json_length":
				{
					// An array gives its element count, a single object counts as 1, and
					// unparseable input gives "0".
					if (ja != null) {
						int count = ja.Count;
						result = count.ToString ();
					} else if (jo != null) {
						result = "1";
					} else {
						return "0";
					}
				}
				break;
			case "json_get":
				{
					result = "";
					if (ja != null) {
						// "$[1]" selects element 1 of an array of plain values. Any other input
						// gives "".
						string indexvalue = value2.Replace ("$", "").Replace ("[", "").Replace ("]", "");
						int index = 0;
						int.TryParse (indexvalue, out index);
						if (index < ja.Count) {
							result = ((JValue)ja [index]).Value.ToString ();
						}
					}
				}
				break;
			case "json_search":
				result = "";
				// value2 holds "field','value" after its outer quotes are stripped. The leftover
				// quotes are removed from each token before matching.
				string[] tokens = value2.Split (new char[]{ ',' });
				string searchfield = tokens [0].Replace ("'", "").Trim ();
				string searchvalue = tokens [1].Replace ("'", "").Trim ();
				if (ja != null) {
					foreach (JObject item in ja) {
						foreach (JProperty prop in item.Properties()) {
							// Names and values are compared ignoring case. With no break, the last
							// matching element's JSON is returned.
							if (string.Equals (prop.Name, searchfield, StringComparison.OrdinalIgnoreCase) && prop.Value.ToString ().ToLower () == searchvalue.ToLower ()) {
								result = item.ToString ();
							}
						}
					}
				}
				break;
			}
			return result;
		}
			
		/// <summary>
		/// Replaces each property name with its value as a quoted SQL literal, doubling inside
		/// quotes, so "O'Brien" becomes 'O''Brien'. Properties go first, so only declared variables
		/// that were never set become ''. Replacement is plain substring matching in list order.
		/// </summary>
		private string prepareCommandText(string command, List<ClientOfflineProperty> properties){
			foreach(ClientOfflineProperty property in properties){
				command = command.Replace(property.Parameter, "'" + (property.Value ?? "").Replace("'", "''") + "'");
			}

			foreach(string variable in Variables){
				command = command.Replace(variable, "''");
			}
				
			return command;
		}

		/// <summary>
		/// Same substitution as prepareCommandText but without doubling quotes. The result feeds
		/// JSON parsing rather than SQL.
		/// </summary>
		private string substituteValues(string text, List<ClientOfflineProperty> properties){
			foreach(ClientOfflineProperty property in properties){
				text = text.Replace(property.Parameter, "'" + property.Value + "'");
			}

			foreach(string variable in Variables){
				text = text.Replace(variable, "''");
			}

			return text;
		}

	}
}
