/*
 * Item cell variant that adds a settable CounterString and turns off both the delete prompt and
 * the swipe-right action inherited from ItemViewCellModel, leaving swipe with an empty body.
 */
using Xamarin.Forms;

using Shared.Delegates;
using Shared.Ordering.Elements;

namespace Shared.ViewCellModels.Items
{
    public class ResultViewCellModel_NO_MORE_USE : ItemViewCellModel
    {
        public ResultViewCellModel_NO_MORE_USE(Item item, Delegates.Delegates.OnItemTileActionClickedHandler flagClicked) : base(item, flagClicked)
        {
        }

        public string CounterString { get; set; }

        protected override bool displayDeletePrompt => false;

        protected override void swipeRightMethod()
        {
        }
    }
}
