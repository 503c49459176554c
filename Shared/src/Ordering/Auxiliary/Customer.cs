using System.Collections.Generic;
using Shared.Converters;

namespace Shared.Ordering.Auxiliary
{
    /// <summary>
    /// A customer an order is made for, as sent by the server or read from an offline row.
    /// </summary>
    public class Customer
    {
        public Customer()
        {
        }

        /// <summary>
        /// Reads the row by lower-case column names; a missing column gives "" (or 0 for sizes).
        /// </summary>
        public Customer(Dictionary<string, object> row)
        {
            Number = Change.ToString(row, "number");
            Name = Change.ToString(row, "name");
            Address = Change.ToString(row, "address");
            City = Change.ToString(row, "city");
            State = Change.ToString(row, "state");
            Zip = Change.ToString(row, "zip");
            Phone = Change.ToString(row, "phone");
            Rep = Change.ToString(row, "rep");
            Extra1 = Change.ToString(row, "extra1");
            Extra1Label = Change.ToString(row, "extra1label");
            Extra2 = Change.ToString(row, "extra2");
            Extra2Label = Change.ToString(row, "extra2label");
            Extra3 = Change.ToString(row, "extra3");
            Extra3Label = Change.ToString(row, "extra3label");
            HtmlDisplay = Change.ToString(row, "htmldisplay");
            HtmlFontSize = Change.ToDouble(row, "htmlfontsize");
            HtmlTileHeight = Change.ToDouble(row, "htmltileheight");
        }

        public string Number { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Phone { get; set; }
        public string Rep { get; set; }

        public string Extra1 { get; set; }
        public string Extra1Label { get; set; }
        public string Extra2 { get; set; }
        public string Extra2Label { get; set; }
        public string Extra3 { get; set; }
        public string Extra3Label { get; set; }

        public string HtmlDisplay { get; set; }
        public double HtmlFontSize { get; set; }
        public double HtmlTileHeight { get; set; }

        /// <summary>
        /// An extra value is shown only when it has a label.
        /// </summary>
        public string Extra1Display => string.IsNullOrEmpty(Extra1Label) ? "" : Extra1;
        public string Extra2Display => string.IsNullOrEmpty(Extra2Label) ? "" : Extra2;
        public string Extra3Display => string.IsNullOrEmpty(Extra3Label) ? "" : Extra3;

        public string Location => City + ", " + State + " " + Zip;

        /// <summary>
        /// "number - name", or the number alone when there is no name.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (string.IsNullOrEmpty(Name))
                {
                    return Number;
                }
                return Number + " - " + Name;
            }
        }

        /// <summary>
        /// Case-insensitive substring match on number, name, address or location.
        /// </summary>
        public bool MatchesSearchTerm(string term)
        {
            string t = (term ?? "").ToLower();
            foreach (string value in new[] { Number, Name, Address, Location })
            {
                if (value != null && value.ToLower().Contains(t))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
