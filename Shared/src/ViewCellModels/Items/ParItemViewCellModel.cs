using System;
using System.Windows.Input;
using Xamarin.Forms;

using Shared.Ordering.Elements;
using Shared.Resources;

namespace Shared.ViewCellModels.Items
{
	/// <summary>
	/// Item row for par orders. PAR and on hand have their own plus and minus buttons, and each
	/// change recomputes the order quantity as max(PAR − on hand, 0) and saves the item.
	/// </summary>
	public class ParItemViewCellModel : ItemViewCellModel
	{
		#region Properties

		private string selectedQuantity = "";

		/// <summary>
		/// The field keyed on the detail screen ("par", "qoh", "qty" or "percent"); its button is
		/// highlighted. Rows in a list leave it empty.
		/// </summary>
		public string SelectedQuantity
		{
			get { return selectedQuantity; }
			set
			{
				selectedQuantity = value;
				notifyFieldProperties();
			}
		}

		/// <summary>
		/// Negative stored values display as 0; the item itself is not changed.
		/// </summary>
		public string PARQuantity { get { return Item.PAR < 0 ? "0" : Item.PAR.ToString(); } }
		public string QOHQuantity { get { return Item.QtyOnHand < 0 ? "0" : Item.QtyOnHand.ToString(); } }

		public bool ShowPARMinusButton { get { return fieldEditable && Item.PAR > 0; } }
		public bool ShowQOHMinusButton { get { return fieldEditable && Item.QtyOnHand > 0; } }

		public Color PARBackcolor { get { return fieldBackcolor("par"); } }
		public Color QOHBackcolor { get { return fieldBackcolor("qoh"); } }
		public Color QuantityBackcolor { get { return fieldBackcolor("qty"); } }

		public ICommand PARIncrement { get; set; }
		public ICommand PARDecrement { get; set; }
		public ICommand QOHIncrement { get; set; }
		public ICommand QOHDecrement { get; set; }

		protected bool fieldEditable { get { return QtyInputEnabled && !IsOnLockedOrder; } }

		#endregion

		#region Methods

		public ParItemViewCellModel(Item item, Delegates.Delegates.OnItemTileActionClickedHandler flagClicked) : base(item, flagClicked)
		{
			PARIncrement = new Command(parPlusMethod, plusCanExecute);
			PARDecrement = new Command(parMinusMethod, plusCanExecute);
			QOHIncrement = new Command(qohPlusMethod, plusCanExecute);
			QOHDecrement = new Command(qohMinusMethod, plusCanExecute);
		}

		void parPlusMethod(object obj)
		{
			Item.PAR = Item.PAR + 1;
			applyChange();
		}

		void parMinusMethod(object obj)
		{
			if (Item.PAR <= 0) return;
			Item.PAR = Item.PAR - 1;
			applyChange();
		}

		void qohPlusMethod(object obj)
		{
			// A negative count starts again from 0.
			if (Item.QtyOnHand < 0) Item.QtyOnHand = 0;
			Item.QtyOnHand = Item.QtyOnHand + 1;
			applyChange();
		}

		void qohMinusMethod(object obj)
		{
			if (Item.QtyOnHand <= 0) return;
			Item.QtyOnHand = Item.QtyOnHand - 1;
			applyChange();
		}

		/// <summary>
		/// Recomputes the order quantity after a count changed. For example, PAR 10 with 4 on hand
		/// gives 6.
		/// </summary>
		protected virtual void applyQuantities()
		{
			// An on-hand never counted (-1) counts as 0, as QOHQuantity shows it.
			double qty = Item.PAR - Math.Max(Item.QtyOnHand, 0);
			if (qty < 0) qty = 0;
			Item.Qty = qty;
		}

		protected void applyChange()
		{
			Item.Deleted = false;
			applyQuantities();
			Item.Save(true);

			OnItemModified?.Invoke(this);
			NotifyInputPropertiesChanged();
		}

		protected Color fieldBackcolor(string field)
		{
			if (field == selectedQuantity)
				return Color.Orange;
			return ResourceContainer.Get<Color>("colorBackgroundLight");
		}

		protected virtual void notifyFieldProperties()
		{
			NotifyPropertyChanged("PARBackcolor");
			NotifyPropertyChanged("QOHBackcolor");
			NotifyPropertyChanged("QuantityBackcolor");
		}

		public override void NotifyInputPropertiesChanged()
		{
			base.NotifyInputPropertiesChanged();

			NotifyPropertyChanged("PARQuantity");
			NotifyPropertyChanged("QOHQuantity");
			NotifyPropertyChanged("ShowPARMinusButton");
			NotifyPropertyChanged("ShowQOHMinusButton");
		}

		#endregion
	}

	/// <summary>
	/// The par row shown on the detail screen, where the detail view model replaces the count
	/// commands with keypad selection. Swiping does not delete here.
	/// </summary>
	public class ParItemViewDetailModel : ParItemViewCellModel
	{
		public ParItemViewDetailModel(Item item, Delegates.Delegates.OnItemTileActionClickedHandler flagClicked) : base(item, flagClicked)
		{
			AllowRightSwipe = false;
		}
	}
}
