/*
 * Lets the user pick one group for the header being built, under a title supplied by the caller. A
 * tap records the group in the shared HeaderArchitect, marks the group prompt done and hands
 * control to a new HeaderCreator through Next. Back does the reverse: it clears the group and the
 * flag, then pops the page. Both commands are TapCommands built with the same 1000 argument as the
 * customer picker.
 */
using System.Collections.Generic;
using Shared.Setup;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Shared.Commands;
using Shared.ViewModels.Base;
using Shared.Ordering.Containers;
using Syncfusion.ListView.XForms;
using Shared.Delegates;
using Rg.Plugins.Popup.Services;
using Shared.ServiceInterfaces;
using Xamarin.Essentials;
using System.Threading;
using Shared.Barcodes.Honeywell;
using System.Timers;
using Timer = System.Timers.Timer;
using Shared.Ordering.Elements;
using Syncfusion.DataSource.Extensions;
using Shared.Ordering.Auxiliary;
using Shared.ViewModels.Creation;
using Shared.Ordering.Headers.Architects;
using Shared.Ordering.Creators;

namespace Shared.ViewModels.Creation
{
    /// <summary>
    /// Group picker; a tap stores the single chosen group in the architect and moves the header
    /// creator on.
    /// </summary>
    public class GroupViewModel : CreationViewModel
    {
        /// <summary>
        /// Handed unchanged to every HeaderCreator built on a tap.
        /// </summary>
        private Delegates.Delegates.OnHeaderCreatedDelegate OnHeaderCreated;

        /// <summary>
        /// Replaced by the caller's list in the constructor; Groups exposes that list as is.
        /// </summary>
        private List<Group> groups = new List<Group>();

        private HeaderArchitect architect;

        private string title;

        public List<Group> Groups => groups;

        public override string SecondaryHeaderDisplayString => title;

        public TapCommand BackCommand { get; set; }

        public TapCommand GroupTappedCommand { get; set; }

        public GroupViewModel(INavigation navigation, HeaderArchitect architect, string title, List<Group> groups, Delegates.Delegates.OnHeaderCreatedDelegate onHeaderCreated) : base(navigation)
        {
            this.title = title;
            OnHeaderCreated = onHeaderCreated;

            this.architect = architect;

            this.groups = groups;

            BackCommand = new TapCommand(backMethod, 1000);
            GroupTappedCommand = new TapCommand(groupTappedMethod, 1000);
        }

        private void groupTappedMethod(object obj)
        {
            if (obj != null)
            {
                // A tapped item that is not a Group yields null here, and that null is what gets
                // stored.
                var group = obj as Group;

                architect.GroupPromptCompleted = true;
                // Clearing first keeps exactly one group in the architect.
                architect.Groups.Clear();
                architect.Groups.Add(group);

                // The creator reads the updated architect, so the flag and the group must be set
                // before it is built.
                HeaderCreator creator = new HeaderCreator(navigation, settings, architect, OnHeaderCreated);
                creator.Next();
            }
        }

        private void backMethod()
        {
            // Resets the group step so the creator asks for a group again on the next pass.
            architect.GroupPromptCompleted = false;

            architect.Groups.Clear();

            // Pops without animation; the returned task is not awaited.
            navigation.PopAsync(false);
        }
    }
}
