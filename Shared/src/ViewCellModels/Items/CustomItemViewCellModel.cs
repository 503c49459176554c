using System;
using Xamarin.Forms;


namespace Shared.ViewCellModels.Items
{
	/// <summary>
	/// Item row with par, on-hand and two unit quantities. Each plus or minus tap recomputes the
	/// order quantity and saves the item.
	/// </summary>
	public class CustomItemViewCellModel : ItemViewCellModel
	{
		#region Delegates
		
		/// <summary>A delegate that is used to notify the presenter that a quantity action was taken. The caller can determine which field was modified.</summary>
		/// <param name="quantityField">The field that is being acted upon. Possible values are: "par", "onhand", "uom1", "uom2".</param>
		/// <returns>A value indicating whether the action is overridden and should not continue.</returns>
		public delegate bool? OnQuantityActionTappedHandler(string quantityField);
		public OnQuantityActionTappedHandler OnQuantityActionTapped { get; set; } //Interface allows for notify action taken.  Passes true or false to allow or cancel action
		
		#endregion
		
		#region Events
		#endregion
		
		#region Properties

		public string UOM1 { get { return (Item.Details == null) ? "" : Item.Details.UOM1; } }
		public string UOM2 { get { return (Item.Details == null) ? "" : Item.Details.UOM2; } }
		/// <summary>
		/// Negative stored quantities display as 0; the item itself is not changed.
		/// </summary>
		public string ParQuantity { get { return Item.PAR < 0 ? "0" : Item.PAR.ToString() ?? ""; } }
		public string OnHandQuantity { get { return Item.QtyOnHand < 0 ? "0" : Item.QtyOnHand.ToString() ?? ""; } }
		public string UOM1Quantity { get { return Item.UOM1OnHand < 0 ? "0" : Item.UOM1OnHand.ToString() ?? ""; } }
		public string UOM2Quantity { get { return Item.UOM2OnHand < 0 ? "0" : Item.UOM2OnHand.ToString() ?? ""; } }

		public bool ParVisible { get { return true; } }
		public bool OnHandVisible { get { return true; } }
		public bool UOM1Visible { get { return true; } }
		public bool UOM2Visible { get { return true; } }

		public bool ShowParPlusButton { get { return true; } }
		public bool ShowOnHandPlusButton { get { return true; } }
		public bool ShowUOM1PlusButton { get { return true; } }
		public bool ShowUOM2PlusButton { get { return true; } }

		/// <summary>
		/// The base row never highlights a field; the detail model overrides these.
		/// </summary>
		public virtual bool PARSelected { get { return false; } }
		public virtual bool OnHandSelected { get { return false; } }
		public virtual bool UOM1Selected { get { return false; } }
		public virtual bool UOM2Selected { get { return false; } }
		public virtual bool QtySelected { get { return false; } }

		/// <summary>
		/// Minus shows only above zero, matching the guard in the minus methods.
		/// </summary>
		public bool ShowParMinusButton { get { return Item.PAR > 0 ? true : false; } }
		public bool ShowOnHandMinusButton { get { return Item.QtyOnHand > 0 ? true : false; } }
		public bool ShowUOM1MinusButton { get { return Item.UOM1OnHand > 0 ? true : false; } }
		public bool ShowUOM2MinusButton { get { return Item.UOM2OnHand > 0 ? true : false; } }

		public Command ParPlusCommand { get; set; }
		public Command OnHandPlusCommand { get; set; }
		public Command UOM1PlusCommand { get; set; }
		public Command UOM2PlusCommand { get; set; }

		public Command ParMinusCommand { get; set; }
		public Command OnHandMinusCommand { get; set; }
		public Command UOM1MinusCommand { get; set; }
		public Command UOM2MinusCommand { get; set; }

		#endregion

		#region Methods

		/// <summary>Default constructor for CustomItemViewCellModel.</summary>
		public CustomItemViewCellModel(Ordering.Elements.Item item, Delegates.Delegates.OnItemTileActionClickedHandler flagClicked) : base(item, flagClicked)
		{
			ParPlusCommand = new Command(new System.Action(parPlusMethod));
			OnHandPlusCommand = new Command(new System.Action(onHandPlusMethod));
			UOM1PlusCommand = new Command(new System.Action(uom1PlusMethod));
			UOM2PlusCommand = new Command(new System.Action(uom2PlusMethod));

			ParMinusCommand = new Command(new System.Action(parMinusMethod));
			OnHandMinusCommand = new Command(new System.Action(onHandMinusMethod));
			UOM1MinusCommand = new Command(new System.Action(uom1MinusMethod));
			UOM2MinusCommand = new Command(new System.Action(uom2MinusMethod));
		}

		#region Button Events

		private void parPlusMethod()
		{
			//Notify event action taken
			bool? override_action = OnQuantityActionTapped?.Invoke("par");
			// Only an explicit true cancels. A null result (no handler) or false lets the change
			// go ahead; every button below works the same way.
			if (override_action == true) //if plugin opts to override, don't continue...						
			{
				return;
			}

			//Increment by 1 and verify activity rule
			if(Item.PAR < 0)
			{
				Item.PAR = 0;
			}
			Item.PAR++;

			NotifyPropertyChanged("ParQuantity");
			NotifyPropertyChanged("ShowParPlusButton");
			NotifyPropertyChanged("ShowParMinusButton");

			// Par and on-hand edits use the par formula; unit edits use the UOM formula.
			updateParOrderQuantity();
		}

		private void onHandPlusMethod()
		{
			//Notify event action taken
			bool? override_action = OnQuantityActionTapped?.Invoke("onhand");
			if (override_action == true) //if plugin opts to override, don't continue...
			{
				return;
			}

			//Increment by 1 and verify activity rule
			if (Item.QtyOnHand < 0)
			{
				Item.QtyOnHand = 0;
			}
			Item.QtyOnHand++;

			NotifyPropertyChanged("OnHandQuantity");
			NotifyPropertyChanged("ShowOnHandPlusButton");
			NotifyPropertyChanged("ShowOnHandMinusButton");

			updateParOrderQuantity();
		}

		private void uom1PlusMethod()
		{
			//Notify event action taken
			bool? override_action = OnQuantityActionTapped?.Invoke("uom1");
			if (override_action == true) //if plugin opts to override, don't continue...
			{
				return;
			}

			//Increment by 1 and verify activity rule
			if (Item.UOM1OnHand < 0)
			{
				Item.UOM1OnHand = 0;
			}
			Item.UOM1OnHand++;

			NotifyPropertyChanged("UOM1Quantity");
			NotifyPropertyChanged("ShowUOM1PlusButton");
			NotifyPropertyChanged("ShowUOM1MinusButton");

			updateUOMOrderQuantity();
		}

		private void uom2PlusMethod()
		{
			//Notify event action taken
			bool? override_action = OnQuantityActionTapped?.Invoke("uom2");
			if (override_action == true) //if plugin opts to override, don't continue...
			{
				return;
			}

			//Increment by 1 and verify activity rule
			if (Item.UOM2OnHand < 0)
			{
				Item.UOM2OnHand = 0;
			}
			Item.UOM2OnHand++;

			NotifyPropertyChanged("UOM2Quantity");
			NotifyPropertyChanged("ShowUOM2PlusButton");
			NotifyPropertyChanged("ShowUOM2MinusButton");

			updateUOMOrderQuantity();
		}

		private void parMinusMethod()
		{
			//Notify event action taken
			bool? override_action = OnQuantityActionTapped?.Invoke("par");
			if (override_action == true) //if plugin opts to override, don't continue...
			{
				return;
			}

			//Decrement by 1 and verify activity rule
			if (Item.PAR > 0)
			{
				Item.PAR--;
				NotifyPropertyChanged("ParQuantity");
				NotifyPropertyChanged("ShowParPlusButton");
				NotifyPropertyChanged("ShowParMinusButton");
				updateParOrderQuantity();
			}
		}

		private void onHandMinusMethod()
		{
			//Notify event action taken
			bool? override_action = OnQuantityActionTapped?.Invoke("onhand");
			if (override_action == true) //if plugin opts to override, don't continue...
			{
				return;
			}

			//Decrement by 1 and verify activity rule
			if (Item.QtyOnHand > 0)
			{
				Item.QtyOnHand--;
				NotifyPropertyChanged("OnHandQuantity");
				NotifyPropertyChanged("ShowOnHandPlusButton");
				NotifyPropertyChanged("ShowOnHandMinusButton");
				updateParOrderQuantity();
			}
		}

		private void uom1MinusMethod()
		{
			//Notify event action taken
			bool? override_action = OnQuantityActionTapped?.Invoke("uom1");
			if (override_action == true) //if plugin opts to override, don't continue...
			{
				return;
			}

			//Decrement by 1 and verify activity rule
			if (Item.UOM1OnHand > 0)
			{
				Item.UOM1OnHand--;
				NotifyPropertyChanged("UOM1Quantity");
				NotifyPropertyChanged("ShowUOM1PlusButton");
				NotifyPropertyChanged("ShowUOM1MinusButton");
				updateUOMOrderQuantity();
			}
		}

		private void uom2MinusMethod()
		{
			//Notify event action taken
			bool? override_action = OnQuantityActionTapped?.Invoke("uom2");
			if (override_action == true) //if plugin opts to override, don't continue...
			{
				return;
			}

			//Decrement by 1 and verify activity rule
			if (Item.UOM2OnHand > 0)
			{
				Item.UOM2OnHand--;
				NotifyPropertyChanged("UOM2Quantity");
				NotifyPropertyChanged("ShowUOM2PlusButton");
				NotifyPropertyChanged("ShowUOM2MinusButton");
				updateUOMOrderQuantity();
			}
		}

		#endregion

		#region Other Methods are here

		/// <summary>
		/// Order quantity is par minus on-hand, with negatives read as 0 and the result floored at
		/// 0. Par 10 with on-hand 4 gives 6; with on-hand 12 it gives 0.
		/// </summary>
		private void updateParOrderQuantity()
		{
			var maxPar = Math.Max(Item.PAR, 0);
			var maxOnHand = Math.Max(Item.QtyOnHand, 0);
			var qty = Math.Max(maxPar - maxOnHand, 0);

			Item.Qty = qty;

			// For a par-type order header, this call recomputes Qty by the UOM formula, so the save
			// follows it.
			NotifyInputPropertiesChanged();
			Item.Save(true); //force save for backgrounding condition
		}

		private void updateUOMOrderQuantity(bool saveItem = true, bool updateInputProperties = true)
		{
			int divisor = 1;
			// Missing details, or a divisor below 1, fall back to 1, which leaves UOM1 undivided.
			if (Item.Details != null)
			{
				divisor = Item.Details.ParDivisor;
			}

			//Avoid divide by zero error
			if (divisor < 1)
			{
				divisor = 1;
			}

			var maxUOM1onHand = Math.Max((int)Item.UOM1OnHand, 0);
			var maxUOM2onHand = Math.Max((int)Item.UOM2OnHand, 0);
			var maxPAR = Math.Max(Item.PAR, 0);

			// UOM1 is divided and rounded half away from zero, then UOM2 is added. Divisor 4, UOM1
			// 6 and UOM2 2 give 1.5 rounded to 2, plus 2, which is 4.
			var parUnits = (int)Math.Max(Math.Round((double)maxUOM1onHand / (double)divisor, MidpointRounding.AwayFromZero) + maxUOM2onHand, 0); //sum parent units

			// Par 10 less 4 parent units gives 6; the result is never below 0.
			var qty = Math.Max(maxPAR - parUnits, 0);

			Item.Qty = qty;

			if (saveItem)
			{
				Item.Save(true); //force save for backgrounding condition
			}


			if (updateInputProperties)
			{
				NotifyInputPropertiesChanged();
			}
		}

		/// <summary>
		/// Recomputes Qty without saving but still raises the input notifications; the unit rows
		/// are then refreshed explicitly.
		/// </summary>
		public void UpdateQuantities()
		{
			updateUOMOrderQuantity(false);

			//Update Custom Quantities
			NotifyPropertyChanged("UOM1Quantity");
			NotifyPropertyChanged("ShowUOM1PlusButton");
			NotifyPropertyChanged("ShowUOM1MinusButton");

			NotifyPropertyChanged("UOM2Quantity");
			NotifyPropertyChanged("ShowUOM2PlusButton");
			NotifyPropertyChanged("ShowUOM2MinusButton");
		}


		public void NotifyCustomPropertiesChanged()
		{
			NotifyPropertyChanged("ParQuantity");
			NotifyPropertyChanged("OnHandQuantity");
			NotifyPropertyChanged("UOM1Quantity");
			NotifyPropertyChanged("UOM2Quantity");

			NotifyPropertyChanged("ShowUOM1PlusButton");
			NotifyPropertyChanged("ShowUOM1MinusButton");
			NotifyPropertyChanged("ShowUOM2PlusButton");
			NotifyPropertyChanged("ShowUOM2MinusButton");
		}

		/// <summary>
		/// Both flags are passed as false so the recompute neither saves nor calls back into this
		/// method, which would recurse.
		/// </summary>
		public override void NotifyInputPropertiesChanged()
		{
			// Items without an order, or with other header types, skip the recompute.
			if (Item.Order != null && Item.Order.ParameterReader.TypeOfHeader == Ordering.Enums.TypeOfHeader.Par)
			{
				updateUOMOrderQuantity(false, false);
			}

			NotifyCustomPropertiesChanged();

			base.NotifyInputPropertiesChanged();
		}
		#endregion

		#endregion
	}

	/// <summary>
	/// Used to track selected quantity field for editing
	/// </summary>
	internal class CustomItemViewDetailModel : CustomItemViewCellModel
    {
		#region Properties

		#region Quantity Selecteds

		/// <summary>
		/// At most one field reads as selected; "" or an unknown name selects none.
		/// </summary>
		public override bool PARSelected { get { return (fieldSelected == "par") ? true : false; } }
		public override bool OnHandSelected { get { return (fieldSelected == "onhand") ? true : false; } }
		public override bool UOM1Selected { get { return (fieldSelected == "uom1") ? true : false; } }
		public override bool UOM2Selected { get { return (fieldSelected == "uom2") ? true : false; } }
		public override bool QtySelected { get { return (fieldSelected == "qty") ? true : false; } }

		#endregion

		#endregion
		private string fieldSelected = "";
		/// <summary>
		/// All five flags are raised so that the previous selection clears as well.
		/// </summary>
		public void SetSelectedQtyField(string field)
		{
			fieldSelected = field;

			NotifyPropertyChanged("PARSelected");
			NotifyPropertyChanged("OnHandSelected");
			NotifyPropertyChanged("UOM1Selected");
			NotifyPropertyChanged("UOM2Selected");
			NotifyPropertyChanged("QtySelected");

		}

		#region Methods

		public CustomItemViewDetailModel(Ordering.Elements.Item item, Delegates.Delegates.OnItemTileActionClickedHandler flagClicked) : base(item, flagClicked)
		{
		}

		#endregion
	}
}
