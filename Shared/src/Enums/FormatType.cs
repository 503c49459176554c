/*
 * Names two format kinds, one for labels and one for receipts.
 */
namespace Shared.Enums
{
    public enum FormatType
    {
        LabelFormat,
        ReceiptFormat
    }
}
