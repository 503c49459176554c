/*
 * Builds a popup menu with one tappable tile for each visible action of an item, and passes the
 * chosen action to a callback supplied by the caller. The constructor gets the item's action
 * models from ActionHelper. It skips hidden actions and those whose type is "uom" in any letter
 * case, then adds a Frame holding a bold, centered label to the XAML-declared stack. Custom
 * actions on a cell that disallows action flags are greyed out, and tapping them only shows an
 * alert. Tapping any other tile closes the popup and hands its model to the callback.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Shared.ViewCellModels.Items;
using Xamarin.Forms;
using Shared.Controls.Buttons;
using Shared.Ordering.Elements.Helpers;

namespace Shared.ViewPopups.Items
{
    public partial class ItemMenuPopup : PopupPage
    {
        /// <summary>
        /// Stored from the constructor and may be null, in which case a tap only closes the popup.
        /// </summary>
        OnMenuOptionTappedHandler onMenuOptionTapped;

        public ItemMenuPopup(ItemViewCellModel viewCellModel, OnMenuOptionTappedHandler optionTapped)
        {
            InitializeComponent();

            onMenuOptionTapped = optionTapped;

            ActionHelper helper = new ActionHelper(viewCellModel.Item, true);

            foreach (var tileActionViewModel in helper.ActionModels)
            {
                if (!tileActionViewModel.IsVisible)
                {
                    continue;
                }

                if (tileActionViewModel.ActionType.ToLower() == "uom")
                {
                    continue;
                }

                var itemMenuUpFrame = new Frame();
                itemMenuUpFrame.CornerRadius = (float)tileActionViewModel.CornerRadius;
                itemMenuUpFrame.HorizontalOptions = LayoutOptions.Fill;
                itemMenuUpFrame.HeightRequest = 64;
                itemMenuUpFrame.Padding = 0;
                itemMenuUpFrame.HasShadow = false;

                // The same condition is checked again below. Here it sets the colours; below it
                // sets the label colour and picks the tap handler.
                if (!viewCellModel.AllowActionFlags && tileActionViewModel.IsCustomAction)
                {
                    itemMenuUpFrame.BackgroundColor = Color.LightGray;
                    itemMenuUpFrame.BorderColor = Color.LightGray;
                }
                else
                {
                    itemMenuUpFrame.BackgroundColor = tileActionViewModel.BackgroundColor;
                    itemMenuUpFrame.BorderColor = tileActionViewModel.BorderColor;
                }

                var label = new Label();
                label.Text = tileActionViewModel.Text;
                label.TextColor = tileActionViewModel.TextColor;
                label.HorizontalTextAlignment = TextAlignment.Center;
                label.VerticalTextAlignment = TextAlignment.Center;
                label.FontAttributes = FontAttributes.Bold;
                label.FontSize = 16;
                // Lets taps fall through to the frame, whose recognizer and BindingContext
                // identify the action.
                label.InputTransparent = true;
                itemMenuUpFrame.Content = label;

                if (!viewCellModel.AllowActionFlags && tileActionViewModel.IsCustomAction)
                {
                    // Overrides the text colour set above so the label contrasts with the
                    // LightGray background.
                    label.TextColor = Color.Black;

                    TapGestureRecognizer unavailableTapGestureRecognizer = new TapGestureRecognizer();
                    unavailableTapGestureRecognizer.Tapped += UnavailableTapGestureRecognizer_Tapped;
                    // The tap handler reads the action model back from the frame's BindingContext.
                    itemMenuUpFrame.BindingContext = tileActionViewModel;
                    itemMenuUpFrame.GestureRecognizers.Add(unavailableTapGestureRecognizer);
                }
                else
                {
                    label.TextColor = tileActionViewModel.TextColor;

                    TapGestureRecognizer actionTapGestureRecognizer = new TapGestureRecognizer();
                    actionTapGestureRecognizer.Tapped += ActionTapGestureRecognizer_Tapped;
                    itemMenuUpFrame.BindingContext = tileActionViewModel;
                    itemMenuUpFrame.GestureRecognizers.Add(actionTapGestureRecognizer);
                }

                stack.Children.Add(itemMenuUpFrame);
            }

            // The frames keep their explicitly set BindingContext, so this page-level view model
            // does not replace the tile models.
            BindingContext = new ItemMenuPopupViewModel(viewCellModel.Item);
        }

        void UnavailableTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Application.Current.MainPage.DisplayAlert(
                "UNAVAILABLE",
                "Sorry, but this action cannot be taken within a subset of a similar type.",
                "Okay");
        }

        void ActionTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The popup is closed without animation and without awaiting, before the callback
            // runs.
            PopupNavigation.Instance.PopAsync(false);

            // This cast relies on the sender being one of the frames built in the constructor.
            var tileActionViewModel = (TileActionViewModel)((Frame)sender).BindingContext;

            if(onMenuOptionTapped != null)
            {
                onMenuOptionTapped(tileActionViewModel);
            }
        }

        /// <summary>
        /// The bool the callback returns is ignored by this popup.
        /// </summary>
        public delegate bool OnMenuOptionTappedHandler(TileActionViewModel model);
    }
}
