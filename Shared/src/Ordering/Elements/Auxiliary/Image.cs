/*
 * Holds a file name read from a row's filename key, or left unset when built empty.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Shared.Converters;
using static Shared.Converters.Change;

namespace Shared.Ordering.Elements.Auxiliary {
    public class Image {

        public Image() {}
        public Image(Dictionary <string,object> row) {
            FileName = Change.ToString(row, "filename");
        }

        public string FileName {get;set;}
    }
}
