using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Shared.Converters;
using Shared.Serializers;

namespace Shared.Ordering.Auxiliary
{
    /// <summary>
    /// An order instruction (meta prompt): the question, its type ("text", "date", "list",
    /// "checkbox", "button", ...), the answer in Value (or ValueSet for several answers) and, for
    /// list types, the choices in Items. Parameter holds the type's settings as JSON (or a plain
    /// URL for PDF instructions).
    /// </summary>
    public class Instruction
    {
        public class InstructionParameters
        {
            public string Type { get; set; } = "";
            public string Value { get; set; }
            public string Url { get; set; }
            public string OkayText { get; set; }
            public string ButtonText { get; set; }
            public string ButtonMessage { get; set; }
            public bool AllowDismissal { get; set; }
            public bool EnableFiltering { get; set; }
            public int MaxLength { get; set; }
            public DateTime? MinDate { get; set; }
            public DateTime? MaxDate { get; set; }
            public double HtmlFontSize { get; set; }
            public double HtmlItemHeight { get; set; }
            public string DefaultBackcolor { get; set; }
            public string ActiveBackcolor { get; set; }
            public string SelectedBackcolor { get; set; }
        }

        public Instruction()
        {
        }

        /// <summary>
        /// Reads the row by lower-case column names; the items come from a separate result set.
        /// </summary>
        public Instruction(Dictionary<string, object> row)
        {
            Key = Change.ToString(row, "key");
            Description = Change.ToString(row, "description");
            Type = Change.ToString(row, "type");
            Parameter = Change.ToString(row, "parameter");
            Value = Change.ToString(row, "value");
            Required = Change.ToBool(row, "required");
            Alert = Change.ToBool(row, "alert");
            BlockSave = Change.ToBool(row, "blocksave");
        }

        public string Key { get; set; }
        public string Description { get; set; }
        public string Type { get; set; } = "";
        public string Value { get; set; }
        public List<string> ValueSet { get; set; } = new List<string>();
        public List<InstructionItem> Items { get; set; } = new List<InstructionItem>();

        /// <summary>
        /// Required instructions make the header incomplete until answered; Alert ones only warn.
        /// </summary>
        public bool Required { get; set; }
        public bool Alert { get; set; }

        /// <summary>
        /// When set, picking a list answer does not save the header by itself.
        /// </summary>
        public bool BlockSave { get; set; }

        private string parameter;
        private InstructionParameters instructionParameter;

        public string Parameter
        {
            get { return parameter; }
            set { parameter = value; instructionParameter = null; }
        }

        /// <summary>
        /// Parameter read as JSON on first use; null when it is empty or not JSON.
        /// </summary>
        [JsonIgnore]
        public InstructionParameters InstructionParameter
        {
            get
            {
                if (instructionParameter == null && !string.IsNullOrEmpty(parameter))
                {
                    try { instructionParameter = JSON.Deserialize<InstructionParameters>(parameter); }
                    catch { }
                }
                return instructionParameter;
            }
        }
    }
}
