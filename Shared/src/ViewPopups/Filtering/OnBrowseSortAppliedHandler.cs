/*
 * Callback type carrying the item browse sort that was applied.
 */
using Shared.WebApi.Objects;

namespace Shared.ViewPopups.Filtering
{
    public delegate void OnBrowseSortAppliedHandler(ItemBrowseSort sort);
}
