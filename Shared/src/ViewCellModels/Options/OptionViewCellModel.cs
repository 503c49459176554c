/*
 * Turns an Option into a row. Description keeps only the first line, while Value and Icon choose
 * their text and image from the option's Type, matched without regard to case through ToLower.
 * Complete and AlertVisible both depend on whether Option.Value is empty; AlertVisible counts only
 * for required options. BackgroundColor shows the parameter's ColorOnAction once the user has
 * interacted. Every property reads the Option live, so the owner calls NotifyPropertyChanged, with
 * null to refresh all properties, after changing it.
 */
using System.ComponentModel;
using System.Linq;

using Xamarin.Forms;
using Shared.Ordering.Elements.Auxiliary;

namespace Shared.ViewCellModels.Options
{
	public class OptionViewCellModel : INotifyPropertyChanged
	{
		#region Delegates
		#endregion
		
		#region Events

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Properties

		public string Description
		{
			get
			{
				// Description alone tolerates a null Option and returns empty text.
				if (Option != null)
				{
					var desc = Option.Description;
					if (desc.Contains('\r'))
					{
						// Cuts at the first carriage return; for example, "Lot\rNotes" becomes
						// "Lot".
						desc = desc.Substring(0, desc.IndexOf('\r'));
					}

					return desc;
				}
				else
				{
					return "";
				}
			}
		}

		public Option Option { get; private set; }

		public Color BackgroundColor
		{
			get
			{
				//Show selection if user interacted
				if (Option.UserInteracted && Option.OptionParameter != null && !string.IsNullOrEmpty(Option.OptionParameter.ColorOnAction))
				{
					// ColorOnAction has to be a hex string that Color.FromHex can parse.
					return Color.FromHex(Option.OptionParameter.ColorOnAction); //return value set in option parameter color setting
				}
				else
				{
					return Color.Transparent;
				}
			}
		}

		public string Value
		{
			get
			{
				var value = "";

				//Check type of option to format value
				switch (Option.Type.ToLower())
				{
					case "printtag":
						value = "tap to print";
						break;
					case "photocap":
						value = "tap to capture photo(s)";
						break;
					case "readonly":
						value = Option.DefaultValue;
						break;
					case "date":
						// Reformats the stored date as MM/dd/yyyy; an empty Value stays blank.
						if (!string.IsNullOrEmpty(Option.Value))
						{
							value = System.DateTime.Parse(Option.Value).ToString("MM/dd/yyyy");
						}
						break;
					case "checkbox":
						if (Option.Value == "1")
						{
							value = "Yes";
						}
						else
						{
							value = "No";
						}
						break;
					case "list":
						if (!string.IsNullOrEmpty(Option.Value))
						{
							// A list stores the chosen item's Abbrev in Value; the matching item's
							// Description is shown, or blank if no item matches.
							var selectedItem = Option.OptionItems.FirstOrDefault(x => x.Abbrev == Option.Value);

							if (selectedItem != null)
							{
								value = selectedItem.Description;
							}
						}
						break;
					// listqty rows show no value text.
					case "listqty":
						break;
					default:
						// Other types, text among them, show the raw Value.
						value = Option.Value;
						break;
				}

				return value;
			}
		}

		public string Key
		{
			get
			{
				return Option.Key;
			}
		}

		public ImageSource Icon
		{
			get
			{
				// Types with no case below, and message, keep this default.
				var icon = "circle_info";

				//Check type of option to format value
				switch (Option.Type.ToLower())
				{
					case "date":
						icon = "circle_calendar";
						break;
					case "checkbox":
						if (Option.Value == "1")
						{
							icon = "circle_done";
						}
						else
						{
							icon = "circle_empty";
						}
						break;
					case "list":
						icon = "circle_meta";
						break;
					case "listtext":
						icon = "circle_meta";
						break;
					case "listqty":
						icon = "circle_list_qty";
						break;
					case "text":
						icon = "circle_text_entry";
						break;
					case "viewpdf":
						icon = "circle_pdf";
						break;
					case "message":
						icon = "circle_info";
						break;
					case "printtag":
						icon = "circle_label";
						break;
					case "photocap":
						icon = "circle_camera";
						break;
				}

				// Each icon name must have a matching embedded .png under Shared.Resources.Images.
				return ImageSource.FromResource("Shared.Resources.Images." + icon + ".png");
			}
		}

		//For Required Options
		public bool Complete
		{
			get
			{
				//Option is incomplete if value is null or empty
				if (string.IsNullOrEmpty(Option.Value))
				{
					return false;
				}
				else
				{
					return true;
				}
			}
		}

		/// <summary>
		/// True only for a required option whose Value is empty; optional options never show the
		/// alert.
		/// </summary>
		public bool AlertVisible
		{
			get
			{
				//Required options
				if (Option.Required)
				{
					if (string.IsNullOrEmpty(Option.Value))
					{
						return true;
					}
					else
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
		}

		#endregion


		#region Methods

		/// <summary>Default constructor for OptionViewCellModel.</summary>
		public OptionViewCellModel(Option option)
		{
			Option = option;
		}

		public void NotifyPropertyChanged(string property = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
		}
		#endregion
	}
}
