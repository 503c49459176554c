/*
 * Shows a header's instructions as a survey: the back button is hidden, Done returns to the root
 * page, and Send appears until the header has been sent. Send opens SelectView with every unsent
 * header, this header as an Order, and the page currently on top of the navigation stack.
 */
using System;
using System.Linq;

using Xamarin.Forms;

using Shared.Commands;
using Shared.Ordering.Containers;
using Shared.Ordering.Headers;
using Shared.Ordering.Headers.Base;
using Shared.Views.Instructions;
using Shared.Views.Sending;

namespace Shared.ViewModels.Instructions
{
    public class SurveyViewModel : InstructionViewModel
    {

        public override string SecondaryHeaderDisplayString
        {
            get
            {
                return "SURVEY";
            }
        }

        public override bool ShowBackButton
        {
            get
            {
                return false;
            }
        }

        public override bool ShowDoneButton
        {
            get
            {
                return true;
            }
        }

        public override bool ShowSendButton
        {
            get
            {
                if (header.Sent)
                    return false;

                return true;
            }
        }

        public TapCommand DoneCommand { get; set; }
        public TapCommand SendCommand { get; set; }
    

        public SurveyViewModel(INavigation navigation, Header header) : base(navigation, header)
        {
            this.DoneCommand = new TapCommand(doneMethod, 1000);
            this.SendCommand = new TapCommand(sendMethod, 1000);
        }

        

        private void doneMethod()
        {
            navigation.PopToRootAsync(false);
        }

        private async void sendMethod()
        {
            Order order = header as Order;
            SelectView view = new SelectView(HeaderContainer.All.FindAll(x => !x.Sent), order, navigation.NavigationStack.Last());
            await navigation.PushAsync(view, false);
            return;
        }

        /// <summary>
        /// Left empty, so a back request neither invokes OnDone nor navigates, unlike the base
        /// instruction page.
        /// </summary>
        public override void BackMethod()
        {

        }

    }
}
