using System.ComponentModel;

using Shared.Commands;
using Shared.Ordering.Auxiliary;

namespace Shared.ViewCellModels.Categories
{
	/// <summary>
	/// Row model for one category: tap opens it, the checkbox selects it and a right swipe deletes
	/// it where the category allows that.
	/// </summary>
	public class CategoryViewCellModel : INotifyPropertyChanged
	{
		#region Events

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Properties

		public Category Category { get; private set; }

		public string Description { get { return Category.Description; } }
		public bool IsSelectable { get { return Category.IsSelectable; } }
		public bool IsDeletable { get { return Category.IsDeletable; } }

		private bool selected;
		public bool Selected
		{
			get { return selected; }
			set
			{
				selected = value;
				NotifyPropertyChanged(nameof(Selected));
			}
		}

		public TapCommand CategoryTappedCommand { get; set; }
		public TapCommand CheckboxTappedCommand { get; set; }
		public TapCommand SwipeRightCommand { get; set; }

		#endregion

		#region Methods

		public CategoryViewCellModel(Category category)
		{
			Category = category;
		}

		public void NotifyPropertyChanged(string property = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
		}

		#endregion
	}
}
