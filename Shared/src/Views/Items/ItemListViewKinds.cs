/*
 * Builds the item list pages and picks which one to show. Each ItemListView subclass creates its
 * own view model, makes it the BindingContext, and forwards the view model's done, back or
 * item-focus callbacks to public delegate fields or to the base class. The forwarding lambdas read
 * those fields only when a callback fires, so callers may assign the handlers after construction,
 * as ItemListViewFactory does with object initializers. The factory returns an ItemPDFView when
 * the display type is "pdf" and a list page otherwise.
 */
using Shared.Behaviors;
using Shared.Controls.Buttons;
using Shared.Controls.Pages;
using Shared.Delegates;
using Shared.Extensions;
using Shared.Helpers;
using Shared.Ordering;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Ordering.Headers;
using System;
using System.Collections.Generic;
using Shared.ViewModels.Items;
using Shared.WebApi.Objects;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Shared.Delegates.Delegates;

namespace Shared.Views.Items
{
    public class SearchItemListView : ItemListView
    {
        public OnBackDelegate OnBack;
        public OnDoneDelegate OnDone;

        /// <summary>
        /// Unlike the other subclasses, it calls the two-argument base constructor with null for
        /// the display and passes no item details.
        /// </summary>
        public SearchItemListView(Order order) : base(order, null)
        {
            var vm = new SearchItemListViewModel(Navigation, order);

            // Lets the view model move keyboard focus to the entry without holding a reference to
            // the control.
            vm.RequestFocus = focusRequested;
            BindingContext = vm;

            // The null-conditional call does nothing when no OnBack handler has been assigned, so
            // a view model callback never fails for lack of a subscriber.
            vm.OnBack = () =>
            {
                OnBack?.Invoke();
            };

            vm.OnDone = (object obj) =>
            {
                OnDone?.Invoke(obj);
            };
        }

        private void focusRequested()
        {
            entry.Focus();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Focus is posted to the main thread and applied 250 ms later. OnAppearing does not
            // await this work, so it returns before the entry is focused.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await System.Threading.Tasks.Task.Delay(250);
                entry.Focus();
            });
        }
    }

    public class FavoriteItemListView : ItemListView
    {
        public OnBackDelegate OnBack;
        public OnDoneDelegate OnDone;

        public FavoriteItemListView(Order order, ItemSetDisplay itemSetDisplay, List<ItemDetail> itemDetails) : base(order, itemSetDisplay, itemDetails)
        {
            // This page hooks up back, done and item focus but not RequestFocus, so the view model
            // cannot move focus to an entry.
            var vm = new FavoriteItemListViewModel(Navigation, order, itemSetDisplay, itemDetails);

            BindingContext = vm;

            vm.OnBack = () =>
            {
                OnBack?.Invoke();
            };

            vm.OnDone = (object obj) =>
            {
                OnDone?.Invoke(obj);
            };

            vm.OnItemFocused = (obj) =>
            {
                OnItemFocused(obj);
            };
        }
    }

    public class ReadOnlyCategoryItemListView : ItemListView
    {
        public OnDoneDelegate OnDone;

        public ReadOnlyCategoryItemListView(Order order, Category category, Filter filter, ItemSetDisplay itemSetDisplay, List<ItemDetail> itemDetails) : base(order, itemSetDisplay, itemDetails)
        {
            // This page passes true for both trailing view model flags, where CategoryItemListView
            // passes false and showDone. It exposes no OnBack field.
            var vm = new CategoryItemListViewModel(Navigation, category, filter, order, itemSetDisplay, itemDetails, true, true);

            BindingContext = vm;

            vm.OnDone = (object obj) =>
            {
                OnDone?.Invoke(obj);
            };

            vm.OnItemFocused = (obj) =>
            {
                OnItemFocused(obj);
            };
        }
    }

    public class CategoryItemListView : ItemListView
    {
        public OnDoneDelegate OnDone;
        public OnBackDelegate OnBack;

        public CategoryItemListView(Order order, Category category, Filter filter, ItemSetDisplay itemSetDisplay, List<ItemDetail> itemDetails, bool showTotals = true, bool showSearch = true, bool showDone = true) : base(order, itemSetDisplay, itemDetails)
        {
            // Only showDone reaches the view model constructor. Totals and search visibility are
            // set as properties before the BindingContext is assigned.
            var vm = new CategoryItemListViewModel(Navigation, category, filter, order, itemSetDisplay, itemDetails, false, showDone);

            vm.ShowTotals = showTotals;
            vm.ShowSearch = showSearch;

            BindingContext = vm;

            vm.OnDone = (object obj) =>
            {
                OnDone?.Invoke(obj);
            };

            vm.OnBack = () =>
            {
                OnBack?.Invoke();
            };

            vm.OnItemFocused = (obj) =>
            {
                OnItemFocused(obj);
            };
        }
    }

    public class CheckOrderResultItemListView : ItemListView
    {
        public OnDoneDelegate OnDone;
        public OnBackDelegate OnBack;

        public CheckOrderResultItemListView(Order order, Category category, Filter filter, ItemSetDisplay itemSetDisplay, List<ItemDetail> itemDetails) : base(order, itemSetDisplay, itemDetails)
        {
            // Totals and search are always shown on this page and are not configurable by the
            // caller.
            var vm = new CheckOrderResultItemListViewModel(Navigation, category, filter, order, itemSetDisplay, itemDetails, false);

            vm.ShowTotals = true;
            vm.ShowSearch = true;

            BindingContext = vm;

            vm.OnDone = (object obj) =>
            {
                OnDone?.Invoke(obj);
            };

            vm.OnBack = () =>
            {
                OnBack?.Invoke();
            };

            vm.OnItemFocused = (obj) =>
            {
                OnItemFocused(obj);
            };
        }
    }

    public class ItemActionListView : ItemListView
    {
        public OnDoneDelegate OnDone;
        public OnBackDelegate OnBack;

        public ItemActionListView(Order order, Category category, TileAction action, ItemSetDisplay itemSetDisplay, List<ItemDetail> itemDetails) : base(order, itemSetDisplay, itemDetails)
        {
            // Search is shown and totals are hidden. The chosen TileAction is passed only to the
            // view model.
            var vm = new ItemActionListViewModel(Navigation, category, action, order, itemSetDisplay, itemDetails, false);

            vm.ShowTotals = false;
            vm.ShowSearch = true;

            BindingContext = vm;

            vm.OnDone = (object obj) =>
            {
                OnDone?.Invoke(obj);
            };

            vm.OnBack = () =>
            {
                OnBack?.Invoke();
            };

            vm.OnItemFocused = (obj) =>
            {
                OnItemFocused(obj);
            };
        }
    }

    public class StartupItemListView : ItemListView
    {
        public OnDoneDelegate OnDone;

        public StartupItemListView(Shared.Ordering.Auxiliary.Startup startup, Category category, Filter filter, Order order, ItemSetDisplay itemSetDisplay, List<ItemDetail> itemDetails, bool allowDismissal = false, string dismissalKeyValue = "") : base(order, itemSetDisplay, itemDetails)
        {
            // Dismissal settings go straight to the view model. Like the read-only category page,
            // this page has no back callback.
            var vm = new StartupItemListViewModel(Navigation, startup, category, filter, order, itemSetDisplay, itemDetails, allowDismissal, dismissalKeyValue);

            BindingContext = vm;

            vm.OnDone = (object obj) =>
            {
                OnDone?.Invoke(obj);
            };

            vm.OnItemFocused = (obj) =>
            {
                OnItemFocused(obj);
            };
        }
    }

    public class ItemListViewFactory
    {
        /// <summary>
        /// Only PDF changes what the factory returns. GROUP and CAROUSEL lead to the same list page
        /// as LIST.
        /// </summary>
        private enum TypeOfList { LIST, GROUP, CAROUSEL, PDF };

        /// <summary>
        /// Returns either a PDF page or a CategoryItemListView. On the PDF path, onBack,
        /// showTotals, showSearch, showDone and filter are not used.
        /// </summary>
        public static MOBIContentPage Category(Order order, Category category, Filter filter, ItemSetDisplay itemSetDisplay, List<ItemDetail> itemDetails, OnDoneDelegate onDone, OnBackDelegate onBack, bool showTotals = true, bool showSearch = true, bool showDone = true)
        {
            if (getTypeOfList(itemSetDisplay) == TypeOfList.PDF)
            {
                // The PDF page is created with dismissal turned off and an empty dismissal key.
                return new ItemPDFView(category, order, itemDetails, itemSetDisplay, onDone, false, "");
            }
            else
            {
                // The object initializer runs after the constructor has wired the view model,
                // which works because the forwarding lambdas read OnDone and OnBack when they are
                // invoked.
                return new CategoryItemListView(order, category, filter, itemSetDisplay, itemDetails, showTotals, showSearch, showDone) { OnDone = onDone, OnBack = onBack};
            }
        }

        public static MOBIContentPage Startup(Shared.Ordering.Auxiliary.Startup startup, Category category, Filter filter, Order order, ItemSetDisplay itemSetDisplay, List<ItemDetail> itemDetails, OnDoneDelegate onDone, bool allowDismissal = false, string dismissalKeyValue = "")
        {
            if (getTypeOfList(itemSetDisplay) == TypeOfList.PDF)
            {
                // The wrapper drops whatever object the PDF view reports and passes the startup
                // instead, so onDone receives the same kind of value as on the list path.
                return new ItemPDFView(category, order, itemDetails, itemSetDisplay, (object o) => { onDone?.Invoke(startup); }, allowDismissal, dismissalKeyValue);
            }
            else
            {
                return new StartupItemListView(startup, category, filter, order, itemSetDisplay, itemDetails, allowDismissal, dismissalKeyValue) { OnDone = onDone };
            }
        }

        /// <summary>
        /// The match ignores case. A Type of "PDF" becomes "pdf" and maps to PDF. A null display,
        /// or a Type such as "grid" that matches no case, falls through to LIST.
        /// </summary>
        private static TypeOfList getTypeOfList(ItemSetDisplay display)
        {
            if (display != null)
            {
                switch(display.Type.ToLower())
                {
                    case "group":
                        return TypeOfList.GROUP;
                    case "carousel":
                        return TypeOfList.CAROUSEL;
                    case "pdf":
                        return TypeOfList.PDF;
                }
            }

            return TypeOfList.LIST;
        }
    }
}
