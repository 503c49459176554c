/*
 * Trims the navigation stack it was built with. Each trimming method walks down from the page just
 * below the top and removes pages until it meets the target, so the top page stays; going downward
 * keeps the lower indices valid as pages are removed.
 */
using Shared.ViewPopups.Offline;
using Shared.WebApi;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Shared.Setup;

namespace Shared.Helpers.Navigation
{
    public class NavigationHelper
    {
        INavigation navigation;

        public NavigationHelper(INavigation navigation)
        {
            this.navigation = navigation;
        }

        public async Task PopToPage(Page page)
        {
            IReadOnlyList<Page> items = navigation.NavigationStack;

            // If page is not found below the top, as when it is the top page itself, RemovePage is
            // called on every page beneath the top.
            for (int i = items.Count - 2; i >= 0; i--)
            {

                Type t = items[i].GetType();
                if (items[i] == page)
                {
                    break;
                }
                else
                {
                    navigation.RemovePage(items[i]);
                }

            }
        }

        public async Task PopToViewType(Type type)
        {
            IReadOnlyList<Page> items = navigation.NavigationStack;

            for(int i = items.Count - 2; i >= 0; i--)
            {
                Type t = items[i].GetType();

                // Types are compared exactly, so a subclass of type does not stop the walk.
                if (items[i].GetType() == type)
                {
                    break;
                }
                else
                {
                    navigation.RemovePage(items[i]);
                }
            }
                        
        }

        public bool ExistsInStack(Type type)
        {
            bool exists = false;

            foreach (var item in navigation.NavigationStack)
            {
                if (item.GetType() == type)
                {
                    exists = true;
                }
            }

            return exists;
        }

        public async Task InsertPageAfter(Page page, Page after)
        {
            // Pushing first and trimming afterwards turns a stack A, B, C into A, D for
            // InsertPageAfter(D, A).
            await navigation.PushAsync(page, false);

            for(int i = navigation.NavigationStack.Count-2; i >= 0; i--){
                Page p = navigation.NavigationStack[i];

                if (p == after)
                {
                    break;
                }
                else
                {
                    navigation.RemovePage(p);
                }

            }
        }
    }
}
