/*
 * Drives the detail page for one order item: it builds the item tile and its view-cell model, the
 * option list, the slide-out menu, and a numeric keypad that edits one quantity field of the item
 * at a time. The field the keypad edits is held in quantityKeypadField. Taps on the tile set it,
 * and it is cleared whenever the keypad hides. isFirstQuantityTap makes the first digit after
 * opening replace the value rather than append to it. Keypad edits to an already saved item are
 * only flagged and saved when the view disappears, while new items, quantity breaks, checkbox
 * options and deletes are saved at once.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Linq;

using Shared.Ordering.Headers;
using Shared.Ordering.Elements;
using Shared.Controls;
using Shared.Controls.Buttons;
using Shared.Controls.Panels;

using Xamarin.Forms;
using Shared.ViewCellModels;
using Shared.ViewModels.Base;
using Shared.Ordering.Helpers;
using Shared.Helpers.Barcodes;
using Shared.Setup;
using Shared.ViewModels.Ordering.Submodels;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Ordering.Favorites.Helpers;
using Shared.Commands;
using Shared.Views.Options.Interfaces;
using Shared.Delegates;
using Shared.Controls.ItemTiles.Factories;
using Shared.ViewCellModels.Items;
using Shared.ViewCellModels.Options;
using Shared.Extensions;
using Shared.Serializers;
using Shared.Ordering.Factories;
using Shared.Controls.ItemTiles;

namespace Shared.ViewModels.Ordering
{
	public class DetailViewModel : BaseViewModel
	{
		protected Order order;
		protected Item item;

		/// <summary>
		/// Reads flags from the order's parameters, such as custom header, label printing, tile
		/// type and height, and favorites. It is built once in the constructor.
		/// </summary>
		ParameterReader parameterReader;
		SettingsReader settingsReader;
		/// <summary>
		/// True when the page was opened as a popup after a lookup; it hides the DELETE menu entry
		/// and skips the automatic option popup on first appearance.
		/// </summary>
		bool isPostLookupPopup;

		protected OrderHeaderHelper header;
		public override object PrintableObject => item;

		/// <summary>
		/// Host callbacks: OnDone fires with null when the page closes, OnItemDeleted after a
		/// confirmed delete, and OnItemModified after each change made here.
		/// </summary>
		public Delegates.Delegates.OnDoneDelegate OnDone { get; set; }
		public Delegates.Delegates.OnItemDeletedDelegate OnItemDeleted { get; set; }

		public Delegates.Delegates.OnItemModifiedDelegate OnItemModified { get; set; }

		/// <summary>
		/// An item can be edited only while its order is neither locked nor sent; the keypad,
		/// option taps, quantity breaks and the DELETE entry all depend on this.
		/// </summary>
		public bool IsItemEditable
		{
			get
			{
				if (order.Locked)
					return false;

				if (order.Sent)
					return false;

				return true;
			}
		}

		/// <summary>
		/// Quantity editing is refused for a missing or temporary order; otherwise the order's
		/// AllowQtyEdit parameter decides, read through a fresh ParameterReader on each get.
		/// </summary>
		protected bool OrderAllowsQuantityEdit
		{
			get
			{
				if (order != null)
				{
					if (order.Temporary)
					{
						return false;
					}
					else
					{
						ParameterReader reader = new ParameterReader(order.Parameters);
						return reader.AllowQtyEdit;
					}
				}
				else
					return false;
			}
		}

		/// <summary>
		/// The header helper is created on first read and reused; the parameter reader chooses the
		/// custom header over the type header.
		/// </summary>
		public override string SecondaryHeaderDisplayString
		{
			get
			{
				if (this.header == null)
				{
					header = new OrderHeaderHelper(order);
				}

				if (this.parameterReader.HasCustomHeader)
				{
					return this.header.CustomHeader;
				}
				else
				{
					return this.header.TypeHeader;
				}
			}
		}

		/// <summary>
		/// A new collection is built on every read, so it reflects the current editable and
		/// printing state. Blank entries sit between groups. DELETE appears only outside the
		/// post-lookup popup on an editable item, both print entries appear only with label
		/// printing, and the HRID line appears only when there is an order.
		/// </summary>
		public override ObservableCollection<HamburgerMenuItem> HamburgerMenuItems
		{
			get
			{
				ObservableCollection<HamburgerMenuItem> collection = new ObservableCollection<HamburgerMenuItem>
				{
					new HamburgerMenuItem("HOME", "vhome_icon.png"),
					new HamburgerMenuItem("", "")
				};

				if (!isPostLookupPopup && IsItemEditable)
				{
					collection.Add(new HamburgerMenuItem("DELETE", "vdelete_icon.png"));
					collection.Add(new HamburgerMenuItem("", ""));
				}
				if (this.parameterReader.EnableLabelPrinting)
				{
					collection.Add(new HamburgerMenuItem("PRINT TAG", "vprint_icon.png"));
				}

				collection.Add(new HamburgerMenuItem("", ""));

				if (parameterReader.EnableLabelPrinting)
				{
					collection.Add(new HamburgerMenuItem("PRINT SETUP", "vprintsetup_icon.png"));
				}
				collection.Add(new HamburgerMenuItem("USER SETUP", "vusersetup_icon.png"));
				collection.Add(new HamburgerMenuItem("HELP", "vhelp_icon.png"));
				collection.Add(new HamburgerMenuItem("REPORT A PROBLEM", "vproblem_icon.png"));

				if (order != null)
				{
					collection.Add(new HamburgerMenuItem("", ""));
					collection.Add(new HamburgerMenuItem("HRID: " + order.HumanRedableId, ""));
				}

				return collection;
			}
		}

		public virtual View CreateItemTile()
		{
			ItemTileFactory factory = new ItemTileFactory(this.parameterReader);
			return factory.Create();
		}

		public virtual double ItemTileHeight => this.parameterReader.TileHeight;

		/// <summary>
		/// Custom tiles get a model that reports quantity-field taps to onQuantityTapped; any other
		/// tile type gets the plain detail model. This method is called from this class's
		/// constructor, so an override runs before a derived class's constructor body.
		/// </summary>
		public virtual ItemViewCellModel CreateItemViewModel(Item item)
		{
			if (this.parameterReader.TypeOfTile.ToLower() == "custom")
			{
				var model = new CustomItemViewDetailModel(item, onActionClicked);
				model.OnItemModified = new ItemViewCellModel.OnItemModifiedHandler(onItemModified);
				model.OnQuantityActionTapped = new CustomItemViewCellModel.OnQuantityActionTappedHandler(onQuantityTapped);

				bool qtyReadOnly = false;
				// If the item qty/order qty is readonly, hide the keypad
				foreach(Parameter param in order.Parameters.FindAll(x => x.Key.ToLower().Contains("custom tile qty")))
				{
					// Each order parameter whose key contains "custom tile qty" (any case) holds a
					// JSON tile setting. One that targets the Quantity field, or no field, and is
					// read-only hides both the keypad and its button.
					var parameters = JSON.Deserialize<ItemTileFactory.CustomTileObjectParameters>(param.Value);
					if(parameters.Field == "Quantity" || String.IsNullOrEmpty(parameters.Field))
					{
						if(parameters.GetReadOnly())
						{
							qtyReadOnly = true;
						}
					}
				}

				if(qtyReadOnly)
				{
					// While this runs inside the constructor, ItemModel is not yet assigned, so
					// the setter's tile update finds no custom model to update.
					this.QuantityKeypadVisible = false;
					this.IsKeypadButtonVisible = false;
				}

				return model;
			}
			else
				return new ItemViewDetailModel(item, onActionClicked) { OnItemModified = new ItemViewCellModel.OnItemModifiedHandler(onItemModified) };
		}

		public ItemViewCellModel ItemModel { get; set; }

		/// <summary>
		/// The first tap on a field selects it and opens the keypad. Tapping the selected field
		/// again closes the keypad, and the setter then clears the selection. Tapping a different
		/// field switches to it and re-arms isFirstQuantityTap, so the next digit replaces that
		/// field's value.
		/// </summary>
		bool? onQuantityTapped(string field)
		{
			if (String.IsNullOrEmpty(this.quantityKeypadField))
			{
				this.quantityKeypadField = field;
				this.QuantityKeypadVisible = true;
			}
			else if (this.quantityKeypadField == field)
			{
				this.QuantityKeypadVisible = false;
			}
			else
			{
				this.isFirstQuantityTap = true;
				this.quantityKeypadField = field;
			}

			this.setSelectedQuantity();
			return true;
		}

		/// <summary>
		/// Only the custom detail model tracks a selected field; for other models this does
		/// nothing.
		/// </summary>
		void setSelectedQuantity()
		{
			if(ItemModel is CustomItemViewDetailModel)
			{
				((CustomItemViewDetailModel)ItemModel).SetSelectedQtyField(this.quantityKeypadField);
			}
		}

		/// <summary>
		/// Tile action taps are passed to ItemActionHelper with this page's navigation, settings
		/// and order.
		/// </summary>
		protected void onActionClicked(Item item, TileActionViewModel model)
		{
			var helper = new Shared.Helpers.Items.ItemActionHelper();
			helper.ShowItems(navigation, settings, order, item, model, null);
		}

		public bool IsFavorite => this.favoriteHelper.IsFavorite;
		public bool AllowFavorites => this.parameterReader.AllowFavorites;
		public Shared.Commands.TapCommand FavoriteCommand { get; set; }

		FavoriteHelper favoriteHelper;

		/// <summary>
		/// Reserves a height of 64 for the quantity-break row only when the item has breaks.
		/// </summary>
		public double QuantityBreakAreaHeight
		{
			get
			{
				if (this.QuantityBreakModel.HasQuantityBreaks)
					return 64;
				else
					return 0;
			}
		}
		public QuantityBreakModel QuantityBreakModel { get; set; }

		/// <summary>
		/// The keypad target is "par", "onhand", "uom1" or "uom2"; an empty or any other value
		/// means the order quantity Qty.
		/// </summary>
		string quantityKeypadField { get; set; }

		public bool IsKeypadButtonVisible { get; set; } = true;

		bool quantityKeypadVisible { get; set; } = true;
		/// <summary>
		/// The getter masks the stored flag with the editability checks, so a stored true still
		/// reads false on a locked, sent or temporary order. The setter tests that effective value:
		/// showing arms isFirstQuantityTap, while hiding clears the field selection and updates the
		/// tile.
		/// </summary>
		public bool QuantityKeypadVisible
		{
			get
			{
				if (!this.IsItemEditable)
					return false;

				if (!OrderAllowsQuantityEdit)
					return false;

				return quantityKeypadVisible;
			}
			set
			{
				quantityKeypadVisible = value;

				if (QuantityKeypadVisible)
				{
					isFirstQuantityTap = true;
				}
				else
				{
					quantityKeypadField = "";
					this.setSelectedQuantity();
				}

				this.NotifyPropertyChanged("QuantityKeypadVisible");
			}
		}
		
		public Xamarin.Forms.Command QuantityKeyPressedCommand { get; set; }
		public Xamarin.Forms.Command QuantityDeleteCommand { get; set; }
		public Xamarin.Forms.Command QuantityDismissedCommand { get; set; }

		public Xamarin.Forms.Command QuantityBreakTappedCommand { get; set; }


		public ObservableCollection<OptionViewCellModel> Options { get; set; } = new ObservableCollection<OptionViewCellModel>();

		public Shared.Commands.TapCommand OptionTappedCommand { get; set; }
		public Shared.Commands.TapCommand KeypadCommand { get; set; }
		public Shared.Commands.TapCommand DoneCommand { get; set; }

		/// <summary>
		/// The order must not be null, because its parameters are read here. The option list starts
		/// with a "substitute" option when the item replaced another, followed by the item's own
		/// options.
		/// </summary>
		public DetailViewModel(INavigation navigation, Order order, Item item, bool postLookupPopUp = false) : base(navigation)
		{
			this.order = order;
			this.item = item;
			this.parameterReader = new ParameterReader(order.Parameters);

			this.settingsReader = new SettingsReader(settings);
			this.favoriteHelper = new FavoriteHelper(item);

			isPostLookupPopup = postLookupPopUp;

			this.QuantityBreakModel = new QuantityBreakModel(item);

			string srp1 = this.item.PrintHelper.SRP1;
			string srp2 = this.item.PrintHelper.SRP2;
			string srp3 = this.item.PrintHelper.SRP3;

			this.ItemModel = this.CreateItemViewModel(item);
			// Tile action flags are switched off on this page.
			this.ItemModel.AllowActionFlags = false;

			if(!String.IsNullOrEmpty(item.OriginalItem))
			{
				Options.Add(new OptionViewCellModel(
					new Option("substitute", item.OriginalItem, item.OriginalDescription)));
			}

			foreach (Option option in item.Details.OptionList)
			{
				this.Options.Add(new OptionViewCellModel(option));
			}

			this.OptionTappedCommand = new TapCommand(this.optionTappedMethod, this.optionTappedCanExecute);

			this.QuantityBreakTappedCommand = new Xamarin.Forms.Command(this.quantityBreakMethod, this.quantityBreakCanExecute);
			this.FavoriteCommand = new TapCommand(this.favoriteMethod);
			this.DoneCommand = new TapCommand(this.doneMethod);
			this.KeypadCommand = new TapCommand(this.keypadMethod);
			this.QuantityKeyPressedCommand = new Xamarin.Forms.Command(this.quantityKeyPressed);
			this.QuantityDeleteCommand = new Xamarin.Forms.Command(this.quantityDeletePressed);
			this.QuantityDismissedCommand = new Xamarin.Forms.Command(this.quantityDismissedPressed);
		}

        private void onItemModified(ItemViewCellModel viewCellModel)
        {
			this.OnItemModified?.Invoke(viewCellModel.Item);
        }

		bool initialFocusRequested;
		/// <summary>
		/// On first appearance, after a 250 ms delay on the main thread, the first popup option
		/// that is not yet complete opens automatically with the keypad hidden, unless this is the
		/// post-lookup popup. initialFocusRequested stays false on that path, so OnOptionDone opens
		/// the keypad after the option is finished. Otherwise the keypad opens directly when its
		/// button is visible.
		/// </summary>
		public override void ViewAppearing(bool firstApperance)
		{
			if(firstApperance)
			{
				Device.BeginInvokeOnMainThread(
				async () =>
				{
					await Task.Delay(250);

					if (!isPostLookupPopup)
					{
						var optionsViewCell = this.Options.FirstOrDefault(x => x.Option.Popup && !x.Complete);
						if (optionsViewCell != null)
						{
							OptionViewFactory factory = new OptionViewFactory();
							IOptionView view = factory.Create(this.item, optionsViewCell.Option, isReadOnly: false, closeQuantityEnabled: true);

							// If this option type has no view, neither the popup nor the keypad
							// opens.
							if (view == null)
								return;

							this.optionViewCell = optionsViewCell;
							view.OnDone = new Delegates.Delegates.OnDoneDelegate(OnOptionDone);

							this.QuantityKeypadVisible = false;
							await this.navigation.PushAsync(view.Page, false);
							return;
						}
					}

					this.initialFocusRequested = true;

					if (this.IsKeypadButtonVisible)
					{
						this.QuantityKeypadVisible = true;
					}
				});
			}


			base.ViewAppearing(firstApperance);
		}



		/// <summary>
		/// Keypad edits to an already saved item are saved here, once, unless the item was deleted
		/// meanwhile; the host and tile are then told.
		/// </summary>
		public override void ViewDisappearing()
		{
			base.ViewDisappearing();

			if (this.quantityValuesChanged)
			{
				if (!item.Deleted)
				{
					item.Save(true);

					this.OnItemModified?.Invoke(item);
					this.ItemModel.NotifyInputPropertiesChanged();
				}
			}
		}

		/// <summary>
		/// Compares the lowercased text of the chosen entry. "delete" asks for confirmation, then
		/// marks the item deleted with quantity 0, saves it, reports it and closes the page. Other
		/// entries go to the base handler without being awaited.
		/// </summary>
		public override async Task SlideoutAction(object obj)
		{
			if (obj.ToString().ToLower() == "delete")
			{
				if (await this.DisplayAlert("Delete?", "Are you sure you want to delete this item?", "Yes", "No"))
				{
					item.Deleted = true;
					item.Qty = 0;
					item.Save(true);
					OnItemDeleted?.Invoke(item);
					this.doneMethod();
				}
			}
			else
			{
				_ = base.SlideoutAction(obj);
			}

			return;
		}

		/// <summary>
		/// Flips the favorite flag, then refreshes the IsFavorite binding, the host and the tile.
		/// </summary>
		void favoriteMethod()
		{
			this.favoriteHelper.SetFavorite(!favoriteHelper.IsFavorite);
			this.NotifyPropertyChanged("IsFavorite");
			this.OnItemModified?.Invoke(item);
			this.ItemModel.NotifyInputPropertiesChanged();
		}

		/// <summary>
		/// isFirstQuantityTap is true right after the keypad opens or the field changes.
		/// quantityValuesChanged is set by edits to saved items and read in ViewDisappearing.
		/// </summary>
		protected bool isFirstQuantityTap = true;
		protected bool quantityValuesChanged = false;

		bool resetting = false;
		/// <summary>
		/// Builds the new value as text. After the first tap it starts from the current field
		/// value, otherwise from empty. The digit is appended only while the text is shorter than
		/// the digit count of MaximumQty, with a minimum of 4. For example, Qty 12 followed by 5
		/// gives 125, but 5 right after opening gives 5. With a maximum of 500, 1234 stays 1234.
		/// Text that does not parse gives 0.
		/// </summary>
		public virtual void quantityKeyPressed(object obj)
		{
			if (obj == null)
				return;

			string quantityText = "";

			if (!this.isFirstQuantityTap)
			{
				switch (this.quantityKeypadField)
				{
					case "par": quantityText = item.PAR.ToString(); break;
					case "onhand": quantityText = item.QtyOnHand.ToString(); break;
					case "uom1": quantityText = item.UOM1OnHand.ToString(); break;
					case "uom2": quantityText = item.UOM2OnHand.ToString(); break;
					default: quantityText = item.Qty.ToString(); break;
				}
				
				// Trimming turns a value of 0 into empty text, so the next digit replaces the
				// zero.
				quantityText = quantityText.TrimStart(new Char[] { '0' });
			}

			int maxLength = 4;
			try
			{
				// If MaximumQty cannot be read, the default of 4 stays.
				maxLength = item.Details.MaximumQty.ToString().Length;
			}
			catch
			{
				// ignored
			}
			if (maxLength < 4)
				maxLength = 4;

			if (quantityText.Length < maxLength)
			{
				quantityText += obj.ToString();
			}

			this.isFirstQuantityTap = false;

			int qty = 0;
			int.TryParse(quantityText, out qty);

			// Any key press undeletes the item, even when the result is 0.
			this.item.Deleted = false;
			switch (this.quantityKeypadField)
			{
				case "par": this.item.PAR = qty; break;
				case "onhand": this.item.QtyOnHand = qty; break;
				case "uom1": this.item.UOM1OnHand = qty; break;
				case "uom2": this.item.UOM2OnHand = qty; break;
				default: this.item.Qty = qty; break;
			}

			// The custom model refreshes its quantity fields only when a specific field is
			// selected.
			if (!String.IsNullOrEmpty(this.quantityKeypadField) && ItemModel is CustomItemViewCellModel)
			{
				((CustomItemViewCellModel)ItemModel).UpdateQuantities();
			}

			// A new item (ID below 1) is saved at once; a saved item is only flagged for the save
			// in ViewDisappearing.
			if (item.ID < 1)
			{
				// item must be saved to fetch attached files
				item.Save(true);
			}
			else
			{
				this.quantityValuesChanged = true;
			}

			this.OnItemModified?.Invoke(item);
			this.ItemModel.NotifyInputPropertiesChanged();
		}

		/// <summary>
		/// Removes the last digit of the selected field, so 125 becomes 12 and 5 becomes 0. A value
		/// of 0 trims to empty text, so nothing changes. Unlike a key press, the change is always
		/// left to the deferred save.
		/// </summary>
		public virtual void quantityDeletePressed(object obj)
		{
			string quantityText = "";

			switch (this.quantityKeypadField)
			{
				case "par": quantityText = item.PAR.ToString(); break;
				case "onhand": quantityText = item.QtyOnHand.ToString(); break;
				case "uom1": quantityText = item.UOM1OnHand.ToString(); break;
				case "uom2": quantityText = item.UOM2OnHand.ToString(); break;
				default: quantityText = item.Qty.ToString(); break;
			}

			quantityText = quantityText.TrimStart(new Char[] { '0' });
			this.isFirstQuantityTap = false;

			if (!String.IsNullOrEmpty(quantityText))
			{
				quantityText = quantityText.Substring(0, quantityText.Length - 1);

				int qty = 0;
				int.TryParse(quantityText, out qty);

				this.item.Deleted = false;
				switch (this.quantityKeypadField)
				{
					case "par": this.item.PAR = qty; break;
					case "onhand": this.item.QtyOnHand = qty; break;
					case "uom1": this.item.UOM1OnHand = qty; break;
					case "uom2": this.item.UOM2OnHand = qty; break;
					default: this.item.Qty = qty; break;
				}

				if (!String.IsNullOrEmpty(this.quantityKeypadField) && ItemModel is CustomItemViewCellModel)
				{
					((CustomItemViewCellModel)ItemModel).UpdateQuantities();
				}

				this.quantityValuesChanged = true;
				this.OnItemModified?.Invoke(item);
				this.ItemModel.NotifyInputPropertiesChanged();
			}
		}

		public virtual void quantityDismissedPressed(object obj)
		{
			this.QuantityKeypadVisible = false;
		}

		/// <summary>
		/// The keypad button first clears any selected field, so the keypad targets Qty. It then
		/// hides an open keypad or opens a closed one.
		/// </summary>
		void keypadMethod()
		{
			quantityKeypadField = "";
			this.setSelectedQuantity();

			if (this.QuantityKeypadVisible)
			{
				this.QuantityKeypadVisible = false;
				return;
			}
			else
			{
				this.quantityTapped();
			}
		}

		/// <summary>
		/// Opens the keypad only when the item and the order permit editing.
		/// </summary>
		void quantityTapped()
		{
			if (!this.IsItemEditable)
				return;

			if (!OrderAllowsQuantityEdit)
				return;

			resetting = true;
			QuantityKeypadVisible = true;
			resetting = false;
		}

		bool optionTappedCanExecute(object obj)
		{
			if (!this.IsItemEditable)
				return false;

			return true;
		}

		OptionViewCellModel optionViewCell;
		/// <summary>
		/// Remembers the tapped cell so OnOptionDone refreshes it. A checkbox option's value flips
		/// from "1" to "0" and from anything else to "1"; it is then recorded in the order's option
		/// tracker, passed to OptionHelper.Reblob and saved at once. Print-tag options go to the
		/// slide-out handler. Other types open their own option page, and types without one do
		/// nothing.
		/// </summary>
		void optionTappedMethod(object obj)
		{
			optionViewCell = obj as OptionViewCellModel;
			var option = optionViewCell.Option;

			if (option.Type.ToLower() == "checkbox")
			{
				if (option.Value == "1")
					option.Value = "0";
				else
					option.Value = "1";

				option.UserInteracted = true;
				this.item.Order.OptionTracker.Set(option.Key, option.Value);
				OptionHelper.Reblob(this.item);
				this.item.Save(true);
				this.OnOptionDone(option);
				return;
			}

			if (option.Type.ToLower() == "printtag")
			{
				this.SlideoutAction("print tag");
				return;
			}

			OptionViewFactory factory = new OptionViewFactory();
			IOptionView view = factory.Create(this.item, option, isReadOnly: false, closeQuantityEnabled: true);

			if (view == null)
				return;
			view.OnDone = new Delegates.Delegates.OnDoneDelegate(OnOptionDone);

			this.navigation.PushAsync(view.Page, false);
		}

		bool quantityBreakCanExecute(object obj)
		{
			if (!this.IsItemEditable)
				return false;

			return true;
		}

		/// <summary>
		/// The command parameter must be integer text, or Int32.Parse throws. The quantity break
		/// model maps it to a quantity, which is saved at once.
		/// </summary>
		void quantityBreakMethod(object obj)
		{
			this.item.Qty = this.QuantityBreakModel.GetQuantity(Int32.Parse(obj.ToString()));
			this.item.Save(true);
			this.OnItemModified?.Invoke(item);
			this.ItemModel.NotifyInputPropertiesChanged();
		}

		/// <summary>
		/// Refreshes the option cell and the tile after an option finishes. On the first-appearance
		/// popup path initialFocusRequested is still false, so the keypad opens here once, 250 ms
		/// later, if its button is visible.
		/// </summary>
		async void OnOptionDone(object obj = null)
		{
			this.optionViewCell.NotifyPropertyChanged();
			this.ItemModel?.NotifyInputPropertiesChanged();
			this.OnItemModified?.Invoke(item);

			if (!initialFocusRequested)
			{
				initialFocusRequested = true;

				await Task.Delay(250);
				if (this.IsKeypadButtonVisible)
					this.QuantityKeypadVisible = true;
			}
		}

		/// <summary>
		/// Back first closes an open keypad; only a second back leaves the page.
		/// </summary>
		public override void BackMethod()
		{
			if (this.QuantityKeypadVisible)
			{
				this.QuantityKeypadVisible = false;
			}
			else
			{
				this.doneMethod();
			}
		}

		/// <summary>
		/// Tells the host the page is done, then pops it without animation; the pop is not awaited.
		/// </summary>
		void doneMethod()
		{
			OnDone?.Invoke(null);

			this.navigation.PopAsync(false);
		}
	}
}
