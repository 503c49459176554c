/*
 * Presents a Customer as a selectable list row: the text properties read straight through to the
 * Customer, and a tap toggles Selected. Before a tap selects the row, the owner is asked through
 * IsSelectionAllowed, so it can limit how many rows are selected; a tap that deselects is never
 * blocked. After each toggle the owner is told through SelectionChanged. The row shows the HTML
 * view when the customer has HTML text and the basic fields otherwise.
 */
using Shared.Ordering.Auxiliary;
using System.ComponentModel;
using Xamarin.Forms;

namespace Shared.ViewCellModels.Offline
{
	public class OfflineCustomerViewCellModel : INotifyPropertyChanged
	{
		#region Events

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Properties

		public Customer Customer { get; private set; }

		public string Number { get { return Customer.Number; } }
		public string Name { get { return Customer.Name; } }
		public string Address { get { return Customer.Address; } }
		public string Location { get { return Customer.Location; } }

		public bool ShowHtmlDisplay
		{
			get
			{
				return !ShowBasicDisplay;
			}
		}

		public bool ShowBasicDisplay
		{
			get
			{
				if (string.IsNullOrEmpty(HtmlDisplay))
				{
					return true;
				}

				return false;
			}
		}

		public double HtmlFontSize
		{
			get
			{
				return Customer.HtmlFontSize;
			}
		}

		public string HtmlDisplay
		{
			get
			{
				return Customer.HtmlDisplay;
			}
		}

		private bool selected;
		public bool Selected
		{
			get { return selected; }
			set
			{
				// Raises events only on a real change, for both Selected and the derived
				// Unselected.
				if (selected != value)
				{
					selected = value;
					PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Selected"));
					PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Unselected"));
				}
			}
		}

		public bool Unselected { get { return !Selected; } }

		public Command ItemTappedCommand { get; set; }

		#endregion

		public delegate bool IsSelectionAllowedHandler();
		public IsSelectionAllowedHandler IsSelectionAllowed;

		public delegate void SelectionChangedHandler();
		public SelectionChangedHandler SelectionChanged;

		public OfflineCustomerViewCellModel(Customer customer)
		{
			Customer = customer;
			ItemTappedCommand = new Command(new System.Action(tappedMethod));
		}

		private void tappedMethod()
		{
			// A null IsSelectionAllowed lets every selection through.
			if (!Selected && IsSelectionAllowed != null && !IsSelectionAllowed.Invoke())
			{
				return;
			}

			Selected = !Selected;
			SelectionChanged?.Invoke();
		}
	}
}
