/*
 * Wraps one type prompt item for a list cell, passing its abbreviation and description through and
 * turning its color text into a Color.
 */
using Xamarin.Forms;
using Shared.WebApi.Objects;

namespace Shared.ViewModels.Creation
{
    public class TypeItemViewCellModel
    {
        private TypePromptItem item;
        public TypePromptItem Item
        {
            get
            {
                return item;
            }
        }
        public string Abbrev
        {
            get
            {
                return item.Abbrev;
            }
        }
        public string Description
        {
            get
            {
                return item.Description;
            }
        }

        /// <summary>
        /// An empty color string, or one Color.FromHex cannot parse, gives Transparent instead of
        /// an error. Subclasses may override it.
        /// </summary>
        public virtual Color Backcolor
        {
            get
            {
                if (!string.IsNullOrEmpty(item.Backcolor))
                {
                    try
                    {
                        Color c = Color.FromHex(item.Backcolor);
                        return c;
                    }
                    catch
                    {

                    }
                }
                return Color.Transparent;
            }
        }

        public TypeItemViewCellModel(TypePromptItem item)
        {
            this.item = item;
        }
    }
}
