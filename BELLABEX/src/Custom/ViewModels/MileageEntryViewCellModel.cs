/*
 * View model for one mileage row: it wraps an order item whose option list holds five keyed
 * options (DAY, DATE, CITIES, MSTART, MEND), exposes their values, totals and colours for binding,
 * and opens an option editor page when a field is tapped. One constructor creates a fresh item and
 * builds its options. The other wraps an existing item and builds options only when its list is
 * empty. Tap commands pass through a guard on the order's Temporary flag to showOption, which
 * pushes the editor. The editor's done callback checks end mileage against start, may save, then
 * raises OnModified and a blanket PropertyChanged. Every getter re-reads the option list, so the
 * item is the only state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Shared.Commands;
using Shared.Data.Objects;
using Shared.Delegates;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Ordering.Factories;
using Shared.Ordering.Headers;
using Shared.Resources;
using Shared.Serializers;
using Shared.Views.Options.Interfaces;

using Xamarin.Forms;

namespace BELLABEX.Custom.ViewModels
{
	public class MileageEntryViewCellModel : INotifyPropertyChanged
	{
		#region Members
		/// <summary>
		/// Raised by actionMethod with this cell and its item, but not while the order is
		/// Temporary.
		/// </summary>
		public delegate void OnActionTappedHandler(MileageEntryViewCellModel viewCell, Item item);
		public OnActionTappedHandler OnActionTapped;

		/// <summary>
		/// Raised at the end of onDone after every editor completion; neither constructor assigns
		/// it, so the owner must attach a handler.
		/// </summary>
		public delegate void OnModifiedHandler(MileageEntryViewCellModel viewCell, Item item);
		public OnModifiedHandler OnModified;

		private Order order;
		private Item item;
		private Xamarin.Forms.INavigation navigation;

		/// <summary>
		/// Set to true for a newly created item and false for a wrapped existing one. When false,
		/// every colour getter returns the plain grey background and black text.
		/// </summary>
		public bool ShowCompletionBackcolor;
		Option currentOption;
		#endregion

		#region Events
		public event PropertyChangedEventHandler PropertyChanged;
		#endregion

		#region Properties
		public bool IsEditable
		{
			get
			{
				if (order.Temporary)
				{
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// True only when all five display strings are non-empty. Because it reads Date, a DATE
		/// value that cannot be parsed throws here rather than returning false.
		/// </summary>
		public bool IsComplete
		{
			get
			{
				if (string.IsNullOrEmpty(Day))
				{
					return false;
				}

				if (string.IsNullOrEmpty(Date))
				{
					return false;
				}

				if (string.IsNullOrEmpty(Cities))
				{
					return false;
				}

				if (string.IsNullOrEmpty(MileageStart))
				{
					return false;
				}

				if (string.IsNullOrEmpty(MileageEnd))
				{
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// Returns the first DAY option's value, or an empty string when no such option exists. The
		/// other field getters follow the same lookup by key.
		/// </summary>
		public string Day
		{
			get
			{
				Option option = item.Details.OptionList.FirstOrDefault(x => x.Key == "DAY");

				if (option != null)
				{
					return option.Value;
				}

				return "";
			}
		}

		/// <summary>
		/// Shared pattern for every background getter: the dark resource colour when completion
		/// colouring is on and the field has a value, otherwise the fixed light grey.
		/// </summary>
		public Color DayBackgroundColor
		{
			get
			{
				Option option = item.Details.OptionList.FirstOrDefault(x => x.Key == "DAY");

				if (ShowCompletionBackcolor && option != null && !string.IsNullOrEmpty(option.Value))
				{
                    return ResourceContainer.Get<Color>("colorBackgroundDark");
				}

                return Color.FromHex("#dddddd");
			}
		}

		/// <summary>
		/// Mirrors the background rule: light font resource on the dark background, black
		/// otherwise.
		/// </summary>
		public Color DayTextColor
		{
			get
			{
				Option option = item.Details.OptionList.FirstOrDefault(x => x.Key == "DAY");

				if (ShowCompletionBackcolor && option != null && !string.IsNullOrEmpty(option.Value))
				{
					return ResourceContainer.Get<Color>("fontLight");
				}

				return Color.Black;
			}
		}

		public string Date
		{
			get
			{
				Option option = item.Details.OptionList.FirstOrDefault(x => x.Key == "DATE");

				if (option != null)
				{
					if (string.IsNullOrEmpty(option.Value))
					{
						return "";
					}

					// DateTime.Parse follows the current culture and throws on text it cannot
					// read. The stored value is reformatted for display as month/day/year.
					return DateTime.Parse(option.Value).ToString("MM/dd/yyyy");
				}

				return "";
			}
		}

		public Color DateBackgroundColor
		{
			get
			{
				Option option = item.Details.OptionList.FirstOrDefault(x => x.Key == "DATE");

				if (ShowCompletionBackcolor && option != null && !string.IsNullOrEmpty(option.Value))
				{
                    return ResourceContainer.Get<Color>("colorBackgroundDark");
				}

                return Color.FromHex("#dddddd");
			}
		}

		public Color DateTextColor
		{
			get
			{
				Option option = item.Details.OptionList.FirstOrDefault(x => x.Key == "DATE");

				if (ShowCompletionBackcolor && option != null && !string.IsNullOrEmpty(option.Value))
				{
                    return ResourceContainer.Get<Color>("fontLight");
				}

                return Color.Black;
			}
		}

		public string Cities
		{
			get
			{
				Option option = item.Details.OptionList.FirstOrDefault(x => x.Key == "CITIES");

				if (option != null)
				{
					return option.Value;
				}

				return "";
			}
		}

		public Color CitiesBackgroundColor
		{
			get
			{
				Option option = item.Details.OptionList.FirstOrDefault(x => x.Key == "CITIES");

				if (ShowCompletionBackcolor && option != null && !string.IsNullOrEmpty(option.Value))
				{
                    return ResourceContainer.Get<Color>("colorBackgroundDark");
				}

				return Color.FromHex("#dddddd");
			}
		}

		public Color CitiesTextColor
		{
			get
			{
				Option option = item.Details.OptionList.FirstOrDefault(x => x.Key == "CITIES");

				if (ShowCompletionBackcolor && option != null && !string.IsNullOrEmpty(option.Value))
				{
                    return ResourceContainer.Get<Color>("fontLight");
				}

				return Color.Black;
			}
		}

		public string MileageStart
		{
			get
			{
				Option option = item.Details.OptionList.FirstOrDefault(x => x.Key == "MSTART");

				if (option != null)
				{
					return option.Value;
				}

				return "";
			}
		}

		public Color MileageStartBackgroundColor
		{
			get
			{
				Option option = item.Details.OptionList.FirstOrDefault(x => x.Key == "MSTART");

				if (ShowCompletionBackcolor && option != null && !string.IsNullOrEmpty(option.Value))
				{
                    return ResourceContainer.Get<Color>("colorBackgroundDark");
				}

				return Color.FromHex("#dddddd");
			}
		}

		public Color MileageStartTextColor
		{
			get
			{
				Option option = item.Details.OptionList.FirstOrDefault(x => x.Key == "MSTART");

				if (ShowCompletionBackcolor && option != null && !string.IsNullOrEmpty(option.Value))
				{
                    return ResourceContainer.Get<Color>("fontLight");
				}

				return Color.Black;
			}
		}

		public string MileageEnd
		{
			get
			{
				Option option = item.Details.OptionList.FirstOrDefault(x => x.Key == "MEND");

				if (option != null)
				{
					return option.Value;
				}

				return "";
			}
		}

		public Color MileageEndBackgroundColor
		{
			get
			{
				Option option = item.Details.OptionList.FirstOrDefault(x => x.Key == "MEND");

				if (ShowCompletionBackcolor && option != null && !string.IsNullOrEmpty(option.Value))
				{
                    return ResourceContainer.Get<Color>("colorBackgroundDark");
				}

				return Color.FromHex("#dddddd");
			}
		}

		public Color MileageEndTextColor
		{
			get
			{
				Option option = item.Details.OptionList.FirstOrDefault(x => x.Key == "MEND");

				if (ShowCompletionBackcolor && option != null && !string.IsNullOrEmpty(option.Value))
				{
                    return ResourceContainer.Get<Color>("fontLight");
				}

				return Color.Black;
			}
		}

		/// <summary>
		/// Both fields must be non-empty, otherwise the result is 0. TryParse leaves a failed field
		/// at 0, so start "abc" with end "150" yields 150. Start 1200 with end 1350 yields 150. A
		/// lower end gives a negative number, which onDone checks for.
		/// </summary>
		public int TotalMileageValue
		{
			get
			{
				int start = 0;
				int end = 0;

				if (string.IsNullOrEmpty(MileageStart))
				{
					return 0;
				}

				if (string.IsNullOrEmpty(MileageEnd))
				{
					return 0;
				}

				int.TryParse(MileageStart, out start);
				int.TryParse(MileageEnd, out end);

				return end - start;
			}
		}

		/// <summary>
		/// Same arithmetic as TotalMileageValue, but an empty string stands in for the zero when
		/// either field is blank.
		/// </summary>
		public string TotalMileage
		{
			get
			{
				int start = 0;
				int end = 0;

				if (string.IsNullOrEmpty(MileageStart))
				{
					return "";
				}

				if (string.IsNullOrEmpty(MileageEnd))
				{
					return "";
				}

				int.TryParse(MileageStart, out start);
				int.TryParse(MileageEnd, out end);

				return (end - start).ToString();
			}
		}

		public TapCommand ActionCommand { get; set; }
		public TapCommand DayCommand { get; set; }
		public TapCommand DateCommand { get; set; }
		public TapCommand CitiesCommand { get; set; }
		public TapCommand MileageStartCommand { get; set; }
		public TapCommand MileageEndCommand { get; set; }
		#endregion

		#region Constructor
		/// <summary>
		/// Builds a new item numbered from the current local time. Options are added to a fresh
		/// detail object, and only then is that object applied to the item, so the item gets the
		/// full option list.
		/// </summary>
		public MileageEntryViewCellModel(Order order, Xamarin.Forms.INavigation navigation, OnActionTappedHandler actionTapped)
		{
			this.order = order;
			this.item = new Item(order, DateTime.Now.ToString("yyyyMMddhhmmss"));
			this.navigation = navigation;

			this.OnActionTapped = actionTapped;
			this.ShowCompletionBackcolor = true;

			ItemDetail details = new ItemDetail();
			details.Number = item.Number;

			this.constructItemOptions(details);
			this.item.ApplyDetails(details);

			this.ActionCommand = new TapCommand(this.actionMethod, 1000);
			this.DayCommand = new TapCommand(this.dayMethod, 1000);
			this.DateCommand = new TapCommand(this.dateMethod, 1000);
			this.CitiesCommand = new TapCommand(this.citiesMethod, 1000);
			this.MileageStartCommand = new TapCommand(this.startMethod, 1000);
			this.MileageEndCommand = new TapCommand(this.endMethod, 1000);
		}

		/// <summary>
		/// Wraps an existing item. Options are built only when the list is empty; building then
		/// seeds values from the item's ExtraField1 to ExtraField5.
		/// </summary>
		public MileageEntryViewCellModel(Order order, Item item, Xamarin.Forms.INavigation navigation, OnActionTappedHandler actionTapped)
		{
			this.order = order;
			this.item = item;
			this.navigation = navigation;

			this.OnActionTapped = actionTapped;
			this.ShowCompletionBackcolor = false;

			if (item.Details.OptionList.Count == 0)
			{
				this.constructItemOptions(item.Details);
			}


			this.ActionCommand = new TapCommand(this.actionMethod, 1000);
			this.DayCommand = new TapCommand(this.dayMethod, 1000);
			this.DateCommand = new TapCommand(this.dateMethod, 1000);
			this.CitiesCommand = new TapCommand(this.citiesMethod, 1000);
			this.MileageStartCommand = new TapCommand(this.startMethod, 1000);
			this.MileageEndCommand = new TapCommand(this.endMethod, 1000);
		}
		#endregion

		/// <summary>
		/// Adds the five options in a fixed order with ids "0" to "4". Each option copies its
		/// matching ExtraField when that field is non-empty. Values set after Add still reach the
		/// list because the list holds the same object. Both mileage options carry a serialized
		/// numeric parameter. The method ends with SerializeChildren, so the built list is
		/// serialized once all five are present.
		/// </summary>
		void constructItemOptions(ItemDetail details)
		{
			Option option = new Option();
			option.OptionId = "0";
			option.Key = "DAY";
			option.Description = "ROUTE DAY";
			option.Type = "LIST";
			option.OptionItems = new List<OptionItem>();

			// DAY offers choices 1 to 20, then "OOR" and an entry with an empty abbreviation
			// described as "NULL".
			for (int i = 0; i < 20; i++)
			{
				option.OptionItems.Add(new OptionItem() { OptionId = 0, Abbrev = (i + 1).ToString() ?? "", Description = (i + 1).ToString() ?? "" });
			}

			option.OptionItems.Add(new OptionItem() { OptionId = 0, Abbrev = "OOR", Description = "OUT OF ROUTE" });
			option.OptionItems.Add(new OptionItem() { OptionId = 0, Abbrev = "", Description = "NULL" });
			details.OptionList.Add(option);

			if (!string.IsNullOrEmpty(details.ExtraField1))
			{
				option.Value = details.ExtraField1;
			}

			option = new Option();
			option.OptionId = "1";
			option.Key = "DATE";
			option.Description = "DATE";
			option.Type = "DATE";
			option.OptionItems = new List<OptionItem>();
			details.OptionList.Add(option);

			if (!string.IsNullOrEmpty(details.ExtraField2))
			{
				option.Value = details.ExtraField2;
			}

			option = new Option();
			option.OptionId = "2";
			option.Key = "CITIES";
			option.Description = "CITIES TRAVELED";
			option.Type = "LISTTEXT";
			option.OptionItems = new List<OptionItem>();

			List<OptionItem> cities = new List<OptionItem>();
			// The parameter key match ignores case. Without the parameter, CITIES has no choices.
			Parameter parameter = this.order.ParameterReader.Parameters.FirstOrDefault(x => x.Key.ToLower() == "mileage cities");

			if (parameter != null)
			{
				// Split does not trim, so "Alba, Boone" yields " Boone", whose leading space sorts
				// it ahead of "Alba" below.
				string[] split = parameter.Value.Split(',');

				for (int i = 0; i < split.Length; i++)
				{
					cities.Add(new OptionItem() { Abbrev = split[i], Description = split[i] });
				}
			}

			option.OptionItems = cities.OrderBy(x => x.Description).ToList();
			details.OptionList.Add(option);

			if (!string.IsNullOrEmpty(details.ExtraField3))
			{
				option.Value = details.ExtraField3;
			}

			option = new Option();
			option.OptionId = "3";
			option.Key = "MSTART";
			option.Description = "MILEAGE START";
			option.Type = "TEXT";
			option.OptionItems = new List<OptionItem>();
			OptionParameter oParameter = new OptionParameter();
			oParameter.Type = "numeric";
			option.Parameter = JSON.Serialize(oParameter);
			details.OptionList.Add(option);

			if (!string.IsNullOrEmpty(details.ExtraField4))
			{
				option.Value = details.ExtraField4;
			}

			option = new Option();
			option.OptionId = "4";
			option.Key = "MEND";
			option.Description = "MILEAGE END";
			option.Type = "TEXT";
			option.OptionItems = new List<OptionItem>();
			oParameter = new OptionParameter();
			oParameter.Type = "numeric";
			option.Parameter = JSON.Serialize(oParameter);

			if (!string.IsNullOrEmpty(details.ExtraField5))
			{
				option.Value = details.ExtraField5;
			}

			details.OptionList.Add(option);

			details.SerializeChildren();
		}

		/// <summary>
		/// Does nothing for a Temporary order; otherwise hands the item to the owner's handler, if
		/// one is attached.
		/// </summary>
		void actionMethod()
		{
			if (this.order.Temporary)
			{
				return;
			}

			OnActionTapped?.Invoke(this, this.item);
		}

		/// <summary>
		/// Lets the owner run the same guarded action as a tap on the row.
		/// </summary>
		public void TriggerAction()
		{
			this.actionMethod();
		}

		/// <summary>
		/// True when any option has a non-empty value. It scans the whole list and does not stop at
		/// the first hit.
		/// </summary>
		public bool HasEnteredValues()
		{
			bool hasValue = false;

			foreach (Option option in this.item.Details.OptionList)
			{
				if (!string.IsNullOrEmpty(option.Value))
				{
					hasValue = true;
				}
			}

			return hasValue;
		}

		/// <summary>
		/// The five field tap handlers share one shape: no-op for a Temporary order, otherwise find
		/// the option by key and open its editor.
		/// </summary>
		void dayMethod()
		{
			if (this.order.Temporary)
			{
				return;
			}

			Option option = item.Details.OptionList.FirstOrDefault(x => x.Key == "DAY");
			this.showOption(option);
		}

		void dateMethod()
		{
			if (this.order.Temporary)
			{
				return;
			}

			Option option = item.Details.OptionList.FirstOrDefault(x => x.Key == "DATE");
			this.showOption(option);
		}

		void citiesMethod()
		{
			if (this.order.Temporary)
			{
				return;
			}

			Option option = item.Details.OptionList.FirstOrDefault(x => x.Key == "CITIES");
			this.showOption(option);
		}

		void startMethod()
		{
			if (this.order.Temporary)
			{
				return;
			}

			Option option = item.Details.OptionList.FirstOrDefault(x => x.Key == "MSTART");
			this.showOption(option);
		}

		void endMethod()
		{
			if (this.order.Temporary)
			{
				return;
			}

			Option option = item.Details.OptionList.FirstOrDefault(x => x.Key == "MEND");
			this.showOption(option);
		}

		/// <summary>
		/// Returns without navigating if the option is missing or the factory produces no view. As
		/// an async void method, any failure in PushAsync is not reported back to the tap handler.
		/// </summary>
		async void showOption(Option option)
		{
			if (option == null)
			{
				return;
			}

			IOptionView optionview = new OptionViewFactory().Create(this.item, option, false, false);

			if (optionview == null)
			{
				return;
			}

			optionview.OnDone = new Shared.Delegates.Delegates.OnDoneDelegate(this.onDone);
			optionview.OnBack = new Shared.Delegates.Delegates.OnBackDelegate(this.onBack);

			// An item whose ID is zero or less has not been stored, so the editor is told not to
			// apply its save behaviour.
			if (this.item.ID <= 0)
			{
				optionview.ApplySaveFunctionality(false);
			}

			await this.navigation.PushAsync(optionview.Page, false);
		}

		/// <summary>
		/// Back navigation from the editor neither refreshes bindings nor raises OnModified.
		/// </summary>
		void onBack()
		{

		}

		/// <summary>
		/// Runs after the editor finishes. If the end mileage is below the start, the user is
		/// alerted and the end is reset to equal the start. Start 1200 with end 1100 gives -100;
		/// after the reset the total is 0. The reset is saved only when the item already has a
		/// positive ID.
		/// </summary>
		async void onDone(object obj)
		{
			if (this.TotalMileageValue < 0 && !string.IsNullOrEmpty(this.MileageStart) && !string.IsNullOrEmpty(this.MileageEnd))
			{
				await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Invalid Mileage", "Sorry, but you cannot have an end mileage that is less than the starting mileage.", "Okay");

				// Cannot be null here: a non-empty MileageEnd means a MEND option exists.
				this.item.Details.OptionList.FirstOrDefault(x => x.Key == "MEND").Value = this.MileageStart;

				if (this.item.ID > 0)
				{
					this.item.Save(true);
				}
			}
			

			OnModified?.Invoke(this, this.item);
			// A null property name tells bindings that every property changed. That refreshes
			// values, totals, colours and IsComplete together after any edit.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
		}
	}
}
