/*
 * Shows a popup of sort options in which tapping one option moves it through ascending, then
 * descending, then unselected, and Apply hands the chosen sort and its direction to a handler the
 * caller supplies. The view model wraps each incoming sort in a cell model and tracks the one
 * selected cell. Back closes all popups, and so does an Apply that has a selection. Cell models
 * raise one change notification covering all properties, so bound views refresh the selection and
 * direction indicators together.
 */
namespace Shared.ViewPopups.Filtering
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using Xamarin.Forms;
	using Rg.Plugins.Popup.Services;
	using Shared.Commands;
	using Shared.WebApi.Objects;

	public class BrowseSortViewModel : INotifyPropertyChanged
	{
		/// <summary>
		/// At most one cell is selected at a time; null means no sort is chosen, and then Apply
		/// does nothing.
		/// </summary>
		private BrowseSortViewCellModel selected;
		private OnBrowseSortAppliedHandler onSortApplied;

		public event PropertyChangedEventHandler PropertyChanged;

		public List<BrowseSortViewCellModel> Sorts { get; set; } = new List<BrowseSortViewCellModel>();

		public Command ItemTapped { get; set; }

		public TapCommand BackCommand { get; set; }

		public TapCommand ApplyCommand { get; set; }

		public BrowseSortViewModel(ItemBrowseSorts sorts, OnBrowseSortAppliedHandler onSortApplied)
		{
			this.onSortApplied = onSortApplied;
			foreach (var sort in sorts.Collection) {
				var c = new BrowseSortViewCellModel(sort);
				this.Sorts.Add(c);
			}

			this.ItemTapped = new Command(itemTappedCommand);

			this.BackCommand = new TapCommand(backMethod, 1000d);
			this.ApplyCommand = new TapCommand(applyMethod, 1000d);
		}

		private void backMethod()
		{			
			PopupNavigation.Instance.PopAllAsync(true);
		}

		private void applyMethod()
		{
			if (selected != null) {
				// The direction stays on the cell until now and is copied onto the underlying sort
				// only at Apply; for example, a cell tapped twice passes -1 here.
				selected.Sort.Direction = this.selected.Direction;
				onSortApplied?.Invoke(selected.Sort);
				PopupNavigation.Instance.PopAllAsync(true);
			}
		}

		private void itemTappedCommand(object obj)
		{
			var selected = obj as BrowseSortViewCellModel;
			// Tapping the selected cell again moves it along the cycle: first tap gives 1
			// (ascending), second gives -1, third clears the selection.
			if (selected == this.selected) {
				if (selected.IsAscending) {
					selected.Direction = -1;
				}
				else {
					this.selected.Selected = false;
					this.selected = null;
				}
			}
			else {
				if (this.selected != null) {
					this.selected.Selected = false;
				}
				selected.Selected = true;
				// Resetting to 1 makes a cell that was left descending start again as ascending
				// when picked.
				selected.Direction = 1;
				this.selected = selected;
			}
		}

		public class BrowseSortViewCellModel : INotifyPropertyChanged
		{
			private bool selected;
			private int direction = 1;
			private ItemBrowseSort sort;

			public string Description { get { return this.Sort.Description; } }

			/// <summary>
			/// Any direction of zero or below counts as descending.
			/// </summary>
			public bool IsAscending { get { if (Direction > 0) { return true; } return false; } }

			public bool IsDescending { get { return !IsAscending; } }

			public event PropertyChangedEventHandler PropertyChanged;

			public bool Selected
			{
				get { return selected; }
				set
				{
					selected = value;
					// A null property name tells bindings that every property changed, so
					// IsAscending and IsDescending refresh along with Selected.
					PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
				}
			}

			public int Direction
			{
				get { return this.direction; }
				set
				{
					this.direction = value;
					PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
				}
			}

			public ItemBrowseSort Sort
			{
				get
				{
					return sort;
				}
			}

			public BrowseSortViewCellModel(ItemBrowseSort sort)
			{
				this.sort = sort;
			}
		}
	}
}
