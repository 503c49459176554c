/*
 * Builds the item list shown for one category within an item set, on top of ItemListViewModel. The
 * constructor stores its flags, applies the set's printing option and its default filter and sort,
 * builds the list with constructItemList, and then stamps each built item with the category ID.
 * The header text, done button visibility and hamburger menu are worked out again on each read.
 * They combine these fields with the inherited currentOrder, parameterReader and settingsReader.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Shared.Commands;
using Shared.Controls.Panels;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Headers;
using Shared.Resources;
using Shared.ViewModels.Base;
using Shared.WebApi;
using Shared.WebApi.Objects;
using Shared.Views.Items;
using Shared.Ordering.Elements.Auxiliary;
using Xamarin.Forms;

namespace Shared.ViewModels.Items
{
    public class CategoryItemListViewModel : ItemListViewModel
    {
        Category category;
        bool isReadOnly;

        bool enablePrinting;

        public override string SecondaryHeaderDisplayString
        {
            get
            {
                // Header text from the set parameters takes priority over the category
                // description. The base text is used only when both of them are missing.
                if (itemSetDisplay != null && itemSetDisplay.SetParameters != null &&
                    !string.IsNullOrEmpty(itemSetDisplay.SetParameters.HeaderText))
                    return itemSetDisplay.SetParameters.HeaderText;

                if (category == null) return base.SecondaryHeaderDisplayString;

                return category.Description;
            }
        }

        bool showDoneButton = true;
        public override bool SearchBoxFocused => false;

        public override bool ShowDoneButton
        {
            get
            {
                // The done button shows only when the constructor flag is true and the list is not
                // read-only, and even then only if the base allows it.
                if (!showDoneButton) return false;
                if (isReadOnly) return false;
                return base.ShowDoneButton;
            }
        }

        public override object PrintableObject => currentOrder;

        public CategoryItemListViewModel(INavigation navigation, Category category, Filter filter, Order order, ItemSetDisplay itemSet, List <ItemDetail> itemDetails, bool isReadOnly = false, bool showDoneButton = true) : base(navigation, order, itemSet)
        {
            this.showDoneButton = showDoneButton;
            this.isReadOnly = isReadOnly;
            this.category = category;
            this.filter = filter;

            // With no SetParameters, printing stays off and CurrentFilter and CurrentSort keep
            // whatever the base constructor left.
            if (itemSet.SetParameters != null)
            {
                enablePrinting = itemSet.SetParameters.EnablePrinting;
                CurrentFilter = itemSet.SetParameters.DefaultFilter;
                CurrentSort = itemSet.SetParameters.DefaultSort;
            }

            constructItemList(itemDetails);

            // Every model in allItems gets the category's ID as its ListId. With no category, each
            // ListId is left unchanged.
            if (category != null)
            {
                foreach (var itemModel in allItems)
                {
                    itemModel.Item.ListId = category.ID;
                }
            }
        }

        public override ObservableCollection<HamburgerMenuItem> HamburgerMenuItems
        {
            get
            {
                // A new collection is built on every read, so changes such as the order becoming
                // locked show up the next time the menu is fetched.
                var menuItems = new ObservableCollection<HamburgerMenuItem>();

                menuItems.Add(new HamburgerMenuItem("HOME"));
                // Items with an empty caption sit between the groups of commands.
                menuItems.Add(new HamburgerMenuItem(""));

                // For example, an unlocked order with AllowAddAll on, printing off and camera
                // config off gives HOME, blank, ADD ALL, REMOVE ALL, blank, blank, USER SETUP,
                // HELP, REPORT A PROBLEM.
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

                // PRINT SETUP is still offered on a locked order, while PRINT TAGS is not.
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
