using Shared.Commands;
using Shared.Controls.ItemTiles.Factories;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Ordering.Helpers;
using Shared.ViewCellModels.Items;
using Shared.ViewCellModels.Items.Factories;
using Xamarin.Forms;
using static Shared.Delegates.Delegates;

namespace Shared.ViewModels.Options.Base
{
    /// <summary>
    /// Base for the option editor pages: the item tile, header strings, back and confirm
    /// commands, and saving the option back into the item.
    /// </summary>
    public class BaseOptionViewModel : Shared.ViewModels.Base.BaseViewModel
    {
        public bool KeepAliveOnDone;
        protected Item item;
        protected Option option;
        protected ParameterReader parameterReader;

        public OnBackDelegate OnBack { get; set; }
        public OnDoneDelegate OnDone { get; set; }

        /// <summary>
        /// False while the item is not stored yet: the option is still written into the item, but
        /// the item itself is not saved.
        /// </summary>
        public bool EnableSaving { get; set; } = true;

        public bool IsTileVisible { get; private set; }
        public ItemViewCellModel ItemModel { get; private set; }
        public double ItemTileHeight => IsTileVisible ? parameterReader.TileHeight : 0;

        public override string SecondaryHeaderDisplayString
        {
            get
            {
                OrderHeaderHelper header = new OrderHeaderHelper(item.Order);
                return parameterReader.HasCustomHeader ? header.CustomHeader : header.TypeHeader;
            }
        }

        public string CompleteButtonText
        {
            get
            {
                // Default confirm label used when the option supplies no OkayText.
                if (option != null && !string.IsNullOrEmpty(option.OptionParameter.OkayText))
                    return option.OptionParameter.OkayText;
                return "CONTINUE";
            }
        }

        public virtual string Description => option.Description;

        public TapCommand OkayCommand { get; set; }

        public BaseOptionViewModel(INavigation navigation, Item item, Option option, bool keepAliveOnDone, bool isTileVisible)
            : base(navigation)
        {
            this.item = item;
            this.option = option;
            KeepAliveOnDone = keepAliveOnDone;
            IsTileVisible = isTileVisible;
            parameterReader = item.Order.ParameterReader;

            if (isTileVisible)
                ItemModel = new ItemViewCellModelFactory(item.Order).Create(item, null, false);

            OkayCommand = new TapCommand(okayMethod);
        }

        public View CreateItemTile()
        {
            return new ItemTileFactory(parameterReader).Create();
        }

        /// <summary>
        /// Records the option's value on the order's option tracker and in the item's blobs, then
        /// saves the item unless saving is turned off.
        /// </summary>
        protected void saveOption()
        {
            option.UserInteracted = true;
            item.Order.OptionTracker.Set(option.Key, option.Value);
            OptionHelper.Reblob(item);

            if (EnableSaving)
                item.Save(true);
        }

        public override void BackMethod()
        {
            // The pop is not awaited, so OnBack runs while the page is still being removed.
            navigation.PopAsync(false);
            OnBack?.Invoke();
        }

        protected virtual void okayMethod()
        {
            // With KeepAliveOnDone the page stays on the stack and the OnDone handler decides what
            // happens next.
            if (!KeepAliveOnDone)
                navigation.PopAsync(false);

            OnDone?.Invoke(option);
        }
    }
}
