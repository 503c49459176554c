// Stand-in for Syncfusion DataSource (not served here): the group descriptors an SfListView groups by, the group it shows, and ToList<T> on a plain IEnumerable.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Syncfusion.DataSource
{
    public class DataSource
    {
        public ObservableCollection<GroupDescriptor> GroupDescriptors { get; } = new ObservableCollection<GroupDescriptor>();
    }

    public class GroupDescriptor
    {
        public string PropertyName { get; set; }
        public Func<object, object> KeySelector { get; set; }
    }
}

namespace Syncfusion.DataSource.Extensions
{
    public class GroupResult
    {
        public GroupResult(object key, IEnumerable items)
        {
            Key = key;
            Items = items;
        }

        public object Key { get; }
        public IEnumerable Items { get; }
    }

    public static class FunctionalExtensions
    {
        public static List<T> ToList<T>(this IEnumerable source) => source.Cast<T>().ToList();
    }
}
