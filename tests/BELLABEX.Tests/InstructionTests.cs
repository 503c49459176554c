/*
 * Drives the order's instruction screen. OpenInstructions reaches it from the order's slideout.
 * Edit taps one instruction, lets a callback fill the editor page, confirms with OkayCommand and
 * waits to be back on the list. One test checks a list instruction whose stored answer matches
 * none of its items. The other answers every instruction of the NOTES type, then empties the
 * header cache so the reopened order's answers come from storage, and compares the shown and saved
 * values.
 */
using System;
using System.Linq;
using Phone;
using Shared.Ordering.Containers;
using Shared.ViewModels.Headers;
using Shared.ViewModels.Instructions;
using Shared.ViewModels.Ordering;
using Shared.Views.Headers;
using Shared.Views.Instructions;
using Shared.Views.Ordering;
using Xamarin.Forms;
using Xunit;
using static BELLABEX.Tests.NewOrderTests;
using static BELLABEX.Tests.OrderScreenTests;

namespace BELLABEX.Tests
{
    /// <summary>The editors of the "Delivery with notes" type's instructions (data.json), through the order's instruction screen.</summary>
    public class InstructionTests
    {
        static InstructionViewModel OpenInstructions(AppSession session, OrderViewModel order)
        {
            session.Run(() => order.SlideoutAction("instructions"));
            // The returned view model is the one Edit and the assertions work on afterwards.
            return session.ModelOf<InstructionViewModel>(session.WaitFor<InstructionView>());
        }

        /// <summary>Taps the instruction's row and gives its editor page; fill then confirms it and waits for the list again.</summary>
        static void Edit<TPage>(AppSession session, InstructionViewModel list, string key, Action<TPage> fill) where TPage : Page
        {
            // Single throws if the key is missing or repeated, so each key must name exactly one
            // instruction of the order's type.
            Tap(session, list.InstructionTappedCommand, list.Instructions.Single(i => i.Instruction.Key == key));
            var page = session.WaitFor<TPage>();
            fill(page);
            // The page's BindingContext is cast to the shared base instruction view model, so Edit
            // works for any editor page whose model derives from it.
            Tap(session, ((Shared.ViewModels.Instructions.Base.BaseInstructionViewModel)page.BindingContext).OkayCommand);
            session.WaitFor<InstructionView>();
        }

        [Fact]
        public void AListAnswerThatMatchesNoItemOpensTheListWithNothingChosen()
        {
            using var session = new AppSession();
            // Gives the second instruction of the default ("*") order parameters a stored answer
            // that none of its list items carries.
            session.Server.Api.Data["OrderParameters"]["*"]["Instructions"][1]["Value"] = "TUE";
            var list = OpenInstructions(session, OpenNewOrder(session));
            Tap(session, list.InstructionTappedCommand, list.Instructions.Single(i => i.Instruction.Key == "DELIVERY"));
            var page = session.WaitFor<InstructionListView>();
            Assert.DoesNotContain(((InstructionListViewModel)page.BindingContext).Items, i => i.Selected);
        }

        [Fact]
        public void EachEditorsAnswerClearsItsRequiredFlagAndIsKeptByTheReopenedOrder()
        {
            using var session = new AppSession();
            var order = OpenNewOrder(session, type: "NOTES");
            Enter(session, order, "10001");
            Assert.True(Looked(order, 1));
            var list = OpenInstructions(session, order);
            // Before any answer, four instructions show their required alert. After all the edits
            // below, none does.
            Assert.Equal(4, list.Instructions.Count(i => i.AlertVisible));

            Edit<InstructionTextView>(session, list, "DOOR", page => session.Run(() =>
            {
                // The entry is capped at 6 characters by the instruction's definition.
                Assert.Equal(6, page.FindByName<Entry>("entry").MaxLength);
                page.FindByName<Entry>("entry").Text = "REAR";
            }));
            // The picker keeps a date within the parameter's bounds.
            Edit<InstructionDateView>(session, list, "DUE", page => session.Run(() => page.FindByName<DatePicker>("dpDate").Date = new DateTime(2027, 3, 1)));
            // DOCKED is answered by the tap alone, with no editor page to confirm, so it is not
            // done through Edit. Its value reads back as "Yes".
            Tap(session, list.InstructionTappedCommand, list.Instructions.Single(i => i.Instruction.Key == "DOCKED"));
            Edit<InstructionMultiValueView>(session, list, "CONTACTS", page =>
            {
                var editor = (InstructionMultiValueViewModel)page.BindingContext;
                foreach (var name in new[] { "Ann", "Bob", "Cy" })
                {
                    session.Run(() => editor.InstructionText = name);
                    Tap(session, editor.AddCommand);
                }
                // Deleting the second of the three values leaves the first and third. The saved
                // ValueSet lists them last-added first, and the shown value is the last one added.
                Tap(session, editor.Values[1].DeleteRowCommand, editor.Values[1]);
            });
            Edit<InstructionListTextView>(session, list, "DOCK", page =>
                Tap(session, ((InstructionListTextViewModel)page.BindingContext).InstructionItemTapped, list.Instructions.Single(i => i.Instruction.Key == "DOCK").Instruction.Items[0]));
            Edit<InstructionSignatureView>(session, list, "SIGN", page =>
            {
                // A blank pad is not accepted: the page stays.
                Tap(session, ((InstructionSignatureViewModel)page.BindingContext).OkayCommand);
                Assert.Same(page, Platform.CurrentPage);
                // Two points draw a stroke on the pad, so the Okay that Edit sends next is
                // accepted, and the saved value is an image string.
                session.Run(() => { var pad = page.FindByName<SignaturePad.Forms.SignaturePadView>("signaturePad"); pad.AddPoint(new Point(5, 5)); pad.AddPoint(new Point(40, 20)); });
            });
            Assert.DoesNotContain(list.Instructions, i => i.AlertVisible);

            // Home, with the order read back from the database, and its instructions again.
            Assert.True(Platform.PressBack());
            session.WaitFor<OrderView>();
            // Emptying HeaderContainer while the order screen is still open means the home list
            // and the reopened order are rebuilt from storage, not from the objects edited above.
            session.Run(() => HeaderContainer.Clear());
            Assert.True(Platform.PressBack());
            var home = session.ModelOf<HeaderViewModel>(session.WaitFor<HeaderView>());
            var row = Platform.RunOnMainThread(() => home.Headers.Single());
            // With every required instruction answered, the header is no longer marked Incomplete.
            Assert.False(row.Header.Incomplete);
            Tap(session, home.HeaderTappedCommand, row);
            var again = OpenInstructions(session, session.ModelOf<OrderViewModel>(session.WaitFor<OrderView>()));
            // The values are compared in list order: the door text, the due date held within its
            // bounds, the toggle, the last contact, the dock item and the signature marker.
            Platform.RunOnMainThread(() => Assert.Equal(new[] { "REAR", "12/31/2026", "Yes", "Cy", "North dock", "Signed" }, again.Instructions.Select(i => i.Value)));
            var saved = again.Instructions.Select(i => i.Instruction).ToList();
            Assert.Equal(new[] { "Cy", "Ann" }, saved[3].ValueSet);
            Assert.StartsWith("iVBORw0KGgo", saved[5].Value); // a PNG
        }
    }
}
