/*
 * Prepares one instruction item's description for display as HTML, together with a font size taken
 * from the parent instruction's parameters. Both values are computed on each read from the
 * instruction and item passed to the constructor.
 */
using System.ComponentModel;
using System.Text;

using Xamarin.Forms;

using Shared.Ordering.Auxiliary;

namespace Shared.ViewCellModels.Instrucitons
{
    public class InstructionHtmlItemViewCellModel : INotifyPropertyChanged
    {
        /// <summary>
        /// A missing parameter object and a size that is not positive both fall back to 11. A
        /// configured 14 is used as is, while 0 becomes 11.
        /// </summary>
        public double HtmlFontSize
        {
            get
            {
                double output = -1;

                if (Instruction.InstructionParameter != null)
                {
                    output = Instruction.InstructionParameter.HtmlFontSize;
                }

                if (output <= 0)
                    output = 11;

                return output;
            }
        }

        public string HtmlDisplay
        {
            get
            {
                return adjustHtmlString(this.InstructionItem.Description);
            }
        }

        /// <summary>
        /// Spaces outside angle brackets become &amp;nbsp; so they are not collapsed by HTML
        /// whitespace handling. Spaces inside tags are kept, so attributes still parse. blockLevel
        /// counts the currently open brackets; for example, "a b&lt;i x&gt;" becomes
        /// "a&amp;nbsp;b&lt;i x&gt;". Null or empty input returns an empty string.
        /// </summary>
        string adjustHtmlString(string input)
        {
            string temp = input;
            if (string.IsNullOrEmpty(temp))
            {
                return "";
            }
            else
            {
                int blockLevel = 0;
                StringBuilder stringBuilder = new StringBuilder();
                foreach (char character in temp)
                {
                    string s = character.ToString();

                    if (character == '<')
                    {
                        blockLevel = blockLevel + 1;
                    }
                    else if (character == '>')
                    {
                        blockLevel = blockLevel - 1;
                    }

                    if ((s == " ") && blockLevel == 0)
                    {
                        s = "&nbsp;";
                    }

                    stringBuilder.Append(s);
                }

                return stringBuilder.ToString();
            }
        }

        public Instruction Instruction { get; private set; }
        public InstructionItem InstructionItem { get; private set; }

        public InstructionHtmlItemViewCellModel(Instruction instruction, InstructionItem instructionItem)
        {
            Instruction = instruction;
            InstructionItem = instructionItem;
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
