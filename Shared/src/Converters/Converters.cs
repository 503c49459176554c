/*
 * Value converters for Xamarin.Forms bindings. Three of them unwrap the payload from
 * list-selection, list-tap and text-change event args. GroupHeaderConverter reads the first
 * element of a grouped list's group. Depending on the converter parameter, it returns the group's
 * header colour, whether the group has a link, or the link's caption. None supports ConvertBack,
 * and each throws NotImplementedException there.
 */
using Shared.Ordering.Auxiliary;
using Type = System.Type;
using Shared.ViewCellModels.Items;
using Syncfusion.DataSource.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xamarin.Forms;

namespace Shared.Converters
{
	public class SelectedItemEventArgsToSelectedItemConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return (value as SelectedItemChangedEventArgs).SelectedItem;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	public class TappedItemEventArgsToTappedItemConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return (value as ItemTappedEventArgs).Item;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	public class TextChangedEventArgsToTextChangedConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return (value as TextChangedEventArgs).NewTextValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	public class GroupHeaderConverter : IValueConverter
	{
		/// <summary>
		/// The parameter picks the output: "Backcolor", "HasUrl" or "LinkText". Any other
		/// parameter, and any null or non-enumerable value, returns null.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null) return null;
			System.Collections.IEnumerable enumerator = value as System.Collections.IEnumerable;
			if (enumerator != null)
			{
				List<object> list = enumerator.ToList<object>().ToList();
				if (list != null)
				{
					// Only the first item's Details are read for the whole group.
					ItemViewCellModel itemViewCellModel = list[0] as ItemViewCellModel;

					if (parameter?.ToString() == "Backcolor")
					{
						Color temp = Color.FromHex(itemViewCellModel.Item.Details.GroupColor);
						// Pure white from the hex, for example "#FFFFFF" where R, G and B are each
						// 1.0, is replaced by light grey; alpha is not checked.
						if (temp.R == 1 && temp.G == 1 && temp.B == 1) temp = Color.LightGray;
						return temp;
					} 
					else if (parameter?.ToString() == "HasUrl")
					{
						return !string.IsNullOrEmpty(itemViewCellModel.Item.Details.GroupLink);
					}
					else if (parameter?.ToString() == "LinkText")
					{
						if (string.IsNullOrEmpty(itemViewCellModel.Item.Details.GroupLink)) return "";
						// Only the file-name part is tested, case-insensitively: a link ending in
						// Menu.PDF gives "VIEW PDF", and any other non-empty link gives "TAP TO
						// VIEW".
						if (System.IO.Path.GetFileName(itemViewCellModel.Item.Details.GroupLink).ToLower().EndsWith(".pdf")) return "VIEW PDF";
						return "TAP TO VIEW";
					}
				}
			}
			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
