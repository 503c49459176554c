/*
 * Callback type receiving a list of hot buttons with the item browse parameters.
 */
using System.Collections.Generic;
using Shared.WebApi.Objects;

namespace Shared.ViewModels.Items
{
    public delegate void OnAddHotButtonsHandler(List<HotButton> hotButtons, ItemBrowseParameters parameters);
}
