// Stand-in for Rg.Plugins.Popup (not served here): a real stack of popup pages; the last entry of PopupStack is the popup on top.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
    }

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupStackNavigation();
    }

    class PopupStackNavigation : IPopupNavigation
    {
        readonly List<PopupPage> stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get { lock (stack) return stack.ToArray(); }
        }

        /// <summary>
        /// The animate argument is ignored, and the task has already completed when it is returned,
        /// whereas the library animates the popup in and completes after that.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null) return Task.FromException(new ArgumentNullException(nameof(page)));
            lock (stack)
            {
                if (stack.Contains(page)) return Task.FromException(new InvalidOperationException("The page is already in the popup stack."));
                stack.Add(page);
            }
            // Shown above the app, so it reads the app's resources as a page inside it would.
            if (page.Parent == null && Application.Current != null) page.Parent = Application.Current;
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            PopupPage page;
            lock (stack)
            {
                if (stack.Count == 0) return Task.FromException(new InvalidOperationException("There is no page in the popup stack."));
                page = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
            }
            Close(page);
            return Task.CompletedTask;
        }

        public Task PopAllAsync(bool animate = true)
        {
            PopupPage[] pages;
            lock (stack)
            {
                pages = stack.ToArray();
                stack.Clear();
            }
            for (int i = pages.Length - 1; i >= 0; i--) Close(pages[i]);
            return Task.CompletedTask;
        }

        static void Close(PopupPage page)
        {
            page.SendDisappearing();
            if (page.Parent == Application.Current) page.Parent = null;
        }
    }
}
