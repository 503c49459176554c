using System.Windows.Input;
using Xamarin.Forms;

using Shared.Ordering.Elements;

namespace Shared.ViewCellModels.Items
{
	/// <summary>
	/// Item row for percent par orders: PAR, on hand and a percent from 0 to 100 are counted, and
	/// no order quantity is computed from them.
	/// </summary>
	public class ParItemPercentViewCellModel : ParItemViewCellModel
	{
		public string PercentQuantity { get { return Item.Percent < 0 ? "0" : Item.Percent.ToString(); } }
		public bool ShowPercentMinusButton { get { return fieldEditable && Item.Percent > 0; } }
		public Color PercentBackcolor { get { return fieldBackcolor("percent"); } }

		public ICommand PercentIncrement { get; set; }
		public ICommand PercentDecrement { get; set; }

		public ParItemPercentViewCellModel(Item item, Delegates.Delegates.OnItemTileActionClickedHandler flagClicked) : base(item, flagClicked)
		{
			PercentIncrement = new Command(percentPlusMethod, plusCanExecute);
			PercentDecrement = new Command(percentMinusMethod, plusCanExecute);
		}

		void percentPlusMethod(object obj)
		{
			if (Item.Percent >= 100) return;
			if (Item.Percent < 0) Item.Percent = 0;
			Item.Percent = Item.Percent + 1;
			applyChange();
		}

		void percentMinusMethod(object obj)
		{
			if (Item.Percent <= 0) return;
			Item.Percent = Item.Percent - 1;
			applyChange();
		}

		protected override void applyQuantities()
		{
		}

		protected override void notifyFieldProperties()
		{
			base.notifyFieldProperties();
			NotifyPropertyChanged("PercentBackcolor");
		}

		public override void NotifyInputPropertiesChanged()
		{
			base.NotifyInputPropertiesChanged();
			NotifyPropertyChanged("PercentQuantity");
			NotifyPropertyChanged("ShowPercentMinusButton");
		}
	}

	/// <summary>
	/// The percent row shown on the detail screen. Swiping does not delete here.
	/// </summary>
	public class ParItemPercentViewDetailModel : ParItemPercentViewCellModel
	{
		public ParItemPercentViewDetailModel(Item item, Delegates.Delegates.OnItemTileActionClickedHandler flagClicked) : base(item, flagClicked)
		{
			AllowRightSwipe = false;
		}
	}
}
