/*
 * Drives the real main window, built as Program's Main builds it, through its controls and
 * handlers, and checks what reaches the screen and the data file. xUnit builds a new instance for
 * each test, so every test starts from a fresh copy of the data file and a newly shown window,
 * which Dispose closes. The helpers select patients, sections and grid cells the way a user would.
 * AssertBanner checks the banner's text and back colour, which tell success from failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Encore.DataContainers;
using EncoreLite.DAL;
using EncorePro.DAL.Interface.DataContainers;
using GrapeCity.ActiveReports;
using Obtedex.EncoreBasic.Infrastructure;
using Obtedex.EncoreBasic.Infrastructure.DataContainers;
using Obtedex.EncoreBasic.Infrastructure.SharedResources;
using Obtedex.EncoreBasic.PatientPresenter.Properties;
using Obtedex.EncoreBasic.PatientView;
using Xunit;

namespace Obtedex.EncoreBasic.PatientPresenter.Tests
{
    /// <summary>
    /// The presenter's jobs, done in the main window as Program opens it, on a copy of the data file.
    /// </summary>
    public sealed class MainWindowTests : IDisposable
    {
        /// <summary>
        /// These are the indexes of the history grid's link columns; column 1 holds each row's
        /// description text, which one test reads directly.
        /// </summary>
        private const int SummaryColumn = 2, TrendColumn = 3, DetailColumn = 4, DeleteColumn = 5;

        /// <summary>
        /// Field initialisers run before the constructor, so this copy exists before the window is
        /// built and shown.
        /// </summary>
        private readonly string _dataFile = TestData.FreshCopy();
        private readonly PatientDetailView _view = new PatientDetailView();

        public MainWindowTests()
        {
            // PerformClick raises Click only on a button that can be selected, so the buttons need
            // the window to be shown.
            _view.Show();
        }

        public void Dispose()
        {
            _view.Close();
        }

        /// <summary>
        /// A patient added straight through PatientList.Factory() appears only after the list
        /// button refreshes the list, and it is then appended as "Last, First".
        /// </summary>
        [Fact]
        public void ThePatientListShowsEveryPatientAndRefreshesOnRequest()
        {
            Assert.Equal(new[] { "Smith, John", "Jones, Mary" }, PatientNames());

            PatientList.Factory().AddPatient(new PatientDemographics { FirstName = "Ada", LastName = "Lane" }, Guid.NewGuid());
            _view.PatientListButton.PerformClick();

            Assert.Equal(new[] { "Smith, John", "Jones, Mary", "Lane, Ada" }, PatientNames());
        }

        /// <summary>
        /// Jones is deleted behind the window's back, so selecting the list entry that is still
        /// shown fails, and the error banner appears.
        /// </summary>
        [Fact]
        public void ChoosingAPatientShowsItsDetailsOrTheErrorWhenItCannotBeLoaded()
        {
            ShowPatient(TestData.Smith);
            Assert.Equal("John", _view.FirstNameBox.Text);
            Assert.Equal("62701", _view.PostalCodeBox.Text);
            Assert.Equal("USA", _view.CountryBox.Text);
            Assert.Equal("Berg, Anna", _view.PhysicianBox.Text);
            Assert.Equal(new[] { "Device prescription", "Mask prescription", "Humidifier prescription", "Accessory prescription" },
                _view.PrescriptionListBox.Items.Cast<KeyValuePair<string, Guid>>().Select(item => item.Key));

            PatientList.Factory().DeletePatient(TestData.Jones);
            ShowPatient(TestData.Jones);
            AssertBanner(Resources.GetPatientDetails_Error, false);
        }

        /// <summary>
        /// With only a street entered, the save is refused and the list keeps its two patients;
        /// once a city and postal code are added, the same save succeeds.
        /// </summary>
        [Fact]
        public void ANewPatientIsSavedOnlyWithAWholeAddress()
        {
            _view.NewButton.PerformClick();
            _view.FirstNameBox.Text = "Ada";
            _view.LastNameBox.Text = "Lane";
            _view.StreetBox.Text = "1 Main Street";
            _view.SaveButton.PerformClick();
            AssertBanner(Res("InvalidAddress"), false);
            Assert.Equal(2, _view.PatientListBox.Items.Count);

            _view.CityBox.Text = "Dover";
            _view.PostalCodeBox.Text = "19901";
            _view.SaveButton.PerformClick();
            AssertBanner(Resources.PatientSaveSuccess, true);
            Assert.Contains("Lane, Ada", PatientNames());
            // A new PatientList reads the file again, which proves that the save was written to
            // disk and not only to the list.
            Assert.Contains(new PatientList(_dataFile).Patients, patient => patient.Demographics.Address.City == "Dover");
        }

        /// <summary>
        /// The update renames the entry in place, keeping its position, and the delete then removes
        /// the shown patient from both the list and the file.
        /// </summary>
        [Fact]
        public void AShownPatientIsUpdatedAndDeleted()
        {
            ShowPatient(TestData.Jones);
            _view.LastNameBox.Text = "Hill";
            _view.SaveButton.PerformClick();
            AssertBanner(Resources.PatientUpdateSuccess, true);
            Assert.Equal(new[] { "Smith, John", "Hill, Mary" }, PatientNames());

            _view.DeleteButton.PerformClick();
            AssertBanner(Resources.PatientDeleteSuccess, true);
            Assert.Equal(new[] { "Smith, John" }, PatientNames());
            Assert.Single(new PatientList(_dataFile).Patients);
        }

        /// <summary>
        /// Saving Smith unchanged sets the update banner, which the Therapy section clears and
        /// returning to Overview brings back.
        /// </summary>
        [Fact]
        public void EachSectionShowsThePatientAndLeavingOneKeepsItsBanner()
        {
            ShowPatient(TestData.Smith);
            _view.SaveButton.PerformClick();

            ChooseSection(PatientSections.Therapy);
            Assert.Equal(string.Empty, _view.InfoText);
            Assert.Equal(string.Join(Environment.NewLine, "Name: Smith, John", "Physician: Berg, Anna",
                "Latest download: " + new DateTime(2026, 3, 11).ToShortDateString()), _view.CallOutLabel.Text);
            // These sections keep the call-out that Therapy filled.
            foreach (PatientSections section in new[] { PatientSections.Reminders, PatientSections.Profile, PatientSections.PatientMessages })
            {
                ChooseSection(section);
                Assert.True(_view.CallOutLabel.Visible);
            }

            ChooseSection(PatientSections.PatientSettings);
            Assert.Contains(_dataFile, _view.SettingsLabel.Text);
            ChooseSection(PatientSections.Prescriptions);
            Assert.Equal(4, _view.PrescriptionListBox.Items.Count);
            ChooseSection(PatientSections.History);
            Assert.Equal(7, _view.HistoryGrid.Rows.Count);

            ChooseSection(PatientSections.Overview);
            AssertBanner(Resources.PatientUpdateSuccess, true);
        }

        /// <summary>
        /// Row 0 is the download, whose description carries its period, and only that row gets a
        /// delete link; the corrupted prescription in row 1 has no summary text.
        /// </summary>
        [Fact]
        public void TheHistoryHasARowPerInteractionWithItsTexts()
        {
            ShowHistory(TestData.Smith);

            Assert.Equal(new[]
            {
                Resources.InteractionTypeComplianceDownload + ": Therapy data from " + new DateTime(2026, 3, 1).ToShortDateString()
                    + " to " + new DateTime(2026, 3, 10).ToShortDateString(),
                "Prescription Corrupted", "A mask", "A humidifier", "An other accessory", "Performance Check",
                "Patient messages cleared on the device"
            }, _view.HistoryGrid.Rows.Cast<DataGridViewRow>().Select(row => ((HistoryGridItem)row.DataBoundItem).TypeDescription));
            Assert.Equal(Resources.DeleteText, _view.HistoryGrid[DeleteColumn, 0].Value);
            Assert.Equal(string.Empty, _view.HistoryGrid[SummaryColumn, 1].Value);

            ShowHistory(TestData.Jones);
            Assert.Equal(new[] { "Reference Prescription", "Patient message: pending" },
                _view.HistoryGrid.Rows.Cast<DataGridViewRow>().Select(row => row.Cells[1].Value));
        }

        /// <summary>
        /// The summary counts the download's own 10-day period inclusively; once UseDatesBox is
        /// checked, the picked range of 8 days inclusive is used instead.
        /// </summary>
        [Fact]
        public void ADownloadGivesItsComplianceReportsForItsPeriodOrTheChosenDates()
        {
            ShowHistory(TestData.Smith);

            ClickHistoryLink(0, SummaryColumn);
            Assert.Contains("Days in range: 10", _view.ReportBox.Text);
            Assert.Contains("Average use on days used: 5:17", _view.ReportBox.Text);
            ClickHistoryLink(0, TrendColumn);
            Assert.Contains(": 4:49 average use", _view.ReportBox.Text);
            ClickHistoryLink(0, DetailColumn);
            Assert.Equal(11, ReportLines().Length);

            _view.UseDatesBox.Checked = true;
            _view.FromPicker.Value = new DateTime(2026, 3, 2);
            _view.ToPicker.Value = new DateTime(2026, 3, 9);
            ClickHistoryLink(0, SummaryColumn);
            Assert.Contains("Days in range: 8", _view.ReportBox.Text);
        }

        /// <summary>
        /// The first report line is the title, so the mask row in the grid and the device entry at
        /// index 0 of the prescription list each give their own report.
        /// </summary>
        [Fact]
        public void APrescriptionGivesItsReportFromTheHistoryAndFromThePrescriptions()
        {
            ShowHistory(TestData.Smith);
            ClickHistoryLink(2, SummaryColumn);
            Assert.Equal("Mask Prescription", ReportLines()[0]);
            Assert.Contains("InteractionGuid: " + TestData.Mask, _view.ReportBox.Text);

            ChooseSection(PatientSections.Prescriptions);
            _view.PrescriptionListBox.SelectedIndex = 0;
            Assert.Equal("Device Prescription", ReportLines()[0]);
            Assert.Contains("IsValid: False", _view.ReportBox.Text);
        }

        /// <summary>
        /// Only the download row fills the waveform and oximetry date boxes, and its reports leave
        /// the banner empty; on the prescription row the waveform button fails and printing stays
        /// disabled.
        /// </summary>
        [Fact]
        public void ADownloadOffersItsWaveformAndOximetryDaysAndAnotherRowGivesAnError()
        {
            ShowHistory(TestData.Smith);
            SelectHistoryRow(0);
            Assert.Equal(new[] { 1, 6, 9 }, _view.WaveformDatesBox.Items.Cast<DateTime>().Select(date => date.Day));
            Assert.Equal(new[] { 4, 9 }, _view.OximetryDatesBox.Items.Cast<DateTime>().Select(date => date.Day));

            _view.WaveformButton.PerformClick();
            Assert.Contains("Samples: 4", _view.ReportBox.Text);
            _view.OximetryButton.PerformClick();
            Assert.Contains("Samples: 6", _view.ReportBox.Text);
            Assert.Equal(string.Empty, _view.InfoText);

            SelectHistoryRow(2);
            Assert.Empty(_view.WaveformDatesBox.Items);
            _view.WaveformButton.PerformClick();
            AssertBanner(Resources.Error_FailedWaveFormReport, false);
            Assert.False(_view.PrintButton.Enabled);
        }

        /// <summary>
        /// Besides the grid and the file, the call-out's last line loses its date, because no
        /// download is left.
        /// </summary>
        [Fact]
        public void DeletingADownloadRemovesItsRow()
        {
            ShowHistory(TestData.Smith);
            ClickHistoryLink(0, DeleteColumn);

            AssertBanner(Resources.DownloadDeleteSuccess, true);
            Assert.Equal(6, _view.HistoryGrid.Rows.Count);
            Assert.DoesNotContain(TestData.Download, new PatientList(_dataFile).Patients.First().Interactions.Keys);
            // Splitting on '\n' works for both line-ending styles here, because the last line has
            // no line break after it.
            Assert.Equal("Latest download: ", _view.CallOutLabel.Text.Split('\n').Last());
        }

        /// <summary>
        /// The download is removed from the patient object behind the grid, so its row stays on
        /// screen and its delete link fails with the unknown-download error.
        /// </summary>
        [Fact]
        public void ADownloadThatIsGoneCannotBeDeleted()
        {
            ShowHistory(TestData.Smith);
            TestData.CurrentPatient(TestData.Smith).DeleteInteraction(TestData.Download);
            ClickHistoryLink(0, DeleteColumn);

            AssertBanner(Resources.DeleteErrorDownload_Unknown, false);
        }

        /// <summary>
        /// The printer variable is set only around the first click and is cleared in finally, so
        /// the second click and later tests find no printer, and Printer.Print throws.
        /// </summary>
        [Fact]
        public void TheShownReportIsPrintedOrCancelledWithoutAPrinter()
        {
            string printer = Path.Combine(Path.GetDirectoryName(_dataFile), "Printer");
            Directory.CreateDirectory(printer);
            ShowHistory(TestData.Smith);
            ClickHistoryLink(0, SummaryColumn);
            try
            {
                Environment.SetEnvironmentVariable(Printer.FolderVariable, printer);
                _view.PrintButton.PerformClick();
            }
            finally
            {
                Environment.SetEnvironmentVariable(Printer.FolderVariable, null);
            }

            AssertBanner(Res("print"), true);
            // Single proves that one print wrote exactly one file.
            Assert.Contains("Days in range: 10", File.ReadAllText(Directory.GetFiles(printer).Single()));

            _view.PrintButton.PerformClick();
            AssertBanner(Res("cancel"), false);
        }

        /// <summary>
        /// The export file is named after the patient as "Last, First" plus .json, in the folder
        /// from Settings, and the banner shows its full path.
        /// </summary>
        [Fact]
        public void TheShownPatientIsExportedToTheExportFolder()
        {
            ShowPatient(TestData.Smith);
            _view.ExportButton.PerformClick();

            string file = Path.Combine(Settings.Factory().Data.ExportFolder, "Smith, John.json");
            AssertBanner(string.Format(Res("ExportSucceeded"), file), true);
            Assert.Contains("\"PatientId\": \"MRN-1001\"", File.ReadAllText(file));
        }

        /// <summary>
        /// Looks up a resource string by its key through EncoreBasicResources.
        /// </summary>
        private static string Res(string key)
        {
            return EncoreBasicResources.GetStringResource(key);
        }

        /// <summary>
        /// Returns the patient list's display keys in the order they are shown.
        /// </summary>
        private IEnumerable<string> PatientNames()
        {
            return _view.PatientListBox.Items.Cast<KeyValuePair<string, Guid>>().Select(item => item.Key);
        }

        /// <summary>
        /// FindIndex gives -1 for a Guid that is not listed, and assigning -1 clears the selection.
        /// </summary>
        private void ShowPatient(Guid patientGuid)
        {
            _view.PatientListBox.SelectedIndex = _view.PatientListBox.Items.Cast<KeyValuePair<string, Guid>>().ToList()
                .FindIndex(item => item.Value == patientGuid);
        }

        /// <summary>
        /// Relies on the section list's item order matching the PatientSections values.
        /// </summary>
        private void ChooseSection(PatientSections section)
        {
            _view.SectionListBox.SelectedIndex = (int)section;
        }

        private void ShowHistory(Guid patientGuid)
        {
            ShowPatient(patientGuid);
            ChooseSection(PatientSections.History);
        }

        private void SelectHistoryRow(int row)
        {
            _view.HistoryGrid.CurrentCell = _view.HistoryGrid[0, row];
        }

        /// <summary>
        /// Calls the grid's click handler directly with the column and row, so no real mouse click
        /// or visible cell is needed.
        /// </summary>
        private void ClickHistoryLink(int row, int column)
        {
            _view.OnHistoryCellClick(_view.HistoryGrid, new DataGridViewCellEventArgs(column, row));
        }

        private string[] ReportLines()
        {
            return _view.ReportBox.Text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
        }

        /// <summary>
        /// Only the back colour is compared; the fore colour is not checked.
        /// </summary>
        private void AssertBanner(string text, bool success)
        {
            Assert.Equal(text, _view.InfoText);
            Assert.Equal(success ? EncoreBasicColor.SuccessBackColor : EncoreBasicColor.ErrorBackColor, _view.InfoBackColor);
        }
    }
}
