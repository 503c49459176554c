/*
 * A view that draws nothing itself and only carries a bindable ItemTemplate for other code to
 * read.
 */
using Xamarin.Forms;

namespace Shared.Controls.Views
{
	public class BindableItemView : View
	{
		/// <summary>
		/// One-way by default with a null default; the change callback is empty, so setting a
		/// template triggers no work in this class.
		/// </summary>
		public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
			propertyName: "ItemTemplate",
			returnType: typeof(DataTemplate),
			declaringType: typeof(BindableItemView),
			defaultValue: default(DataTemplate),
			defaultBindingMode: BindingMode.OneWay,
			propertyChanged: (bObj, oldValue, newValue) =>
			{
			});

		public DataTemplate ItemTemplate
		{
			get { return (DataTemplate)GetValue(ItemTemplateProperty); }
			set { SetValue(ItemTemplateProperty, value); }
		}

		public BindableItemView() : base()
		{
		}
	}
}
