/*
 * Opens the MILEAGE report and enters a row's start and end readings through the text option page.
 * It checks the computed total and that a start above the end is refused. Enter taps a reading,
 * types the value, confirms it and waits to be back on the report.
 */
using System;
using System.Linq;
using BELLABEX.Custom.ViewModels;
using BELLABEX.Custom.Views;
using Phone;
using Shared.Commands;
using Shared.ViewModels.Options;
using Shared.Views.Options;
using Xunit;
using static BELLABEX.Tests.NewOrderTests;

namespace BELLABEX.Tests
{
    public class MileageTests
    {
        /// <summary>Taps a reading of a row and enters the value on the option page it opens.</summary>
        static void Enter(AppSession session, TapCommand reading, string value)
        {
            Tap(session, reading);
            var option = session.ModelOf<OptionTextViewModel>(session.WaitFor<OptionTextView>());
            session.Run(() => option.OptionText = value);
            Tap(session, option.OkayCommand);
            session.WaitFor<CustomMileageReportView>();
        }

        [Fact]
        public void ARowsTotalIsItsEndLessItsStartAndAStartAboveTheEndIsRefused()
        {
            using var session = new AppSession();
            StartReport(session, "MILEAGE");
            var report = session.ModelOf<CustomMileageReportViewModel>(session.WaitFor<CustomMileageReportView>());
            var row = Assert.Single(report.Entries);

            Enter(session, row.MileageStartCommand, "1200");
            Enter(session, row.MileageEndCommand, "1350");
            // 1350 − 1200 = 150, shown as text on the row and on the report. The report total
            // changes asynchronously, hence the wait.
            Assert.True(Platform.WaitUntil(() => Platform.RunOnMainThread(() => report.TotalMileage == "150"), TimeSpan.FromSeconds(5)));
            Assert.Equal("150", row.TotalMileage);
            Assert.Equal(2, report.Entries.Count); // an empty row for the next day

            Enter(session, row.MileageStartCommand, "1400");
            // A start of 1400 is above the end of 1350, so an "Invalid Mileage" dialog is
            // expected.
            Assert.True(Platform.WaitUntil(() => Platform.Dialogs.Any(d => d.Title == "Invalid Mileage"), TimeSpan.FromSeconds(5)));
            Platform.Dialogs.First(d => d.Title == "Invalid Mileage").Press("Okay");
            // Once the dialog is dismissed, the row shows 1400 as its end and the report total
            // reads 0.
            Assert.True(Platform.WaitUntil(() => Platform.RunOnMainThread(() => row.MileageEnd == "1400" && report.TotalMileage == "0"), TimeSpan.FromSeconds(5)));
        }
    }
}
