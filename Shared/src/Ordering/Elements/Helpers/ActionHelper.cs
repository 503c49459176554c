using System.Collections.Generic;
using System.Linq;
using Shared.Controls.Buttons;

namespace Shared.Ordering.Elements.Helpers
{
    /// <summary>
    /// The tile action buttons of an item: the built-in keyword tiles first, then the item's own
    /// actions. Which ones show is decided by each TileActionViewModel.
    /// </summary>
    public class ActionHelper
    {
        /// <summary>
        /// Returns true when the tile needs to refresh after the action.
        /// </summary>
        public delegate bool OnTileActionClickedHandler(TileActionViewModel model);

        private static readonly string[] keywords = { "uom", "history", "substitute", "prebook", "component" };

        private Item item;
        private bool allowCustomActions;
        private List<TileActionViewModel> actionModels;

        public OnTileActionClickedHandler OnTileActionClicked { get; set; }

        public ActionHelper(Item item, bool allowCustomActions)
        {
            this.item = item;
            this.allowCustomActions = allowCustomActions;
        }

        /// <summary>
        /// Built on first read, after OnTileActionClicked has been set by the initializer.
        /// </summary>
        public List<TileActionViewModel> ActionModels
        {
            get
            {
                if (actionModels == null)
                {
                    List<string> actions = new List<string>(keywords);
                    if (item.Details != null) actions.AddRange(item.Details.TileActions);

                    actionModels = new List<TileActionViewModel>();
                    for (int i = 0; i < actions.Count; i++)
                    {
                        actionModels.Add(new TileActionViewModel(item, actions[i], clicked, allowCustomActions, i));
                    }
                }
                return actionModels;
            }
        }

        public bool HasActions => ActionModels.Any(x => x.IsVisible);

        public bool HasNonUOMButtons => ActionModels.Any(x => x.IsVisible && x.ActionType != "uom");

        /// <summary>
        /// Refreshes every tile after the item changed.
        /// </summary>
        public void NotifyInputChanged()
        {
            foreach (TileActionViewModel model in ActionModels)
            {
                model.NotifyPropertyChanged();
            }
        }

        private bool clicked(TileActionViewModel model)
        {
            return OnTileActionClicked != null && OnTileActionClicked(model);
        }
    }
}
