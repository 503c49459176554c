/*
 * Exposes the history list from an item's details for a popup to bind to. The property holds the
 * item's own list, not a copy.
 */
using Shared.Ordering.Elements;
using Shared.Ordering;
using Shared.ViewModels.Base;
using System.Collections.Generic;

namespace Shared.ViewModels.History
{
    public class HistoryPopupViewModel : Shared.ViewModels.Base.BasePopupViewModel
    {
        public List<Shared.Ordering.Elements.Auxiliary.History> History { get; set; }

	    public HistoryPopupViewModel(Item item)
        {
            this.History = item.Details.HistoryList;
        }
    }
}
