/*
 * Chooses a printer and receipt and label formats in print setup, then prints the order's receipt
 * and tags. The printer's output is read from a file, so the printed text can be compared exactly.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Phone;
using Shared.ViewModels.Printing;
using Shared.Views.Ordering;
using Shared.Views.Printing;
using Xunit;

namespace BELLABEX.Tests
{
    public class PrintingTests
    {
        [Fact]
        public void APrinterAndFormatsChosenInPrintSetupPrintTheOrdersReceiptAndTags()
        {
            using var session = new AppSession();
            var order = OrderScreenTests.OpenNewOrder(session);
            // 10001 is entered once and 10002 twice, which gives the x1 and x2 on the receipt.
            TotalsTests.Enter(session, order, "10001", "10002", "10002");

            session.Run(() => order.SlideoutAction("print setup"));
            var setup = session.ModelOf<PrintSetupViewModel>(session.WaitFor<PrintSetupView>());
            Assert.True(Platform.WaitUntil(() => setup.ReceiptFormats.Count == 1, TimeSpan.FromSeconds(10)));
            Thread.Sleep(1100);
            // The search is started only after the formats have loaded, and it finds one printer.
            session.Run(() => setup.SearchCommand.Execute(null));
            Assert.True(Platform.WaitUntil(() => setup.Printers.Count == 1, TimeSpan.FromSeconds(5)));
            session.Run(() => { setup.PrinterName = setup.Printers[0]; setup.ReceiptFormat = setup.ReceiptFormats[0]; setup.LabelFormat = setup.LabelFormats[0]; });
            Thread.Sleep(1100);
            session.Run(() => setup.DoneCommand.Execute(null));
            session.WaitFor<OrderView>();

            session.Run(() => order.SlideoutAction("print receipt"));
            // Output for the printer named "BT PRINTER" is written to this file.
            string file = PhoneBluetooth.PrinterFile("BT PRINTER");
            Assert.True(Platform.WaitUntil(() => File.Exists(file), TimeSpan.FromSeconds(10)));
            string receipt = $"CONTOSO FOODS\nOrder {Platform.RunOnMainThread(() => order.CurrentOrder.HumanRedableId)}\n10001 Whole milk, 1 gal x1\n10002 2% milk, 1 gal x2\nThank you\n";
            Assert.True(Platform.WaitUntil(() => File.ReadAllText(file) == receipt, TimeSpan.FromSeconds(10)), File.ReadAllText(file));

            session.Run(() => order.SlideoutAction("print tags"));
            // The tags are added after the receipt in the same file: one number and description
            // pair per line, not per unit.
            Assert.True(Platform.WaitUntil(() => File.ReadAllText(file) == receipt + "10001\nWhole milk, 1 gal\n10002\n2% milk, 1 gal\n", TimeSpan.FromSeconds(10)), File.ReadAllText(file));
            Assert.True(Platform.WaitUntil(() => Platform.RunOnMainThread(() => order.CurrentOrder.All().All(i => i.Printed)), TimeSpan.FromSeconds(5)));
        }
    }
}
