using System.Windows.Input;
using Xamarin.Forms;

using Shared.Ordering.Elements;
using Shared.Resources;

namespace Shared.ViewCellModels.Items
{
	/// <summary>
	/// Item row counted in two units of measure. Each plus or minus changes UOM1OnHand or
	/// UOM2OnHand, marks the item touched, recalculates the inventory quantity and saves.
	/// </summary>
	public class MultipleQtyViewCellModel : ItemViewCellModel
	{
		#region Properties

		private string selectedQuantity = "";

		/// <summary>
		/// The unit keyed on the detail screen ("uom1", "uom2" or "qty"); its button is
		/// highlighted. Rows in a list leave it empty.
		/// </summary>
		public string SelectedQuantity
		{
			get { return selectedQuantity; }
			set
			{
				selectedQuantity = value;
				NotifyPropertyChanged("UOM1Backcolor");
				NotifyPropertyChanged("UOM2Backcolor");
				NotifyPropertyChanged("QuantityBackcolor");
			}
		}

		public string UOM1 { get { return (Item.Details == null) ? "" : Item.Details.UOM1; } }
		public string UOM2 { get { return (Item.Details == null) ? "" : Item.Details.UOM2; } }

		/// <summary>
		/// Negative stored counts display as 0; the item itself is not changed.
		/// </summary>
		public string UOM1Quantity { get { return Item.UOM1OnHand < 0 ? "0" : Item.UOM1OnHand.ToString(); } }
		public string UOM2Quantity { get { return Item.UOM2OnHand < 0 ? "0" : Item.UOM2OnHand.ToString(); } }

		public bool ShowUOM1MinusButton { get { return QtyInputEnabled && !IsOnLockedOrder && Item.UOM1OnHand > 0; } }
		public bool ShowUOM2MinusButton { get { return QtyInputEnabled && !IsOnLockedOrder && Item.UOM2OnHand > 0; } }

		public Color UOM1Backcolor { get { return fieldBackcolor("uom1"); } }
		public Color UOM2Backcolor { get { return fieldBackcolor("uom2"); } }
		public Color QuantityBackcolor { get { return fieldBackcolor("qty"); } }

		public ICommand UOM1Increment { get; set; }
		public ICommand UOM1Decrement { get; set; }
		public ICommand UOM2Increment { get; set; }
		public ICommand UOM2Decrement { get; set; }

		#endregion

		#region Methods

		public MultipleQtyViewCellModel(Item item, Delegates.Delegates.OnItemTileActionClickedHandler flagClicked) : base(item, flagClicked)
		{
			UOM1Increment = new Command(uom1PlusMethod, plusCanExecute);
			UOM1Decrement = new Command(uom1MinusMethod, plusCanExecute);
			UOM2Increment = new Command(uom2PlusMethod, plusCanExecute);
			UOM2Decrement = new Command(uom2MinusMethod, plusCanExecute);
		}

		void uom1PlusMethod(object obj)
		{
			// A negative count starts again from 0, so the first tap always gives 1.
			if (Item.UOM1OnHand < 0) Item.UOM1OnHand = 0;
			Item.UOM1OnHand = Item.UOM1OnHand + 1;
			applyChange();
		}

		void uom1MinusMethod(object obj)
		{
			if (Item.UOM1OnHand <= 0) return;
			Item.UOM1OnHand = Item.UOM1OnHand - 1;
			applyChange();
		}

		void uom2PlusMethod(object obj)
		{
			if (Item.UOM2OnHand < 0) Item.UOM2OnHand = 0;
			Item.UOM2OnHand = Item.UOM2OnHand + 1;
			applyChange();
		}

		void uom2MinusMethod(object obj)
		{
			if (Item.UOM2OnHand <= 0) return;
			Item.UOM2OnHand = Item.UOM2OnHand - 1;
			applyChange();
		}

		protected virtual void applyQuantities()
		{
			Item.Touched = true;
			Item.CalculateInventoryQuantity();
		}

		void applyChange()
		{
			Item.Deleted = false;
			applyQuantities();
			Item.Save(true);

			OnItemModified?.Invoke(this);
			NotifyInputPropertiesChanged();
		}

		Color fieldBackcolor(string field)
		{
			if (field == selectedQuantity)
				return Color.Orange;
			return ResourceContainer.Get<Color>("colorBackgroundLight");
		}

		public override void NotifyInputPropertiesChanged()
		{
			base.NotifyInputPropertiesChanged();

			NotifyPropertyChanged("UOM1Quantity");
			NotifyPropertyChanged("UOM2Quantity");
			NotifyPropertyChanged("ShowUOM1MinusButton");
			NotifyPropertyChanged("ShowUOM2MinusButton");
		}

		#endregion
	}

	/// <summary>
	/// The two-unit row shown on the detail screen, where the detail view model replaces the unit
	/// commands with keypad selection. Swiping does not delete here.
	/// </summary>
	public class MultipleQtyViewDetailModel : MultipleQtyViewCellModel
	{
		public MultipleQtyViewDetailModel(Item item, Delegates.Delegates.OnItemTileActionClickedHandler flagClicked) : base(item, flagClicked)
		{
			AllowRightSwipe = false;
		}
	}
}
