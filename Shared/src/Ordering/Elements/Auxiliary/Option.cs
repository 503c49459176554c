/*
 * Describes one input option and its optional JSON settings. An Option can be built empty, from
 * separate values, or from a database-style row read through Change. Its Parameter string is
 * parsed on demand into an OptionParameter, whose field initializers supply defaults for anything
 * the JSON leaves out. ValueDescription and the HasAction checks read the chosen Value and the
 * parsed settings.
 */
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

using SQLite;

using Shared.Converters;
using Shared.Serializers;

namespace Shared.Ordering.Elements.Auxiliary
{
    /// <summary>
    /// required	True if user is required to make a selection; otherwise, false.
    /// parameter	Maps to major parameters for numeric, length, date, money, and custom; otherwise, empty.
    /// </summary>
    #region Option

    public class Option
    {
        public Option()
        {
        }

        /// <summary>
        /// This overload takes type before key, while the eight-argument one takes key before type,
        /// so positional calls must follow each signature.
        /// </summary>
        public Option(string type, string key, string description)
        {
            Type = type;
            Key = key;
            Description = description;
        }

        public Option(
            string optionid,
            string key,
            string type,
            string description,
            bool required,
            bool popup,
            string parameter,
            string value
        )
        {
            OptionId = optionid;
            Type = type;
            Key = key;
            Description = description;
            Required = required;
            Popup = popup;
            Parameter = parameter;
            // The value argument fills DefaultValue, not Value, so a freshly built option has no
            // current selection.
            DefaultValue = value;
        }

        public Option(Dictionary<string, object> row)
        {
            // Only this constructor starts OptionItems as an empty list; the others leave it null,
            // which ValueDescription treats as having no items.
            OptionItems = new List<OptionItem>();
            OptionId = Change.ToString(row, "optionid");
            Type = Change.ToString(row, "type");
            Key = Change.ToString(row, "key");
            Description = Change.ToString(row, "description");
            Required = Change.ToBool(row, "required");
            Popup = Change.ToBool(row, "popup");
            Parameter = Change.ToString(row, "parameter");
            DefaultValue = Change.ToString(row, "defaultvalue");
        }

        #region Properties (Public)

        public string OptionId { get; set; }
        public string Type { get; set; }
        public string Key { get; set; }
        public string Description { get; set; }
        public bool Required { get; set; }
        public bool Popup { get; set; }

        public string Parameter { get; set; }

        #region Ignores

        public bool UserInteracted { get; set; } = false;

        public string Value { get; set; }

        public string ValueDescription
        {
            get
            {
                if (OptionItems == null)
                {
                    return "";
                }

                // Takes the first item whose Abbrev equals Value and returns its Description; with
                // no such item the result is an empty string.
                var item = OptionItems.FirstOrDefault(x => x.Abbrev == Value);
                if (item == null)
                {
                    return "";
                }

                return item.Description;
            }
        }

        [JsonIgnore]
        [Ignore]
        public OptionParameter OptionParameter
        {
            get
            {
                // Only a string that starts with "{" and ends with "}" is parsed. Anything else,
                // any parse failure and any null result all yield a new default OptionParameter,
                // so this never returns null. Each read parses again, so changes made to a
                // returned instance are not written back to Parameter.
                if (!string.IsNullOrEmpty(Parameter) && Parameter.StartsWith("{")
                    && Parameter.EndsWith("}"))
                {
                    OptionParameter op = null;
                    try
                    {
                        op = Serializers.JSON.Deserialize<OptionParameter>(Parameter);
                    }
                    catch
                    {
                        // do nothing
                    }

                    if (op == null)
                    {
                        op = new OptionParameter();
                    }

                    return op;
                }

                return new OptionParameter();
            }
        }

        public bool HasActionColor()
        {
            // Each OptionParameter access here parses Parameter again; an empty ColorOnAction, the
            // default, counts as no action colour.
            if (OptionParameter != null && !string.IsNullOrEmpty(OptionParameter.ColorOnAction))
            {
                return true;
            }

            return false;
        }

        public bool HasActionText()
        {
            if (OptionParameter != null && !string.IsNullOrEmpty(OptionParameter.TextOnAction))
            {
                return true;
            }

            return false;
        }

        public string DefaultValue { get; set; }

        [Ignore]
        public List<OptionItem> OptionItems { get; set; }

        #endregion

        #endregion

    }

    #endregion

    #region OptionParameter

    public class OptionParameter
    {
        public OptionParameter()
        {
        }

        #region Fields

        /// <summary>
        /// These initializers stay in place for any field the Parameter JSON omits. For example,
        /// MinLength and MaxLength stay -1, and MinDecimal and MaxDecimal span the whole float
        /// range.
        /// </summary>
        public string Type = "";
        public string Value = "";

        public int OverrideCost = -1;

        public int DisplayField = -1;
        public string DisplayLabel = "";
        public string DisplayColor = "";

        public string DefaultToMeta = "";

        public string ColorOnAction = "";
        public string TextOnAction = "";

        public string OkayText = "";

        public string Url = "";

        public string Keypads = "";

        public int MinLength = -1;
        public int MaxLength = -1;

        public float MinDecimal = float.MinValue;
        public float MaxDecimal = float.MaxValue;

        public string[] Category = new string[0];

        public bool DefaultToPrevious = false;

        public bool IsSequential = false;

        public bool AutoIncIfSingle = false;

        public System.DateTime? MinDate = null;
        public System.DateTime? MaxDate = null;

        #endregion
    }

    #endregion
}
