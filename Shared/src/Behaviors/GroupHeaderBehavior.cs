/*
 * Attaches to an SfListView and keeps the attached list in ListView; detaching only defers to the
 * base behavior and leaves that reference set.
 */
using Syncfusion.DataSource;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace Shared.Behaviors
{
    public class GroupHeaderBehavior : Behavior<SfListView>
    {
        SfListView ListView;
        protected override void OnAttachedTo(SfListView bindable)
        {
            ListView = bindable;
            base.OnAttachedTo(bindable);
        }

        protected override void OnDetachingFrom(SfListView bindable)
        {
            base.OnDetachingFrom(bindable);
        }
    }
}
