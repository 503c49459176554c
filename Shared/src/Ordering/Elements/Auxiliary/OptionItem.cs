using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using SQLite;
using Shared.Converters;

namespace Shared.Ordering.Elements.Auxiliary
{
    #region OptionItem

    public class OptionItem : INotifyPropertyChanged
    {
        private int quantity;

        public OptionItem()
        {
        }

        /// <summary>
        /// The row's "optionid" goes into OptionOfflineId as text. The numeric OptionId is not set
        /// here and stays 0, and Value is not read.
        /// </summary>
        public OptionItem(Dictionary<string, object> row)
        {
            OptionOfflineId = Change.ToString(row, "optionid");
            OptionItemId = Change.ToString(row, "optionitemid");
            Abbrev = Change.ToString(row, "abbrev");
            Description = Change.ToString(row, "description");
        }

        public long OptionId { get; set; }
        public string OptionOfflineId { get; set; }
        public string OptionItemId { get; set; }
        public string Abbrev { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// This holds some information to pass back to plugin as one alternative of what the plugin provides to the input.
        /// </summary>
        public string Value { get; set; }

        #region Ignores

        /// <summary>
        /// This is neither stored nor serialized. PropertyChanged fires only on a real change, so
        /// assigning the same number again raises nothing. The handler is copied to a local so an
        /// unsubscribe between the check and the call cannot null it.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public int Quantity
        {
            get => quantity;
            set
            {
                if (quantity != value)
                {
                    quantity = value;
                    var handler = PropertyChanged;
                    if (handler != null)
                    {
                        handler(this,
                            new PropertyChangedEventArgs(nameof(Quantity)));
                    }
                }
            }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Clone is not a deep copy but just getting the value copied from instance to another instance. Or try to
        /// build a new instance with just necessary values.
        /// </summary>
        /// <returns></returns>
        public OptionItem Clone()
        {
            // The copy keeps only the id, description and abbreviation. OptionId, OptionOfflineId,
            // Value and Quantity go back to their defaults, and the copy starts with no
            // subscribers.
            return new OptionItem
            {
                OptionItemId = OptionItemId,
                Description = Description,
                Abbrev = Abbrev
            };
        }
    }

    #endregion
}
