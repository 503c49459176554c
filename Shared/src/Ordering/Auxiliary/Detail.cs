namespace Shared.Ordering.Auxiliary
{
    /// <summary>
    /// One labelled line of AR header information shown above the invoices.
    /// </summary>
    public class Detail
    {
        public Detail()
        {
        }

        public Detail(string label, string value)
        {
            Label = label;
            Value = value;
        }

        public string Label { get; set; }
        public string Value { get; set; }
    }
}
