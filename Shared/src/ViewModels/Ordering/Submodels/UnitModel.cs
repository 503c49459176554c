using Shared.Ordering.Elements;

namespace Shared.ViewModels.Ordering.Submodels
{
    /// <summary>
    /// One of an item's three units of measure. A unit can be chosen only when the item's details
    /// allow it and name it.
    /// </summary>
    public class UnitModel
    {
        Item item;

        public int Number { get; private set; }

        public bool Enabled
        {
            get
            {
                var details = item.Details;
                if (details == null)
                    return false;

                switch (Number)
                {
                    case 1: return details.AllowedUOM1 && !string.IsNullOrEmpty(details.UOM1);
                    case 2: return details.AllowedUOM2 && !string.IsNullOrEmpty(details.UOM2);
                    case 3: return details.AllowedUOM3 && !string.IsNullOrEmpty(details.UOM3);
                }
                return false;
            }
        }

        public UnitModel(Item item, int number)
        {
            this.item = item;
            Number = number;
        }
    }
}
