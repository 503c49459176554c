/*
 * Formats an Entry's text against a mask. Each 'X' in Mask is a free slot, and every other mask
 * character is a literal that is inserted at its index once the typed text reaches that index.
 * SetPositions turns the mask into an index-to-literal map whenever Mask changes, and the
 * TextChanged handler trims overlong text and inserts missing literals.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Shared.Behaviors
{
    //This class allows an entry to have idealized forms of punctuation appended as the user
    //enters certain digits or characters.
    public class MaskedBehavior : Behavior<Entry>
    {
        /// <summary>
        /// The propertyChanged callback rebuilds the positions when Mask is set through binding or
        /// styles, which bypass the CLR setter below.
        /// </summary>
        public static readonly BindableProperty MaskProperty =
            BindableProperty.Create("Mask", typeof(string), typeof(MaskedBehavior), null,
                propertyChanged: (bindable, oldValue, newValue) => ((MaskedBehavior)bindable).SetPositions());

        public string Mask
        {
            get => (string)GetValue(MaskProperty);
            set
            {
                SetValue(MaskProperty, value);
                SetPositions();
            }
        }

        private IDictionary<int, char> _positions;

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        void SetPositions()
        {
            if (string.IsNullOrEmpty(Mask))
            {
                _positions = null;
                return;
            }

            // Example: "(XXX) XXX-XXXX" gives {0:'(', 4:')', 5:' ', 9:'-'}.
            var positions = new Dictionary<int, char>();
            for (var i = 0; i < Mask.Length; i++)
            {
                if (Mask[i] != 'X')
                {
                    positions.Add(i, Mask[i]);
                }
            }

            _positions = positions;
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            var entry = sender as Entry;
            var input = entry.Text;

            if (string.IsNullOrWhiteSpace(input) || _positions == null)
            {
                return;
            }

            // Text longer than the mask loses its last character. Assigning Text raises
            // TextChanged again, which re-runs this handler on the shorter text.
            if (input.Length > Mask.Length)
            {
                entry.Text = input.Remove(input.Length - 1);
                return;
            }

            foreach (var position in _positions)
            {
                if (input.Length >= position.Key + 1)
                {
                    var charValue = position.Value.ToString();
                    // Example with the mask above: typing "5" gives length 1, and index 0 holds
                    // '5', not '(', so the text becomes "(5".
                    if (input.Substring(position.Key, 1) != charValue)
                    {
                        input = input.Insert(position.Key, charValue);
                    }
                }
            }

            // Assigning only when the text changed keeps the handler from re-triggering itself
            // without end.
            if (entry.Text != input)
            {
                entry.Text = input;
            }
        }
    }
}
