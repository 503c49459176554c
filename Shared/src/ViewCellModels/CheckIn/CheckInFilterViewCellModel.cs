using System.ComponentModel;
using Xamarin.Forms;

using Shared.Ordering.Auxiliary;
using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Enums;
using Shared.Ordering.Filters;
using Shared.Ordering.Headers;
using Shared.Ordering.Support;

namespace Shared.ViewCellModels.CheckIn
{
	/// <summary>
	/// Row model for one check-in package: how many of the order's lines belong to it and how far
	/// their check-in has got, coloured by the order's check-in colours.
	/// </summary>
	public class CheckInFilterViewCellModel : INotifyPropertyChanged
	{
		#region Events

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Properties

		private Order order;
		private int items;
		private int started;
		private int completed;
		private int exceeded;
		private int offList;

		public CheckInFilterItem Filter { get; private set; }

		public string Description { get { return Filter.Description; } }

		/// <summary>
		/// For example, 3 of 8 lines checked in exactly shows "3 / 8".
		/// </summary>
		public string Progress { get { return completed.ToString() + " / " + items.ToString(); } }

		/// <summary>
		/// Off-list lines win over exceeded ones, then complete, started and unscanned, in that
		/// order.
		/// </summary>
		public Color Backcolor
		{
			get
			{
				ParameterReader reader = order.ParameterReader;

				if (offList > 0) return reader.CheckInOffListColor;
				if (exceeded > 0) return reader.CheckInExceededColor;
				if (items > 0 && completed == items) return reader.CheckInCompleteColor;
				if (started > 0) return reader.CheckInIncompleteColor;
				return reader.CheckInUnscannedColor;
			}
		}

		#endregion

		#region Methods

		public CheckInFilterViewCellModel(Order order, CheckInFilterItem filter)
		{
			this.order = order;
			Filter = filter;

			CalculateStatistics(false);
		}

		/// <summary>
		/// Counts the order's lines in this package; the abbreviation "*" matches every line.
		/// </summary>
		public void CalculateStatistics(bool notify)
		{
			CheckInItemHelper helper = new CheckInItemHelper();
			items = started = completed = exceeded = offList = 0;

			foreach (Item item in order.All())
			{
				if (item.Deleted || item.Details == null) continue;
				if (item.Details.CheckInFilter != Filter.Abbrev && Filter.Abbrev != "*") continue;

				items++;
				switch (helper.GetStatus(item))
				{
					case CheckInStatus.RIGHTON:
						completed++;
						started++;
						break;
					case CheckInStatus.UNDER:
						started++;
						break;
					case CheckInStatus.OVER:
						exceeded++;
						started++;
						break;
					case CheckInStatus.OFFLIST:
						offList++;
						break;
				}
			}

			if (notify)
			{
				NotifyPropertyChanged(nameof(Progress));
				NotifyPropertyChanged(nameof(Backcolor));
			}
		}

		public void NotifyPropertyChanged(string property = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
		}

		#endregion
	}
}
