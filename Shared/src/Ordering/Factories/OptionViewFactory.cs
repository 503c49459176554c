using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Views.Options;
using Shared.Views.Options.Interfaces;

namespace Shared.Ordering.Factories
{
    /// <summary>
    /// Builds the editor page for one item option, chosen by the option's type (compared in lower
    /// case); types without an editor page (printtag, photocap, readonly, substitute) give null.
    /// </summary>
    public class OptionViewFactory
    {
        // isReadOnly reaches the page as keepAliveOnDone (the page stays open when done and the
        // caller moves on); closeQuantityEnabled reaches it as isTileVisible.
        public IOptionView Create(Item item, Option option, bool isReadOnly, bool closeQuantityEnabled)
        {
            switch (option.Type.ToLower())
            {
                case "checkbox": return new OptionCheckBoxView(item, option, isReadOnly, closeQuantityEnabled);
                case "date": return new OptionDateView(item, option, isReadOnly, closeQuantityEnabled);
                case "list": return new OptionListView(item, option, isReadOnly, closeQuantityEnabled);
                case "listtext": return new OptionListTextView(item, option, isReadOnly, closeQuantityEnabled);
                case "listqty": return new OptionListQtyView(item, option, isReadOnly, closeQuantityEnabled);
                case "text": return new OptionTextView(item, option, isReadOnly, closeQuantityEnabled);
                case "viewpdf": return new OptionPDFView(item, option, isReadOnly, closeQuantityEnabled);
                case "message": return new OptionMessageView(item, option, isReadOnly, closeQuantityEnabled);
                default: return null;
            }
        }
    }
}
