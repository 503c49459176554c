/*
 * Represents one selectable item of an Instruction in a list, keeping the Instruction and the
 * InstructionItem side by side. An item counts as selected when the instruction's ValueSet
 * contains the item's Abbrev, and TextColor, BackgroundColor, Icon and IsSolved each repeat that
 * check on every read. Because the selection lives in the shared Instruction, the owner must call
 * NotifyPropertyChanged after ValueSet changes for the cell to update.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Shared.Ordering.Auxiliary;
using Xamarin.Forms;
using Shared.Resources;

namespace BELLABEX.Custom.ViewModels
{
    public class SurveyItem : INotifyPropertyChanged
    {
        /// <summary>
        /// The Instruction may be shared by several SurveyItems, one for each of its items.
        /// </summary>
        Instruction instruction;
        InstructionItem item;

        public string HtmlDetail
        {
            get
            {
                return item.Description;
            }
        }

        public double HtmlFontSize
        {
            get
            {
                // Comes from the parent instruction, so every item of one instruction gets the
                // same size.
                return instruction.InstructionParameter.HtmlFontSize;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public SurveyItem(Instruction currentInstruction, InstructionItem currentItem)
        {
            instruction = currentInstruction;
            item = currentItem;
        }

        public Color TextColor
        {
            get
            {
                // Selected items use colorBackgroundLight text on colorBackgroundDark; others use
                // fontDark on #dddddd.
                if (instruction.ValueSet.Contains(item.Abbrev))
                {
                    return ResourceContainer.Get<Color>("colorBackgroundLight");
                }
                else
                {
                    return ResourceContainer.Get<Color>("fontDark");
                }
            }
        }

        public Color BackgroundColor
        {
            get
            {
                if (instruction.ValueSet.Contains(item.Abbrev))
                {
                    return ResourceContainer.Get<Color>("colorBackgroundDark");
                }
                else
                {
                    return Color.FromHex("#dddddd");
                }
            }
        }

        public ImageSource Icon
        {
            get
            {
                var imageName = "circle_empty";

                // Example: with ValueSet containing "A", the item whose Abbrev is "A" shows
                // circle_done and every other item shows circle_empty.
                if (instruction.ValueSet.Contains(item.Abbrev))
                {
                    imageName = "circle_done";
                }

                return ImageSource.FromResource("Shared.Resources.Images." + imageName + ".png", typeof(ResourceContainer).GetTypeInfo().Assembly);
            }
        }

        public bool IsSolved
        {
            get
            {
                return instruction.ValueSet.Contains(item.Abbrev);
            }
        }

        public Instruction Instruction
        {
            get
            {
                return instruction;
            }
        }

        public InstructionItem Item {
            get {
                return item;
            }
        }

        public void NotifyPropertyChanged()
        {
            // Null name makes bindings refresh every property at once.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }
    }
}
