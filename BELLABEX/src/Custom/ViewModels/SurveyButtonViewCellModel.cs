/*
 * Wraps one Instruction for a survey list cell and derives its text, response string, icon and
 * three colors from the instruction's Type and Value each time a property is read. IsAnswered
 * decides the colors: a checkbox counts as answered only when its Value is "1", and any other type
 * when its Value is non-empty. Nothing is cached, so after the wrapped instruction's Value changes
 * the owner must call NotifyPropertyChanged, which raises PropertyChanged with a null name so
 * bindings re-read every property.
 */
using Shared.Ordering.Auxiliary;
using Shared.Resources;
using System.ComponentModel;
using System.Reflection;
using Xamarin.Forms;

namespace BELLABEX.Custom.ViewModels
{
    public class SurveyButtonViewCellModel : INotifyPropertyChanged
    {
        public string Text
        {
            get
            {
                return Instruction.Description;
            }
        }

        public string Response
        {
            get
            {
                // Checkbox values are shown as words, and Type is compared case-insensitively via
                // ToLower. Example: Value "1" gives "Yes", "0" gives "No", and an empty checkbox
                // Value skips this branch and is returned unchanged.
                if (Instruction.Type.ToLower() == "checkbox" && !string.IsNullOrEmpty(Instruction.Value))
                {
                    if (Instruction.Value == "1")
                    {
                        return "Yes";
                    }
                    else
                    {
                        return "No";
                    }
                }
                else
                {
                    return Instruction.Value;
                }
            }
        }

        public ImageSource Icon
        {
            get
            {
                // Default image for any Type not matched below; "message" maps to this same image
                // explicitly.
                var imageName = "circle_info";

                switch (Instruction.Type.ToLower())
                {
                    case "date":
                        imageName = "circle_calendar"; break;
                    case "button":
                        imageName = "circle_shortcut"; break;
                    case "checkbox":
                        // Only the exact string "1" counts as checked, so "true" or "" both show
                        // circle_empty.
                        if (Instruction.Value == "1")
                            imageName = "circle_done";
                        else
                            imageName = "circle_empty";
                        break;
                    case "list":
                    case "htmllist":
                        imageName = "circle_meta"; break;
                    case "listtext":
                        imageName = "circle_meta"; break;
                    case "text":
                    case "memo":
                        imageName = "circle_text_entry"; break;
                    case "multivalue":
                        imageName = "circle_text_entry"; break;
                    case "viewpdf":
                        imageName = "circle_pdf"; break;
                    case "message":
                        imageName = "circle_info"; break;
                    case "signature":
                        imageName = "circle_signature"; break;
                    case "stripe":
                        imageName = "circle_card"; break;
                }

                // The image is an embedded resource found by name in the assembly holding
                // ResourceContainer. Example: Type "Date" lowers to "date" and loads
                // Shared.Resources.Images.circle_calendar.png.
                return ImageSource.FromResource("Shared.Resources.Images." + imageName + ".png", typeof(ResourceContainer).GetTypeInfo().Assembly);
            }
        }

        public Color TextColor
        {
            get
            {
                // Pairs with BackgroundColor: answered cells use fontLight on colorBackgroundDark,
                // unanswered cells use fontDark on the fixed #dddddd.
                if (IsAnswered)
                {
                    return ResourceContainer.Get<Color>("fontLight");
                }
                else
                {
                    return ResourceContainer.Get<Color>("fontDark");
                }
            }
        }

        public Color ResponseColor
        {
            get
            {
                // The response text follows the same answered rule as the other colors, switching
                // between the light and dark background resources.
                if (IsAnswered)
                {
                    return ResourceContainer.Get<Color>("colorBackgroundLight");
                }
                else
                {
                    return ResourceContainer.Get<Color>("colorBackgroundDark");
                }
            }
        }

        public Color BackgroundColor
        {
            get
            {
                if (IsAnswered)
                {
                    return ResourceContainer.Get<Color>("colorBackgroundDark");
                }
                else
                {
                    return Color.FromHex("#dddddd");
                }
            }
        }

        public bool IsAnswered
        {
            get
            {
                // Checkbox example: Value "1" is answered, while "0" or empty is not. For other
                // types any non-empty Value counts, so "0" in a text field is answered.
                if (Instruction.Type.ToLower() == "checkbox" && Instruction.Value != "1")
                {
                    return false;
                }
                else if (string.IsNullOrEmpty(Instruction.Value))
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
        /// Set only by the constructor; the same Instruction object is kept, and edits to its Value
        /// show up only after NotifyPropertyChanged.
        /// </summary>
        public Instruction Instruction { get; private set; }

        public SurveyButtonViewCellModel(Instruction instruction)
        {
            Instruction = instruction;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged()
        {
            // A null property name tells bindings that all properties may have changed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }
    }
}
