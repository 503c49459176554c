/*
 * Turns one Instruction into display values for a list row: a shortened description, a formatted
 * value summary, an icon and two indicator flags. Value and Icon both switch on the lower-cased
 * Instruction.Type, so a single type name selects both the text and the image. AlertVisible and
 * WarningVisible both test for an empty value and differ only in whether they check the Required
 * flag or the Alert flag. NotifyPropertyChanged lets the owner refresh bindings after changing the
 * instruction.
 */
using System;
using System.ComponentModel;
using System.Linq;

using Xamarin.Forms;

using Shared.Ordering.Auxiliary;

namespace Shared.ViewCellModels.Instrucitons
{
    public class InstructionViewCellModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Keeps only the text before the first carriage return, so "Delivery date\r\nPick one"
        /// becomes "Delivery date". A null Instruction gives an empty string. When Instruction is
        /// set, its Description must be non-null.
        /// </summary>
        public string Description
        {
            get
            {
                if (Instruction != null)
                {
                    string temp = Instruction.Description;
                    if (temp.Contains("\r"))
                    {
                        temp = temp.Substring(0, temp.IndexOf('\r'));
                    }

                    return temp;
                }

                return "";
            }
        }

        /// <summary>
        /// An empty value returns an empty string for every type except button, whose text does not
        /// depend on the value.
        /// </summary>
        public string Value
        {
            get
            {
                if (string.IsNullOrEmpty(Instruction.Value) && Instruction.Type.ToLower() != "button")
                    return "";

                string output = "";
                switch (Instruction.Type.ToLower())
                {
                    // Parsed with DateTime.Parse under the current culture and shown as
                    // month/day/four-digit year. A value that cannot be parsed makes the getter
                    // throw.
                    case "date":
                        {
                            DateTime value = DateTime.Parse(Instruction.Value);
                            output = value.ToString("MM/dd/yyyy");
                        }
                        break;

                    // Uses the configured button text and defaults to "Tap Here".
                    // InstructionParameter must be non-null here.
                    case "button":
                        {
                            output = Instruction.InstructionParameter.ButtonText;
                            if (string.IsNullOrEmpty(output))
                                output = "Tap Here";
                        }
                        break;

                    case "checkbox":
                        {
                            // Only the exact string "1" counts as checked. Values such as "true"
                            // or "0" both show No.
                            if (Instruction.Value == "1")
                                output = "Yes";
                            else
                                output = "No";
                        }
                        break;

                    case "message":
                        {
                            output = "Viewed";
                        }
                        break;

                    case "signature":
                        {
                            output = "Signed";
                        }
                        break;
                    // Finds the item whose Abbrev equals the stored value and shows its
                    // description. If nothing matches, the output stays empty.
                    case "list":
                        {
                            InstructionItem item = Instruction.Items.FirstOrDefault(x => x.Abbrev == Instruction.Value);
                            if (item != null)
                            {
                                output = item.Description;
                            }
                        }
                        break;

                    // Shows the number of entries, so three entries give "3 Values". An empty set
                    // leaves the output empty even though Value itself is non-empty.
                    case "multiitem":
                        {
                            if (Instruction.ValueSet.Count > 0)
                                output = Instruction.ValueSet.Count.ToString() + " Values";
                        }
                        break;

                    // Any type without its own case, including text and memo, shows the raw value.
                    default:
                        {
                            output = Instruction.Value;
                        }
                        break;
                }

                return output;
            }
        }

        /// <summary>
        /// Types not listed fall back to circle_info. The checkbox icon follows the same "1" test
        /// as Value. Every choice loads as an embedded .png under Shared.Resources.Images.
        /// </summary>
        public Xamarin.Forms.ImageSource Icon
        {
            get
            {
                string fileName = "circle_info";
                switch (Instruction.Type.ToLower())
                {
                    case "date":
                        fileName = "circle_calendar";
                        break;

                    case "button":
                        fileName = "circle_shortcut";
                        break;

                    case "checkbox":
                        if (Instruction.Value == "1")
                            fileName = "circle_done";
                        else
                            fileName = "circle_empty";
                        break;

                    case "list":
                    case "htmllist":
                        fileName = "circle_meta";
                        break;

                    case "listtext":
                        fileName = "circle_meta";
                        break;

                    case "text":
                    case "memo":
                        fileName = "circle_text_entry";
                        break;
                    
                    case "multivalue":
                        fileName = "circle_text_entry";
                        break;

                    case "viewpdf":
                        fileName = "circle_pdf";
                        break;

                    case "message":
                        fileName = "circle_info";
                        break;

                    case "signature":
                        fileName = "circle_signature";
                        break;

                    case "stripe":
                        fileName = "circle_card";
                        break;
                }

                return Xamarin.Forms.ImageSource.FromResource("Shared.Resources.Images." + fileName + ".png", (System.Reflection.Assembly)null);
            }
        }

        /// <summary>
        /// A required instruction with no value shows the alert. WarningVisible applies the same
        /// empty-value test to the Alert flag, so both indicators can be visible at once.
        /// </summary>
        public bool AlertVisible
        {
            get
            {
                if (Instruction.Required && string.IsNullOrEmpty(Instruction.Value))
                    return true;

                return false;
            }
        }

        public bool WarningVisible
        {
            get
            {
                if (Instruction.Alert && string.IsNullOrEmpty(Instruction.Value))
                    return true;

                return false;
            }
        }

        public Instruction Instruction { get; private set; }

        public InstructionViewCellModel(Instruction instruction)
        {
            Instruction = instruction;
        }

        public void NotifyPropertyChanged(string property = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
