// Phone stand-in: the screen (what the platform's page renderers do): shows the top page at screen size,
// enables its elements, sends Appearing/Disappearing as pages come and go, and shows the pages' dialogs.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    // An alert, action sheet or prompt on screen; a test answers it with Press, Enter or Dismiss.
    public sealed class Dialog
    {
        readonly Action<string> answer;
        internal Dialog(string kind, string title, string message, string accept, string cancel, IEnumerable<string> buttons, string text, Action<string> answer)
        {
            Kind = kind; Title = title; Message = message; Accept = accept; Cancel = cancel; Text = text; this.answer = answer;
            Buttons = buttons.Where(b => b != null).ToList();
        }

        public string Kind { get; }
        public string Title { get; }
        public string Message { get; }
        public string Accept { get; }
        public string Cancel { get; }
        public IReadOnlyList<string> Buttons { get; }
        public string Text { get; set; }
        public bool IsOpen { get; private set; } = true;

        public void Press(string button)
        {
            if (!Buttons.Contains(button))
                throw new ArgumentException($"The {Kind} \"{Title}\" has no button \"{button}\" (it has: {string.Join(", ", Buttons)}).");
            Close(button);
        }

        public void Enter(string text) { Text = text; Press(Accept); }

        public void Dismiss() => Close(Cancel);

        void Close(string button) => Platform.RunOnMainThread(() =>
        {
            if (!IsOpen) throw new InvalidOperationException($"The {Kind} \"{Title}\" is already closed.");
            IsOpen = false;
            Screen.Closed(this);
            answer(button);
        });

        public override string ToString() => $"{Kind} \"{Title}\": {Message} [{string.Join(" | ", Buttons)}]";
    }

    static class Screen
    {
        static readonly object subscriber = new object();
        static readonly List<Dialog> dialogs = new List<Dialog>();
        static readonly ConditionalWeakTable<object, object> hooked = new ConditionalWeakTable<object, object>();
        static readonly ConditionalWeakTable<object, object> rendered = new ConditionalWeakTable<object, object>();
        static List<Page> shown = new List<Page>();
        static bool subscribed, updating, dirty;
        static volatile Page current;

        public static Page Current => current;
        public static event Action<Page> PageChanged;
        public static event Action<Dialog> DialogShown;
        public static IReadOnlyList<Dialog> OpenDialogs { get { lock (dialogs) return dialogs.ToArray(); } }

        public static void Init()
        {
            lock (dialogs) dialogs.Clear();
            if (subscribed) return;
            subscribed = true;
            // No native dialog is drawn, unlike on Android. Each alert, action sheet or prompt
            // only becomes a Dialog in OpenDialogs, and its page's task stays pending until a test
            // calls Press, Enter or Dismiss.
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, a) =>
                Show(new Dialog("alert", a.Title, a.Message, a.Accept, a.Cancel, new[] { a.Accept, a.Cancel }, null,
                    b => a.SetResult(b != null && b == a.Accept))));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, a) =>
                Show(new Dialog("actionsheet", a.Title, null, null, a.Cancel, (a.Buttons ?? Enumerable.Empty<string>()).Append(a.Destruction).Append(a.Cancel), null,
                    b => a.SetResult(b))));
            MessagingCenter.Subscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName, (page, a) =>
            {
                Dialog dialog = null;
                dialog = new Dialog("prompt", a.Title, a.Message, a.Accept, a.Cancel, new[] { a.Accept, a.Cancel }, a.InitialValue ?? "",
                    b => a.SetResult(b != null && b == a.Accept ? dialog.Text : null));
                Show(dialog);
            });
        }

        static void Show(Dialog dialog)
        {
            lock (dialogs) dialogs.Add(dialog);
            DialogShown?.Invoke(dialog);
        }

        internal static void Closed(Dialog dialog) { lock (dialogs) dialogs.Remove(dialog); }

        // The back key: the top popup takes it first and closes unless it handles it; then the top page
        // handles it (a NavigationPage pops), else a modal page closes.
        public static bool Back()
        {
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (popup != null)
            {
                if (!popup.SendBackButtonPressed()) _ = PopupNavigation.Instance.PopAsync();
                return true;
            }
            var top = shown.FirstOrDefault();
            if (top == null) return false;
            if (top.SendBackButtonPressed()) return true;
            if (Application.Current?.MainPage?.Navigation.ModalStack.Count > 0)
            {
                _ = Application.Current.MainPage.Navigation.PopModalAsync();
                return true;
            }
            // When neither a popup, the top page nor the modal stack takes the key, this returns
            // false and nothing closes, whereas Android's default back handling finishes the
            // activity.
            return false;
        }

        public static void Update()
        {
            if (!Platform.IsMainThread) { Platform.Post(_ => Update(), null); return; }
            if (updating) { dirty = true; return; }
            updating = true;
            try
            {
                var rounds = 0;
                do { dirty = false; UpdateOnce(); } while (dirty && ++rounds < 100);
            }
            finally { updating = false; }
        }

        static void UpdateOnce()
        {
            var app = Application.Current;
            var chain = new List<Page>();
            if (app != null)
            {
                Hook(app, hooked, () => { app.PropertyChanged += Changed; app.ModalPushed += (s, e) => Update(); app.ModalPopped += (s, e) => Update(); });
                var page = app.MainPage?.Navigation.ModalStack.LastOrDefault() ?? app.MainPage;
                while (page != null)
                {
                    chain.Add(page);
                    HookPage(page);
                    page = page is FlyoutPage flyout ? flyout.Detail : (page as IPageContainer<Page>)?.CurrentPage;
                }
            }
            var top = chain.FirstOrDefault();
            if (top != null)
            {
                // No renderers are created. Only IsPlatformEnabled is set, on the top page, on its
                // descendants and on any element added to it later, and this happens once per page
                // because of the rendered table.
                Hook(top, rendered, () => { Enable(top); foreach (var e in top.Descendants()) Enable(e); top.DescendantAdded += (s, e) => Enable(e.Element); });
                var screen = new Rectangle(Point.Zero, Device.Info.ScaledScreenSize);
                if (top.Bounds != screen) top.Layout(screen);
            }
            var old = shown;
            shown = chain;
            foreach (var page in Enumerable.Reverse(old))
                if (!chain.Contains(page)) page.SendDisappearing();
            foreach (var page in chain)
                if (!old.Contains(page)) page.SendAppearing();
            var leaf = chain.LastOrDefault();
            if (leaf != current)
            {
                current = leaf;
                PageChanged?.Invoke(leaf);
            }
        }

        static void HookPage(Page page) => Hook(page, hooked, () =>
        {
            page.PropertyChanged += Changed;
            if (page is NavigationPage nav) { nav.Pushed += (s, e) => Update(); nav.Popped += (s, e) => Update(); nav.PoppedToRoot += (s, e) => Update(); }
            if (page is MultiPage<Page> multi) multi.CurrentPageChanged += (s, e) => Update();
        });

        static void Changed(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage) || e.PropertyName == nameof(FlyoutPage.Detail))
                Update();
        }

        static void Hook(object target, ConditionalWeakTable<object, object> done, Action attach)
        {
            if (done.TryGetValue(target, out _)) return;
            done.Add(target, null);
            attach();
        }

        // A renderer exists for each element on screen: measuring, layout and a page's dialogs wait for it.
        static void Enable(Element element)
        {
            if (element is VisualElement ve && !ve.IsPlatformEnabled) ve.IsPlatformEnabled = true;
        }
    }
}
