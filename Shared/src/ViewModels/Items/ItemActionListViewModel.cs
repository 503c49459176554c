/*
 * Lists a category's items after a tile action is chosen, much like the category list but with a
 * different look and fewer controls. Only EnablePrinting is read from the set parameters, so
 * filter and sort stay as the base sets them. The constructor builds the list and stamps the
 * category ID on each item. The background is tinted from the action's colour, and item actions
 * and the done button are turned off.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Shared.Commands;
using Shared.Controls.Buttons;
using Shared.Controls.Panels;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Headers;
using Shared.ViewModels.Base;
using Shared.WebApi;
using Shared.WebApi.Objects;
using Shared.Resources;
using Shared.ViewModels.Items;
using Shared.Views.Items;
using Xamarin.Forms;
using Shared.Ordering.Elements.Auxiliary;

namespace Shared.ViewModels.Items
{
    public class ItemActionListViewModel : ItemListViewModel
    {
        public override string SecondaryHeaderDisplayString
        {
            get
            {
                // Falls back to the base header when no category was given.
                if (category == null) return base.SecondaryHeaderDisplayString;
                return category.Description;
            }
        }
        public override bool SearchBoxFocused => false;

        Category category;
        bool isReadOnly;
        TileAction action;

        bool enablePrinting;

        public ItemActionListViewModel(INavigation navigation, Category category, TileAction action, Order order, ItemSetDisplay itemSet, List<ItemDetail> itemDetails, bool isReadOnly = false) : base(navigation, order, itemSet)
        {
            this.isReadOnly = isReadOnly;
            this.category = category;
            this.action = action;

            // Filter and sort defaults are not copied here, unlike the category list view model.
            if (itemSet.SetParameters != null)
            {
                enablePrinting = itemSet.SetParameters.EnablePrinting;
            }

            constructItemList(itemDetails);

            // Sets each model's ListId to the category ID after the list is built; with no
            // category, ListId is left alone.
            if (category != null)
            {
                foreach (var itemModel in allItems)
                {
                    itemModel.Item.ListId = category.ID;
                }
            }
        }

        public override Color BackgroundColor
        {
            get
            {
                // Starts from the dark background resource and uses the action's colour instead
                // when an action exists. Either colour has its alpha scaled by 0.2, so a fully
                // opaque colour ends at alpha 0.2.
                var c = ResourceContainer.Get<Color>("colorBackgroundDark");
                if (action != null)
                    c = action.BackcolorValue;
                return c.MultiplyAlpha(0.2);
            }

        }

        public override bool AllowItemActions => false;
        public override bool ShowDoneButton => false;

        public override object PrintableObject => currentOrder;

        public override ObservableCollection<HamburgerMenuItem> HamburgerMenuItems
        {
            get
            {
                var menuItems = new ObservableCollection<HamburgerMenuItem>();

                menuItems.Add(new HamburgerMenuItem("HOME"));
                menuItems.Add(new HamburgerMenuItem(""));

                // A locked order hides ADD ALL, REMOVE ALL and PRINT TAGS. The remaining entries
                // follow the same rules as the category list.
                if (!currentOrder.Locked)
                {
                    if (parameterReader.AllowAddAll)
                    {
                        menuItems.Add(new HamburgerMenuItem("ADD ALL"));
                        menuItems.Add(new HamburgerMenuItem("REMOVE ALL"));
                        menuItems.Add(new HamburgerMenuItem(""));
                    }

                    if (enablePrinting)
                    {
                        menuItems.Add(new HamburgerMenuItem("PRINT TAGS"));
                    }

                    menuItems.Add(new HamburgerMenuItem(""));
                }

                if (settingsReader.AllowCameraScanConfig)
                {
                    menuItems.Add(new HamburgerMenuItem("CAMERA SCANNER SETUP"));
                    menuItems.Add(new HamburgerMenuItem(""));
                }

                // PRINT SETUP depends only on the printing flag, not on whether the order is
                // locked.
                if (enablePrinting)
                    menuItems.Add(new HamburgerMenuItem("PRINT SETUP"));

                menuItems.Add(new HamburgerMenuItem("USER SETUP"));
                menuItems.Add(new HamburgerMenuItem("HELP"));
                menuItems.Add(new HamburgerMenuItem("REPORT A PROBLEM"));

                return menuItems;
            }
        }

        public override Order CurrentOrder => currentOrder;
    }
}
