/*
 * Tests the patient store, interaction managers, therapy reports, patient export and address check
 * against the shipped data file. Every test that reads data first calls TestData.FreshCopy, which
 * points the shared settings at a new copy, and relies on PatientList.Factory and the reports then
 * using that copy. The expected counts and text come from what that file holds. Report text is
 * split into lines and compared whole, so wording, order and line count all matter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EncoreLite.BL;
using EncoreLite.DAL;
using EncorePro.DAL.Interface.DataContainers;
using Newtonsoft.Json.Linq;
using Obtedex.EncoreBasic.Infrastructure.Utilities;
using Xunit;

namespace Obtedex.EncoreBasic.PatientPresenter.Tests
{
    /// <summary>
    /// The rules of the data file's store and of the reports, on the shipped data file.
    /// </summary>
    public class StoreAndReportTests
    {
        [Fact]
        public void TheStoreKeepsItsChangesAcrossAReloadAndRefusesUnknownPatients()
        {
            // The list from Factory is expected to write to this path, since the reload below must
            // see the add, update and delete.
            string path = TestData.FreshCopy();
            PatientList list = PatientList.Factory();
            list.AddPatient(new PatientDemographics { FirstName = "Ada", LastName = "Lane" }, Guid.NewGuid());
            list.UpdatePatient(new PatientDemographics { FirstName = "Mary", LastName = "Hill" }, TestData.Jones);
            list.DeletePatient(TestData.Smith);

            // A second list read from the same file shows whether the changes were persisted
            // rather than only held in memory.
            PatientList reloaded = new PatientList(path);
            // Jones was renamed to Hill, Smith was deleted and Lane was added, so exactly these
            // two last names remain; sorting removes any dependence on stored order.
            Assert.Equal(new[] { "Hill", "Lane" }, reloaded.Patients.Select(patient => patient.Demographics.LastName).OrderBy(name => name));
            Assert.Throws<KeyNotFoundException>(() => reloaded.UpdatePatient(new PatientDemographics(), TestData.Smith));
            Assert.Throws<KeyNotFoundException>(() => reloaded.DeletePatient(TestData.Smith));
            // Unlike update and delete, selecting a missing patient does not throw but leaves
            // CurrentPatient null.
            reloaded.SetCurrentPatient(TestData.Smith);
            Assert.Null(reloaded.CurrentPatient);
        }

        [Fact]
        public void APatientGivesAManagerByTheKindOfInteraction()
        {
            TestData.FreshCopy();
            Patient patient = TestData.CurrentPatient(TestData.Smith);

            // The Download Guid yields the specialised DownloadInteraction type that the report
            // tests below cast to.
            Assert.IsType<DownloadInteraction>(patient.GetInteractionManager(TestData.Download));
            IInteractionManager mask = patient.GetInteractionManager(TestData.Mask);
            Assert.IsNotType<DownloadInteraction>(mask);
            Assert.Equal(TestData.Mask, mask.InteractionData.InteractionGUID);
            // An unknown Guid gives null here, while DeleteInteraction below throws for one.
            Assert.Null(patient.GetInteractionManager(Guid.NewGuid()));
            Assert.Throws<KeyNotFoundException>(() => patient.DeleteInteraction(Guid.NewGuid()));
        }

        [Fact]
        public void ComplianceReportsCountOnlyTheDaysInRange()
        {
            TestData.FreshCopy();
            DownloadInteraction download = (DownloadInteraction)TestData.CurrentPatient(TestData.Smith).GetInteractionManager(TestData.Download);
            // March 2 to 9 counts both ends, giving the 8 days in range.
            DateTime start = new DateTime(2026, 3, 2), end = new DateTime(2026, 3, 9);

            string summary = InteractionsFacade.GetTherapyReport(download, TherapyReportType.ComplianceSummary, start, end).Document.Text;
            // 5 of 8 days is 62.5 %, shown as 62 %; 7 days used means one day in range had no use.
            Assert.Equal(new[]
            {
                "Days in range: 8", "Days used: 7", "Days with at least 4 hours: 5",
                "Share of days with at least 4 hours: 62 %", "Average use on days used: 5:09"
            }, Lines(summary));
            string trend = InteractionsFacade.GetTherapyReport(download, TherapyReportType.ComplianceTrend, start, end).Document.Text;
            // The range splits into the week from March 2 to 8 and a week starting March 9 that
            // holds one day.
            Assert.Equal(new[]
            {
                "Week of " + start.ToShortDateString() + ": 4:17 average use",
                "Week of " + start.AddDays(7).ToShortDateString() + ": 6:00 average use"
            }, Lines(trend));
            string[] detail = Lines(InteractionsFacade.GetTherapyReport(download, TherapyReportType.ComplianceDetail, start, end).Document.Text);
            Assert.Equal(8, detail.Length);
            // Entry 0 is March 2, so entry 1 is March 3, the one unused day, shown as 0:00.
            Assert.Equal(new DateTime(2026, 3, 3).ToShortDateString() + ": 0:00", detail[1]);
        }

        [Fact]
        public void WaveformAndOximetryReportsNeedSamplesOnTheDay()
        {
            TestData.FreshCopy();
            DownloadInteraction download = (DownloadInteraction)TestData.CurrentPatient(TestData.Smith).GetInteractionManager(TestData.Download);
            DateTime first = new DateTime(2026, 3, 1), fourth = new DateTime(2026, 3, 4);

            // Samples exist on March 1, 6 and 9, so March 1 has a waveform report and March 4 has
            // none.
            Assert.Equal(new[] { 1, 6, 9 }, InteractionsFacade.GetWaveFormDates(download).Select(date => date.Day));
            Assert.Equal(new[] { 4, 9 }, InteractionsFacade.GetOximetryDates(download).Select(date => date.Day));
            Assert.Equal(new[] { "Samples: 4", "Minimum flow: 18.4 L/min", "Maximum flow: 35.0 L/min", "Mean flow: 26.5 L/min" },
                Lines(InteractionsFacade.GetTherapyReport(download, TherapyReportType.Waveforms, first, first).Document.Text));
            // 33 % of 6 samples is 2 samples below 90 %.
            Assert.Equal(new[] { "Samples: 6", "Minimum SpO2: 87 %", "Mean SpO2: 91.7 %", "Time below 90 %: 33 %" },
                Lines(InteractionsFacade.GetTherapyReport(download, TherapyReportType.Oximetry, fourth, fourth).Document.Text));
            // With no samples on the day the report is null rather than an empty document.
            Assert.Null(InteractionsFacade.GetTherapyReport(download, TherapyReportType.Waveforms, fourth, fourth));
            Assert.Null(InteractionsFacade.GetTherapyReport(download, TherapyReportType.Oximetry, first, first));
        }

        [Fact]
        public void AnExportHoldsThePatientAndTheClinicianAndFailsForAnUnknownPatient()
        {
            string folder = Path.GetDirectoryName(TestData.FreshCopy());
            PatientExport export = new PatientExport(Guid.NewGuid(), "Eve", "Stone");

            string file = Path.Combine(folder, "export.json");
            Assert.Equal(ExportResults.ExportSucceeded, export.SavePatientExport(file, TestData.Smith));
            JObject written = JObject.Parse(File.ReadAllText(file));
            Assert.Equal("Stone", (string)written["Clinician"]["LastName"]);
            // The Download interaction is written keyed by its Guid as a string and carries all 10
            // therapy days.
            Assert.Equal(10, written["Patient"]["Interactions"][TestData.Download.ToString()]["TherapyDays"].Count());

            // An unknown patient gives ExportFailed as a result, not an exception.
            Assert.Equal(ExportResults.ExportFailed, export.SavePatientExport(Path.Combine(folder, "unknown.json"), Guid.NewGuid()));
        }

        [Fact]
        public void AnAddressIsValidWhollyEmptyOrWithStreetCityAndPostalCode()
        {
            // An address with no fields set counts as valid.
            Assert.True(PresenterUtilities.IsValidAddress(new AddressData()));
            Assert.True(PresenterUtilities.IsValidAddress(new AddressData { Street = "1 Main Street", City = "Dover", PostalCode = "19901" }));
            // Missing the postal code alone makes a partly filled address invalid.
            Assert.False(PresenterUtilities.IsValidAddress(new AddressData { Street = "1 Main Street", City = "Dover" }));
            Assert.False(PresenterUtilities.IsValidAddress(new AddressData { State = "DE" }));
        }

        private static string[] Lines(string text)
        {
            // StringSplitOptions.None keeps empty parts, so a trailing newline in a report would
            // add an empty last element and fail the exact comparisons.
            return text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
        }
    }
}
