/*
 * Refreshes an item's stored JSON blobs from its live objects: the option list goes into
 * Details.OptionBlob, then ItemDetails goes into ItemDetailBlob.
 */
using Shared.Serializers;

namespace Shared.Ordering.Elements.Auxiliary
{
    #region OptionHelper

    public class OptionHelper
    {
        #region Methods (Static)

        public static void Reblob(Item item)
        {
            item.Details.OptionBlob = JSON.Serialize(item.Details.OptionList);
            item.ItemDetailBlob = JSON.Serialize(item.ItemDetails);
        }

        #endregion
    }

    #endregion
}
