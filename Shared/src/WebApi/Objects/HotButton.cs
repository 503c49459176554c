using System;
using Xamarin.Forms;

namespace Shared.WebApi.Objects
{
	/// <summary>
	/// A quick button for a browse filter or sort; tapping it hands the button to the handler.
	/// </summary>
	public class HotButton
	{
		public HotButton(ItemBrowseFilter filter, Action<HotButton> onTapped) : this(onTapped)
		{
			Filter = filter;
		}

		public HotButton(ItemBrowseSort sort, Action<HotButton> onTapped) : this(onTapped)
		{
			Sort = sort;
		}

		private HotButton(Action<HotButton> onTapped)
		{
			Command = new Command(() => onTapped?.Invoke(this));
		}

		public ItemBrowseFilter Filter { get; }
		public ItemBrowseSort Sort { get; }

		public string Text { get { return Filter != null ? Filter.Description : Sort.Description; } }
		public int Priority { get { return Filter != null ? Filter.HotAction : Sort.HotAction; } }
		public Command Command { get; }
	}
}
