/*
 * Exposes the component list of one item's details to a popup as the Components property. The list
 * is read once, in the constructor.
 */
using System.Collections.Generic;

using Xamarin.Forms;

using Shared.Ordering.Auxiliary;
using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Ordering.Factories;
using Shared.Controls.Panels;
using Shared.ViewModels.Base;

namespace Shared.ViewModels.Components
{
    public class ComponentPopupViewModel : BasePopupViewModel
    {

        public List<Component> Components { get; set; }

        public ComponentPopupViewModel(Item item)
        {

            this.Components = item.Details.ComponentList;

        }

    }
}
