using Shared.WebApi.Objects;

namespace Shared.Ordering.Auxiliary
{
    /// <summary>
    /// One chosen level of an order type: the prompt it answers (Key) and the chosen abbreviation
    /// (Value).
    /// </summary>
    public class Type
    {
        public Type()
        {
        }

        public Type(string key, string value, string description, bool onlyOne, TypePromptItem promptItem = null)
        {
            Key = key;
            Value = value;
            Description = description;
            OnlyOne = onlyOne;
            PromptItem = promptItem;
        }

        public string Key { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Only one unsent order of this type may exist per customer.
        /// </summary>
        public bool OnlyOne { get; set; }

        /// <summary>
        /// The prompt item the type was chosen from, when it was chosen from a list.
        /// </summary>
        public TypePromptItem PromptItem { get; set; }
    }
}
