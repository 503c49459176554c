/*
 * Callback type carrying the item browse filter that was applied.
 */
using Shared.WebApi.Objects;

namespace Shared.ViewPopups.Filtering
{
    public delegate void OnBrowseFilterAppliedHandler(ItemBrowseFilter filter);
}
