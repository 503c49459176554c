// Stand-in for Syncfusion SfRotator (not served here): a Grid that builds one view per item of ItemsSource through ItemTemplate
// and shows one of them at a time, stepping every NavigationDelay ms while EnableAutoPlay is on (wrapping round when EnableLooping).
using System;
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.SfRotator.XForms
{
    /// <summary>
    /// The library's enums also have Vertical and Dots; only these exist here.
    /// </summary>
    public enum NavigationDirection { Horizontal }
    public enum NavigationStripMode { Thumbnail }

    public class SfRotator : Grid
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfRotator), null,
            propertyChanged: (b, o, n) => ((SfRotator)b).OnItemsSourceChanged(o, n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfRotator), null,
            propertyChanged: (b, o, n) => ((SfRotator)b).Build());
        public static readonly BindableProperty EnableAutoPlayProperty = BindableProperty.Create(nameof(EnableAutoPlay), typeof(bool), typeof(SfRotator), false,
            propertyChanged: (b, o, n) => ((SfRotator)b).OnAutoPlayChanged());

        int index;
        int timerRun;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public bool EnableAutoPlay { get => (bool)GetValue(EnableAutoPlayProperty); set => SetValue(EnableAutoPlayProperty, value); }
        public int NavigationDelay { get; set; } = 2000;
        /// <summary>
        /// NavigationDirection, NavigationStripMode and EnableSwiping are only stored here. No
        /// navigation strip is drawn and swipes do not change the item, as they do in the library's
        /// rotator.
        /// </summary>
        public NavigationDirection NavigationDirection { get; set; }
        public NavigationStripMode NavigationStripMode { get; set; }
        public bool EnableLooping { get; set; }
        public bool EnableSwiping { get; set; } = true;

        void OnItemsSourceChanged(object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged o) o.CollectionChanged -= OnCollectionChanged;
            if (newValue is INotifyCollectionChanged n) n.CollectionChanged += OnCollectionChanged;
            Build();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Build();

        void Build()
        {
            Children.Clear();
            if (ItemsSource != null)
                foreach (object item in ItemsSource)
                    Children.Add(CreateView(item));
            Show(index < Children.Count ? index : 0);
        }

        View CreateView(object item)
        {
            var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
            object content = template?.CreateContent();
            if (content is ViewCell cell)
            {
                cell.BindingContext = item;
                content = cell.View;
            }
            var view = content as View ?? new Label { Text = item?.ToString() };
            view.BindingContext = item;
            return view;
        }

        void Show(int i)
        {
            if (i >= Children.Count)
            {
                if (!EnableLooping) return;
                i = 0;
            }
            index = i;
            // Switching hides every item but the current one at once, with no slide animation as
            // in the library's rotator.
            for (int k = 0; k < Children.Count; k++) Children[k].IsVisible = k == index;
        }

        void OnAutoPlayChanged()
        {
            int run = ++timerRun;
            if (!EnableAutoPlay) return;
            Device.StartTimer(TimeSpan.FromMilliseconds(Math.Max(1, NavigationDelay)), () =>
            {
                if (run != timerRun || !EnableAutoPlay) return false;
                Show(index + 1);
                return true;
            });
        }
    }
}
