/*
 * Backs a popup that lists browse filters as selectable rows, with at most one row selected at a
 * time. Tapping a row toggles it as the sole selection. Apply passes the selected filter to the
 * callback given at construction and closes the popups, and Back closes them without applying.
 */
namespace Shared.ViewPopups.Filtering
{
	using System.Collections.Generic;
	using System.ComponentModel;
	using Xamarin.Forms;
	using Rg.Plugins.Popup.Services;
	using Shared.Commands;
	using Shared.WebApi.Objects;

	public class BrowseFilterViewModel
	{
		/// <summary>
		/// The one selected row, or null; itemTappedCommand keeps each row's Selected flag in step
		/// with it.
		/// </summary>
		private BrowseFilterViewCellModel selected;
		private OnBrowseFilterAppliedHandler onFilterApplied;

		public List<BrowseFilterViewCellModel> Filters { get; set; } = new List<BrowseFilterViewCellModel>();

		public Command ItemTapped { get; set; }

		public TapCommand BackCommand { get; set; }

		public TapCommand ApplyCommand { get; set; }

		public BrowseFilterViewModel(List<ItemBrowseFilter> filters, OnBrowseFilterAppliedHandler onFilterApplied)
		{
			this.onFilterApplied = onFilterApplied;
			foreach (var filter in filters) {
				this.Filters.Add(new BrowseFilterViewCellModel(filter));
			}

			this.ItemTapped = new Command(itemTappedCommand);

			this.BackCommand = new TapCommand(backMethod, 1000d);
			this.ApplyCommand = new TapCommand(applyMethod, 1000d);
		}

		private void backMethod()
		{
			// PopAllAsync closes every popup on the Rg.Plugins popup stack, not just this one.
			PopupNavigation.Instance.PopAllAsync(true);
		}

		private void applyMethod()
		{
			// With nothing selected, Apply does nothing and the popup stays open.
			if (selected != null) {
				onFilterApplied?.Invoke(selected.Filter);
				PopupNavigation.Instance.PopAllAsync(true);
			}
		}

		private void itemTappedCommand(object obj)
		{
			// The local hides the field of the same name, so this.selected is still the previous
			// choice.
			var selected = obj as BrowseFilterViewCellModel;
			// A second tap on the current selection clears it; any other tap moves the selection.
			if (this.selected != null) {
				this.selected.Selected = false;
			}
			if (selected == this.selected) {
				this.selected = null;
				return;
			}
			selected.Selected = true;
			this.selected = selected;
		}

		public class BrowseFilterViewCellModel : INotifyPropertyChanged
		{
			private bool selected;

			public event PropertyChangedEventHandler PropertyChanged;

			public string Description { get { return this.Filter.Description; } }

			public bool Selected
			{
				get { return selected; }
				set
				{
					selected = value;
					// Raised on every set, even when the value is unchanged, so the row redraws
					// its selected state.
					PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Selected"));
				}
			}

			public ItemBrowseFilter Filter { get; private set; }

			public BrowseFilterViewCellModel(ItemBrowseFilter filter)
			{
				this.Filter = filter;
			}
		}
	}
}
