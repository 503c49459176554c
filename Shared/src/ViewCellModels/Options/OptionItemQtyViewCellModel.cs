/*
 * Backs a quantity row for one OptionItem, keeping the count as a string in OptionItem.Value. The
 * plus and minus commands step the value by one within 0 to 999, write it back, call
 * OnValueChanged and then refresh Quantity. A tap on the quantity goes through a TapCommand and
 * hands this cell to OnKeypadRequested, so the owner can enter a number directly. Selected only
 * drives the highlight colour.
 */
using System.ComponentModel;
using Xamarin.Forms;

using Shared.Ordering.Elements.Auxiliary;
using Shared.Delegates;
using Shared.Commands;
using Shared.Converters;

namespace Shared.ViewCellModels.Options
{
	public class OptionItemQtyViewCellModel : INotifyPropertyChanged
	{
		#region Delegates
		
		public Delegates.Delegates.OnValueChangedDelegate OnValueChanged;
		public Delegates.Delegates.OnActionRequestedDelegate OnKeypadRequested;
		
		#endregion

		#region Events
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		#endregion

		#region Properties
		
		public OptionItem OptionItem { get; private set; }

		public string Description { get { return OptionItem.Description; } }
		/// <summary>
		/// An empty Value shows as blank; otherwise Value goes through ToInt32, so the shown text
		/// is the parsed number.
		/// </summary>
		public string Quantity { get { return string.IsNullOrEmpty(OptionItem.Value) ? "" : OptionItem.Value.ToInt32().ToString(); } }

		private bool selected;
		public Color BackgroundColor
		{
			get
			{
				//Show selection if selected
				if (selected)
				{
					return Color.Orange.MultiplyAlpha(0.5);
				}
				else
				{
					return Color.Transparent;
				}
			}
		}

		public Command MinusCommand { get; set; }
		public Command PlusCommand { get; set; }
		public TapCommand QtyCommand { get; set; }

		public bool Selected
		{
			get
			{
				return selected;
			}

			set
			{
				selected = value;
				// Raises only BackgroundColor, not Selected, so bindings to Selected itself are
				// not refreshed.
				NotifyPropertyChanged("BackgroundColor");
			}
		}
		#endregion

		#region Methods

		/// <summary>Default constructor for OptionItemQtyViewCellModel.</summary>
		public OptionItemQtyViewCellModel(OptionItem optionItem)
		{
			OptionItem = optionItem;

			MinusCommand = new Command(new System.Action(minusMethod));
			PlusCommand = new Command(new System.Action(plusMethod));
			QtyCommand = new TapCommand(new System.Action(qtyMethod), 1000d);
		}

		private void minusMethod()
		{
			int oldValue = OptionItem.Value.ToInt32();

			//Decrement by 1 and verify activity rule
			if (oldValue > 0) oldValue--;

			//Set OptionItem qty
			if (oldValue > 0)
			{
				// Zero is never stored as "0": for example, Value "1" steps to 0 and is written as
				// "", which Quantity shows as blank.
				OptionItem.Value = oldValue.ToString();
			}
			else
			{
				OptionItem.Value = "";
			}

			OnValueChanged?.Invoke();
			NotifyPropertyChanged("Quantity");
		}

		private void plusMethod()
		{
			int oldValue = OptionItem.Value.ToInt32();

			//Increment by 1 and verify activity rule
			if (oldValue < 999) oldValue++;

			// At 999 the value is rewritten unchanged, but OnValueChanged and the Quantity refresh
			// still run.
			OptionItem.Value = oldValue.ToString();

			OnValueChanged?.Invoke();
			NotifyPropertyChanged("Quantity");
		}

		private void qtyMethod()
		{
			OnKeypadRequested?.Invoke(this);
		}
		
		public void NotifyPropertyChanged(string property = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
		}
		#endregion
	}

}
