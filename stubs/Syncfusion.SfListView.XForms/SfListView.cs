// Stand-in for Syncfusion SfListView (not served here): a Grid holding a ScrollView over a VisualContainer whose rows are built
// from ItemsSource and ItemTemplate (grouped through DataSource.GroupDescriptors), where a tap runs TapCommand and ScrollTo records the offset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Syncfusion.DataSource.Extensions;
using Syncfusion.GridCommon.ScrollAxis;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    /// <summary>
    /// The library's enums have more members (AutoFitMode.DynamicHeight,
    /// ScrollToPosition.MakeVisible and End, ScrollState Dragging, Fling and Programmatic); only
    /// these exist here.
    /// </summary>
    public enum Orientation { Vertical, Horizontal }
    public enum AutoFitMode { None, Height }
    public enum ScrollToPosition { Start, Center }
    public enum ScrollState { Idle }

    public class ScrollStateChangedEventArgs : EventArgs
    {
        internal ScrollStateChangedEventArgs(ScrollState state) => ScrollState = state;
        public ScrollState ScrollState { get; }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        internal ItemTappedEventArgs(object itemData) => ItemData = itemData;
        public object ItemData { get; }
    }

    public abstract class LayoutBase
    {
        internal SfListView Owner;
        public void ScrollToRowIndex(int rowIndex, bool disableAnimation = false) => Owner?.ScrollToLine(rowIndex, disableAnimation);
    }

    public class GridLayout : LayoutBase
    {
        int spanCount = 1;
        public int SpanCount { get => spanCount; set { spanCount = Math.Max(1, value); Owner?.Refresh(); } }
    }

    public class VisualContainer : Grid
    {
        internal VisualContainer(SfListView owner)
        {
            RowSpacing = ColumnSpacing = 0;
            ScrollRows = new ScrollAxisBase(owner);
        }

        public ScrollAxisBase ScrollRows { get; }
    }

    public class SfListView : Grid
    {
        internal class Line
        {
            public double Start, Size;
            public bool Header;
            public object[] Items;
        }

        static BindableProperty Create(string name, Type type, object defaultValue) =>
            BindableProperty.Create(name, type, typeof(SfListView), defaultValue, propertyChanged: (b, o, n) => ((SfListView)b).Refresh());

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), null,
            propertyChanged: (b, o, n) => ((SfListView)b).OnItemsSourceChanged(o, n));
        public static readonly BindableProperty ItemTemplateProperty = Create(nameof(ItemTemplate), typeof(DataTemplate), null);
        public static readonly BindableProperty GroupHeaderTemplateProperty = Create(nameof(GroupHeaderTemplate), typeof(DataTemplate), null);
        public static readonly BindableProperty ItemSizeProperty = Create(nameof(ItemSize), typeof(double), 48d);
        public static readonly BindableProperty GroupHeaderSizeProperty = Create(nameof(GroupHeaderSize), typeof(double), 40d);
        public static readonly BindableProperty AutoFitModeProperty = Create(nameof(AutoFitMode), typeof(AutoFitMode), AutoFitMode.None);
        public static readonly BindableProperty OrientationProperty = Create(nameof(Orientation), typeof(Orientation), Orientation.Vertical);
        public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(SfListView));

        readonly ScrollView scroller;
        internal readonly List<Line> Lines = new List<Line>();
        internal double Offset;
        LayoutBase layoutManager;
        int batch;
        bool pending;

        /// <summary>
        /// Every item gets its own view, and every view is rebuilt from scratch on each change,
        /// whereas the library's list reuses a limited set of views for the rows in sight.
        /// </summary>
        public SfListView()
        {
            Container = new VisualContainer(this);
            scroller = new ScrollView { Content = Container };
            scroller.Scrolled += (s, e) =>
            {
                Offset = Orientation == Orientation.Horizontal ? e.ScrollX : e.ScrollY;
                // Every scroll step is reported as Idle here, including steps caused by ScrollTo;
                // the library's list also reports dragging, fling and programmatic states.
                ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs(ScrollState.Idle));
            };
            Children.Add(scroller);
            DataSource.GroupDescriptors.CollectionChanged += (s, e) => Refresh();
            LayoutManager = new GridLayout();
        }

        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;
        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
        public double ItemSize { get => (double)GetValue(ItemSizeProperty); set => SetValue(ItemSizeProperty, value); }
        public double GroupHeaderSize { get => (double)GetValue(GroupHeaderSizeProperty); set => SetValue(GroupHeaderSizeProperty, value); }
        public AutoFitMode AutoFitMode { get => (AutoFitMode)GetValue(AutoFitModeProperty); set => SetValue(AutoFitModeProperty, value); }
        public Orientation Orientation { get => (Orientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public ICommand TapCommand { get => (ICommand)GetValue(TapCommandProperty); set => SetValue(TapCommandProperty, value); }
        public global::Syncfusion.DataSource.DataSource DataSource { get; } = new global::Syncfusion.DataSource.DataSource();
        internal VisualContainer Container { get; }

        public LayoutBase LayoutManager
        {
            get => layoutManager;
            set
            {
                if (layoutManager != null) layoutManager.Owner = null;
                layoutManager = value;
                if (value != null) value.Owner = this;
                Refresh();
            }
        }

        internal double Viewport => Orientation == Orientation.Horizontal ? scroller.Width : scroller.Height;

        public new void BatchBegin()
        {
            base.BatchBegin();
            batch++;
        }

        public new void BatchCommit()
        {
            if (batch > 0 && --batch == 0 && pending) Refresh();
            base.BatchCommit();
        }

        /// <summary>
        /// This method has no counterpart in the library's list; it lets code fire the same path as
        /// a tap on a row: the ItemTapped event first, then TapCommand with the same arguments if
        /// it can execute.
        /// </summary>
        public void TapItem(object itemData)
        {
            var args = new ItemTappedEventArgs(itemData);
            ItemTapped?.Invoke(this, args);
            if (TapCommand?.CanExecute(args) == true) TapCommand.Execute(args);
        }

        public void ScrollTo(double offset, bool disableAnimation = false)
        {
            Offset = Math.Max(0, offset);
            bool horizontal = Orientation == Orientation.Horizontal;
            _ = scroller.ScrollToAsync(horizontal ? Offset : 0, horizontal ? 0 : Offset, !disableAnimation);
        }

        public void ScrollTo(object item, ScrollToPosition position, bool disableAnimation = false)
        {
            var line = Lines.FirstOrDefault(l => !l.Header && l.Items.Contains(item));
            if (line != null)
                ScrollTo(position == ScrollToPosition.Center ? line.Start - (Math.Max(0, Viewport) - line.Size) / 2 : line.Start, disableAnimation);
        }

        internal void ScrollToLine(int index, bool disableAnimation)
        {
            if (index >= 0 && index < Lines.Count) ScrollTo(Lines[index].Start, disableAnimation);
        }

        void OnItemsSourceChanged(object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged o) o.CollectionChanged -= OnCollectionChanged;
            if (newValue is INotifyCollectionChanged n) n.CollectionChanged += OnCollectionChanged;
            Refresh();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Refresh();

        internal void Refresh()
        {
            if (Container == null) return;
            if (batch > 0)
            {
                pending = true;
                return;
            }
            pending = false;
            Lines.Clear();
            Container.Children.Clear();
            Container.RowDefinitions.Clear();
            Container.ColumnDefinitions.Clear();
            bool horizontal = Orientation == Orientation.Horizontal;
            scroller.Orientation = horizontal ? ScrollOrientation.Horizontal : ScrollOrientation.Vertical;
            int span = (LayoutManager as GridLayout)?.SpanCount ?? 1;
            for (int i = 0; i < span; i++) AddTrack(!horizontal, GridLength.Star);

            var items = ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var group = DataSource.GroupDescriptors.FirstOrDefault();
            if (group == null)
            {
                AddItems(items, span, horizontal);
                return;
            }
            // Only the first group descriptor is used, so grouping is a single level, whereas the
            // library's list nests one level of groups for each descriptor.
            foreach (var g in items.GroupBy(item => group.KeySelector != null ? group.KeySelector(item) : item?.GetType().GetProperty(group.PropertyName ?? "")?.GetValue(item)))
            {
                var members = g.ToList();
                AddLine(new object[] { new GroupResult(g.Key, members) }, GroupHeaderTemplate, GroupHeaderSize, true, span, horizontal);
                AddItems(members, span, horizontal);
            }
        }

        void AddItems(List<object> items, int span, bool horizontal)
        {
            for (int i = 0; i < items.Count; i += span)
                AddLine(items.Skip(i).Take(span).ToArray(), ItemTemplate, ItemSize, false, span, horizontal);
        }

        void AddLine(object[] data, DataTemplate template, double size, bool header, int span, bool horizontal)
        {
            int index = Lines.Count;
            var last = Lines.LastOrDefault();
            Lines.Add(new Line { Start = last == null ? 0 : last.Start + last.Size, Size = size, Header = header, Items = data });
            // With AutoFitMode.Height, rows size to their content, but Line.Start and Size keep
            // ItemSize. ScrollTo and the visible lines therefore still count each row as ItemSize
            // long, unlike the library, which measures the rows.
            AddTrack(horizontal, AutoFitMode == AutoFitMode.Height && !header ? GridLength.Auto : new GridLength(size));
            for (int s = 0; s < data.Length; s++)
            {
                object item = data[s];
                var view = CreateView(template, item);
                var tap = new TapGestureRecognizer();
                tap.Tapped += (o, e) => TapItem(item);
                view.GestureRecognizers.Add(tap);
                SetRow(view, horizontal ? s : index);
                SetColumn(view, horizontal ? index : s);
                if (header)
                {
                    if (horizontal) SetRowSpan(view, span);
                    else SetColumnSpan(view, span);
                }
                Container.Children.Add(view);
            }
        }

        void AddTrack(bool column, GridLength length)
        {
            if (column) Container.ColumnDefinitions.Add(new ColumnDefinition { Width = length });
            else Container.RowDefinitions.Add(new RowDefinition { Height = length });
        }

        View CreateView(DataTemplate template, object item)
        {
            if (template is DataTemplateSelector selector) template = selector.SelectTemplate(item, this);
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
    }
}

namespace Syncfusion.ListView.XForms.Control.Helpers
{
    public static class SfListViewHelper
    {
        public static VisualContainer GetVisualContainer(this SfListView listView) => listView.Container;
    }
}
