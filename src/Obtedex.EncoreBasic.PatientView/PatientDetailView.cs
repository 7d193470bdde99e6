/*
 * Builds the main window in code and drives it through a PatientDetailPresenter that receives this
 * view. User actions call presenter methods, and the presenter answers through the
 * IPatientDetailView members: the banner text and colours, the physician and country lists, the
 * Reload and Restore methods, and the patient detail and history setters. Static EventManager
 * events keep the patient list, the history and the call-out panel in step, and they are removed
 * in Dispose. Sections are swapped by panel visibility, and each section's banner is saved on
 * leaving it and put back by the Restore methods.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Encore.DataContainers;
using EncoreLite.BL;
using EncoreLite.DAL;
using EncoreLite.DataContainers;
using EncorePro.DAL.Interface.DataContainers;
using GrapeCity.ActiveReports;
using Obtedex.EncoreBasic.Infrastructure;
using Obtedex.EncoreBasic.Infrastructure.DataContainers;
using Obtedex.EncoreBasic.Infrastructure.SharedResources;
using Obtedex.EncoreBasic.InfrastructureViewInterface;
using Obtedex.EncoreBasic.PatientPresenter;
using Obtedex.EncoreBasic.PatientViewInterface;
using LiteUtilities = EncoreLite.Infrastructure.Utilities;

namespace Obtedex.EncoreBasic.PatientView
{
    /// <summary>
    /// The main window: the patient list, the info banner, the section selector, the section
    /// shown and the report shown. It is the patient detail view that PatientDetailPresenter drives.
    /// </summary>
    public class PatientDetailView : Form, IPatientDetailView
    {
        /// <summary>
        /// Created first in the constructor. Field initializers have already run, so the lists,
        /// boxes and grid exist when the presenter receives this view; the buttons are created
        /// after it.
        /// </summary>
        private readonly PatientDetailPresenter _presenter;

        internal readonly Label Banner = new Label { Dock = DockStyle.Top, Height = 28, TextAlign = ContentAlignment.MiddleLeft };
        /// <summary>
        /// Items are KeyValuePair&lt;string, Guid&gt;: the Key shows the formatted name, and the
        /// Value is the patient's Guid that OnPatientSelected passes on.
        /// </summary>
        internal readonly ListBox PatientListBox = new ListBox { Dock = DockStyle.Left, Width = 200, DisplayMember = "Key" };
        /// <summary>
        /// Items are KeyValuePair&lt;string, PatientSections&gt;, added in enum order, with
        /// resource texts as keys.
        /// </summary>
        internal readonly ListBox SectionListBox = new ListBox { Dock = DockStyle.Left, Width = 140, DisplayMember = "Key" };

        internal readonly TextBox FirstNameBox = CreateTextBox();
        internal readonly TextBox LastNameBox = CreateTextBox();
        internal readonly DateTimePicker DateOfBirthPicker = new DateTimePicker { Format = DateTimePickerFormat.Short };
        internal readonly TextBox PatientIdBox = CreateTextBox();
        internal readonly TextBox StreetBox = CreateTextBox();
        internal readonly TextBox CityBox = CreateTextBox();
        internal readonly TextBox StateBox = CreateTextBox();
        internal readonly TextBox PostalCodeBox = CreateTextBox();
        /// <summary>
        /// Bound through CountryList to GenericListItems, so SelectedValue is a Country member.
        /// </summary>
        internal readonly ComboBox CountryBox = CreateComboBox("Text", "Value");
        /// <summary>
        /// Bound through PhysicianList to KeyValuePair&lt;string, Guid&gt;, so SelectedValue is the
        /// physician's Guid.
        /// </summary>
        internal readonly ComboBox PhysicianBox = CreateComboBox("Key", "Value");
        /// <summary>
        /// Readonly, yet assigned in the constructor because their click handlers use the
        /// presenter.
        /// </summary>
        internal readonly Button NewButton, SaveButton, DeleteButton, ExportButton, PatientListButton;

        /// <summary>
        /// Holds KeyValuePair&lt;string, Guid&gt; items, the resource name of the interaction type
        /// and its Guid.
        /// </summary>
        internal readonly ListBox PrescriptionListBox = new ListBox { Dock = DockStyle.Fill, DisplayMember = "Key" };

        /// <summary>
        /// Columns come only from AddHistoryColumns, because AutoGenerateColumns is off. With
        /// single full-row selection, CurrentRow names exactly one interaction.
        /// </summary>
        internal readonly DataGridView HistoryGrid = new DataGridView
        {
            Dock = DockStyle.Fill, AutoGenerateColumns = false, ReadOnly = true, AllowUserToAddRows = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect, MultiSelect = false
        };
        /// <summary>
        /// When checked, the compliance links use the From and To dates; otherwise they use the
        /// download's whole therapy period.
        /// </summary>
        internal readonly CheckBox UseDatesBox = new CheckBox { Text = Res("UseDates"), AutoSize = true };
        internal readonly DateTimePicker FromPicker = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 100 };
        internal readonly DateTimePicker ToPicker = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 100 };
        /// <summary>
        /// Filled by OnHistoryRowSelected with the selected row's sample dates, shown as short
        /// dates.
        /// </summary>
        internal readonly ComboBox WaveformDatesBox = CreateDateBox();
        internal readonly ComboBox OximetryDatesBox = CreateDateBox();
        internal readonly Button WaveformButton, OximetryButton;

        internal readonly Label SettingsLabel = new Label { Dock = DockStyle.Fill, Padding = new Padding(8) };
        internal readonly Label CallOutLabel = new Label { Dock = DockStyle.Fill, Padding = new Padding(8) };

        internal readonly TextBox ReportBox = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
        internal readonly Button PrintButton;

        /// <summary>
        /// The four call-out sections map to the same panel, so this holds five distinct panels for
        /// nine sections.
        /// </summary>
        private readonly Dictionary<PatientSections, Control> _sectionPanels = new Dictionary<PatientSections, Control>();

        /// <summary>
        /// The banner that each section showed when it was left, which its Restore… puts back.
        /// </summary>
        private readonly Dictionary<PatientSections, Tuple<string, Color, Color>> _sectionInfo = new Dictionary<PatientSections, Tuple<string, Color, Color>>();

        /// <summary>
        /// Starts at Overview, matching the index 0 that the constructor selects last.
        /// </summary>
        private PatientSections _currentSection = PatientSections.Overview;

        /// <summary>
        /// The patient in the editor; Guid.Empty while a new patient is entered.
        /// </summary>
        private Guid _shownPatientGuid;

        /// <summary>
        /// The report that Print sends. It is null when nothing is shown, which also disables the
        /// Print button.
        /// </summary>
        private SectionReport _shownReport;

        public PatientDetailView()
        {
            _presenter = new PatientDetailPresenter(this);
            Text = Res("PatientRecords");
            Size = new Size(1200, 760);

            // An empty Guid marks the editor as a new patient, so the next Save adds one instead
            // of updating.
            NewButton = CreateButton("New", (sender, e) => ShowDemographics(Guid.Empty, null));
            SaveButton = CreateButton("Save", OnSave);
            DeleteButton = CreateButton("Delete", OnDelete);
            ExportButton = CreateButton("Export", OnExport);
            PatientListButton = CreateButton("PatientList", (sender, e) => _presenter.PatientListRequest());
            // Without a selected row the Guid is empty, and without a chosen day the From date is
            // used.
            WaveformButton = CreateButton("Waveforms", (sender, e) => ShowReport(_presenter.GetWaveFormReport(SelectedInteractionGuid, SelectedDate(WaveformDatesBox))));
            OximetryButton = CreateButton("Oximetry", (sender, e) => ShowReport(_presenter.GetOximetryReport(SelectedInteractionGuid, SelectedDate(OximetryDatesBox))));
            PrintButton = CreateButton("PrintReport", OnPrint);
            // Stays disabled until ShowReport receives a non-null report.
            PrintButton.Enabled = false;

            Panel sectionHost = new Panel { Dock = DockStyle.Fill };
            Panel callOutPanel = CreateSectionPanel(CallOutLabel);
            _sectionPanels[PatientSections.Overview] = CreateSectionPanel(OverviewTable(), CreateButtonRow(NewButton, SaveButton, DeleteButton, ExportButton, PatientListButton));
            _sectionPanels[PatientSections.Prescriptions] = CreateSectionPanel(PrescriptionListBox);
            _sectionPanels[PatientSections.History] = CreateSectionPanel(HistoryGrid, CreateButtonRow(UseDatesBox, CreateLabel("From"), FromPicker, CreateLabel("To"), ToPicker,
                WaveformDatesBox, WaveformButton, OximetryDatesBox, OximetryButton));
            _sectionPanels[PatientSections.PatientSettings] = CreateSectionPanel(SettingsLabel);
            // Therapy, Reminders, Profile and PatientMessages all show the one call-out label that
            // OnPatientCallOutDataChanged fills.
            _sectionPanels[PatientSections.Therapy] = callOutPanel;
            _sectionPanels[PatientSections.Reminders] = callOutPanel;
            _sectionPanels[PatientSections.Profile] = callOutPanel;
            _sectionPanels[PatientSections.PatientMessages] = callOutPanel;
            // Distinct adds the shared call-out panel once.
            sectionHost.Controls.AddRange(_sectionPanels.Values.Distinct().ToArray());

            Panel reportPanel = new Panel { Dock = DockStyle.Bottom, Height = 220 };
            reportPanel.Controls.Add(ReportBox);
            reportPanel.Controls.Add(CreateButtonRow(PrintButton));

            // The fill host is added first and the banner last, because WinForms docks later-added
            // controls first. The banner therefore spans the top, the report panel spans the
            // bottom, the two lists take the left, and the host fills what remains.
            Controls.Add(sectionHost);
            Controls.Add(SectionListBox);
            Controls.Add(PatientListBox);
            Controls.Add(reportPanel);
            Controls.Add(Banner);

            // Columns must exist before SetPatientHistory binds data to them.
            AddHistoryColumns();
            HistoryGrid.CellContentClick += OnHistoryCellClick;
            HistoryGrid.SelectionChanged += OnHistoryRowSelected;
            PrescriptionListBox.SelectedIndexChanged += OnPrescriptionSelected;
            PatientListBox.SelectedIndexChanged += OnPatientSelected;
            SectionListBox.SelectedIndexChanged += OnSectionSelected;

            EventManager.PatientListRequested += OnPatientListRequested;
            // A deleted patient is handled like a list request: the list is rebuilt from the data
            // file.
            EventManager.PatientDeleted += OnPatientListRequested;
            EventManager.PatientDataChanged += OnPatientDataChanged;
            EventManager.PatientCallOutDataChanged += OnPatientCallOutDataChanged;

            // The combo boxes need their data sources before ShowDemographics sets their
            // SelectedValue.
            _presenter.PopulateCountryList();
            _presenter.PopulatePhysicianList();
            ShowDemographics(Guid.Empty, null);
            // The settings are the same for every patient; the presenter reloads them only
            // for a patient that the call-out sections have not shown yet.
            ReloadPatientSettings(Guid.Empty);
            RefreshPatientList();
            foreach (PatientSections section in Enum.GetValues(typeof(PatientSections)))
            {
                SectionListBox.Items.Add(new KeyValuePair<string, PatientSections>(Res(section.ToString()), section));
            }
            // Setting the index raises SelectedIndexChanged, and OnSectionSelected makes the
            // Overview panel visible, since every panel starts hidden.
            SectionListBox.SelectedIndex = 0;
        }

        #region IPatientDetailView

        public string InfoText { get => Banner.Text; set => Banner.Text = value; }

        public Color InfoForeColor { get => Banner.ForeColor; set => Banner.ForeColor = value; }

        public Color InfoBackColor { get => Banner.BackColor; set => Banner.BackColor = value; }

        public IList<KeyValuePair<string, Guid>> PhysicianList
        {
            // Returns null until the presenter has set the list.
            get => (IList<KeyValuePair<string, Guid>>)PhysicianBox.DataSource;
            set => PhysicianBox.DataSource = value;
        }

        public IList<GenericListItem> CountryList
        {
            get => (IList<GenericListItem>)CountryBox.DataSource;
            set => CountryBox.DataSource = value;
        }

        /// <summary>
        /// Leaves the banner as it is when Overview has never been left.
        /// </summary>
        public void RestoreOverviewInfo()
        {
            RestoreInfo(PatientSections.Overview);
        }

        public void ReloadPatientPrescriptions(Guid patientGuid)
        {
            // Cleared first, so an unknown Guid leaves an empty list.
            PrescriptionListBox.Items.Clear();
            PatientData patient = FindPatient(patientGuid);
            if (patient == null)
            {
                return;
            }

            foreach (IInteractionSummary interaction in patient.Interactions.Values)
            {
                // Keeps every interaction that is not a download, a performance check or a
                // message, in the order the dictionary gives them.
                if (!(interaction is DeviceDownloadSummary || interaction is PerformanceCheckCodeSummary || interaction is PatientMessageSummary))
                {
                    PrescriptionListBox.Items.Add(new KeyValuePair<string, Guid>(Res(interaction.InteractionType.ToString()), interaction.InteractionGuid));
                }
            }
        }

        public void RestorePatientPrescriptionsInfoText()
        {
            RestoreInfo(PatientSections.Prescriptions);
        }

        public void ReloadPatientHistory(Guid patientGuid)
        {
            _presenter.GetPatientHistory();
        }

        public void RestorePatientHistoryInfoText()
        {
            RestoreInfo(PatientSections.History);
        }

        public void ReloadPatientSettings(Guid patientGuid)
        {
            SettingsData settings = _presenter.GetSettings();
            // Two lines: the data file path and the export folder.
            SettingsLabel.Text = Res("DataFilePath") + ": " + settings.DataFilePath + Environment.NewLine
                + Res("ExportFolder") + ": " + settings.ExportFolder;
        }

        public void RestorePatientSettingsInfoText()
        {
            RestoreInfo(PatientSections.PatientSettings);
        }

        public void SetPatientDetailValues(PatientData data)
        {
            // Recording the patient's Guid makes the next Save update this patient instead of
            // adding one.
            ShowDemographics(data.Guid, data.Demographics);
        }

        public void SetPatientHistory(IList<HistoryGridItem> history)
        {
            // The grid shows only the properties named by its columns; the rest of each item is
            // still read by the click and selection handlers.
            HistoryGrid.DataSource = history;
        }

        #endregion

        #region event listeners

        private void OnPatientListRequested(object sender, EventArgs e)
        {
            RefreshPatientList();
        }

        /// <summary>
        /// Tells the presenter that the shown patient's data changed, and reloads the history.
        /// </summary>
        private void OnPatientDataChanged(object sender, DisplayPatientEventArgs e)
        {
            // The flag is set before the history is reloaded.
            _presenter.PatientDataChanged = true;
            ReloadPatientHistory(e.PatientGuid);
        }

        /// <summary>
        /// Fills the call-out panel with the named patient's name, physician and latest download.
        /// </summary>
        private void OnPatientCallOutDataChanged(object sender, DisplayPatientEventArgs e)
        {
            PatientData patient = FindPatient(e.PatientGuid);
            if (patient == null)
            {
                CallOutLabel.Text = string.Empty;
                return;
            }

            // Max over nullable dates gives null instead of throwing when the patient has no
            // download.
            DateTime? latestDownload = patient.Interactions.Values.OfType<DeviceDownloadSummary>().Max(download => (DateTime?)download.InteractionDate);
            // The stored date is treated as UTC and shifted by this machine's current offset. For
            // example, 23:30 with an offset of +2 hours becomes 01:30 and shows as the next day.
            CallOutLabel.Text = string.Join(Environment.NewLine,
                Res("Name") + ": " + LiteUtilities.FormatName(patient.Demographics.FirstName, patient.Demographics.LastName),
                Res("Physician") + ": " + _presenter.GetPhysicianName(patient.Demographics.PhysicianGuid),
                Res("LatestDownload") + ": " + (latestDownload.HasValue
                    ? Encore.Utilities.Utility.ToLocalTime(latestDownload.Value, LiteUtilities.TimeZoneOffset).ToShortDateString()
                    : string.Empty));
        }

        #endregion

        #region user actions

        /// <summary>
        /// Showing a patient shows its overview.
        /// </summary>
        private void OnPatientSelected(object sender, EventArgs e)
        {
            // After the list is cleared, the selection is null and nothing happens. Switching to
            // Overview first saves the current section's banner before the presenter loads the
            // patient.
            if (PatientListBox.SelectedItem is KeyValuePair<string, Guid> patient)
            {
                SectionListBox.SelectedIndex = 0;
                _presenter.GetPatientDetail(patient.Value);
            }
        }

        private void OnSectionSelected(object sender, EventArgs e)
        {
            if (!(SectionListBox.SelectedItem is KeyValuePair<string, PatientSections> section))
            {
                return;
            }

            // Must come before the switch; afterwards the banner would be saved under the new
            // section.
            _sectionInfo[_currentSection] = Tuple.Create(InfoText, InfoForeColor, InfoBackColor);
            _currentSection = section.Value;
            foreach (Control panel in _sectionPanels.Values)
            {
                // The shared call-out panel is shown for any of its four sections.
                panel.Visible = panel == _sectionPanels[_currentSection];
            }

            _presenter.PatientSectionChanged(_currentSection);
        }

        private void OnSave(object sender, EventArgs e)
        {
            PatientDemographics demographics = ReadDemographics();
            // When the address is refused, the banner turns red and nothing is saved.
            if (!_presenter.IsAddressValid(demographics.Address))
            {
                ShowInfo(Res("InvalidAddress"), false);
                return;
            }

            // An empty Guid adds a patient, and the presenter returns the new Guid through out;
            // any other Guid updates that patient.
            Guid patientGuid = _shownPatientGuid;
            bool saved = patientGuid == Guid.Empty
                ? _presenter.SavePatientDemographics(demographics, out patientGuid)
                : _presenter.UpdatePatientDemographics(demographics, patientGuid);
            if (saved)
            {
                _presenter.PatientListRequest();
                // Reloading the saved patient puts its Guid into the editor, so a second Save
                // updates instead of adding again.
                _presenter.GetPatientDetail(patientGuid);
            }
        }

        private void OnDelete(object sender, EventArgs e)
        {
            // Passes the shown Guid, which is empty for a new patient; only on success is the
            // editor cleared.
            if (_presenter.DeletePatient(_shownPatientGuid))
            {
                ShowDemographics(Guid.Empty, null);
            }
        }

        private void OnExport(object sender, EventArgs e)
        {
            // The name comes from the editor boxes as "Last, First", not from the saved data.
            string fileName = _presenter.CreateSafeFileName(LiteUtilities.FormatName(FirstNameBox.Text, LastNameBox.Text)) + ".json";
            string folder = _presenter.GetSettings().ExportFolder;
            // Creates the folder and any missing parents, and does nothing when it already exists.
            Directory.CreateDirectory(folder);
            string filePath = Path.Combine(folder, fileName);
            ExportResults result = _presenter.ExportPatient(filePath);
            // The result's member name is the resource key, and the file path fills its {0}. Only
            // success turns the banner green.
            ShowInfo(string.Format(Res(result.ToString()), filePath), result == ExportResults.ExportSucceeded);
        }

        private void OnPrescriptionSelected(object sender, EventArgs e)
        {
            if (PrescriptionListBox.SelectedItem is KeyValuePair<string, Guid> prescription)
            {
                ShowInteractionReport(prescription.Value);
            }
        }

        /// <summary>
        /// A click on a row's link: a download's compliance reports (for the From/To dates when
        /// they are chosen) or its deletion, another interaction's report.
        /// </summary>
        internal void OnHistoryCellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Skips header clicks (row -1), text columns, and links with empty text, since an
            // empty text offers no link.
            if (e.RowIndex < 0 || !(HistoryGrid.Columns[e.ColumnIndex] is DataGridViewLinkColumn column)
                || string.IsNullOrEmpty(HistoryGrid[e.ColumnIndex, e.RowIndex].Value as string))
            {
                return;
            }

            HistoryGridItem item = (HistoryGridItem)HistoryGrid.Rows[e.RowIndex].DataBoundItem;
            if (column.DataPropertyName == nameof(HistoryGridItem.Delete))
            {
                _presenter.DeleteDownload(item.InteractionGUID);
            }
            else if (item.InteractionType != InteractionType.ComplianceDownload)
            {
                ShowInteractionReport(item.InteractionGUID);
            }
            else
            {
                // The column decides the report; the detail column is the one left over.
                TherapyReportType reportType = column.DataPropertyName == nameof(HistoryGridItem.SummaryReport) ? TherapyReportType.ComplianceSummary
                    : column.DataPropertyName == nameof(HistoryGridItem.TrendReport) ? TherapyReportType.ComplianceTrend
                    : TherapyReportType.ComplianceDetail;
                ShowReport(UseDatesBox.Checked
                    ? _presenter.GetComplianceDownloadReport(item.InteractionGUID, FromPicker.Value.Date, ToPicker.Value.Date, reportType)
                    : _presenter.GetComplianceDownloadReport(item.InteractionGUID, reportType));
            }
        }

        /// <summary>
        /// Offers the waveform and oximetry days of the selected row.
        /// </summary>
        private void OnHistoryRowSelected(object sender, EventArgs e)
        {
            // With no current row, both lists are requested for the empty Guid.
            WaveformDatesBox.DataSource = _presenter.GetWaveFormDatesForInteraction(SelectedInteractionGuid);
            OximetryDatesBox.DataSource = _presenter.GetOximetryDatesForInteraction(SelectedInteractionGuid);
        }

        private void OnPrint(object sender, EventArgs e)
        {
            PrintAction action = _presenter.PrintReport(_shownReport);
            // The member name of the print action is the resource key; only print shows as
            // success.
            ShowInfo(Res(action.ToString()), action == PrintAction.print);
        }

        #endregion

        /// <summary>
        /// The events are static, so without unsubscribing they would keep this form alive and call
        /// it after disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            EventManager.PatientListRequested -= OnPatientListRequested;
            EventManager.PatientDeleted -= OnPatientListRequested;
            EventManager.PatientDataChanged -= OnPatientDataChanged;
            EventManager.PatientCallOutDataChanged -= OnPatientCallOutDataChanged;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Empty when no row is current or the row is not bound to a HistoryGridItem.
        /// </summary>
        private Guid SelectedInteractionGuid => (HistoryGrid.CurrentRow?.DataBoundItem as HistoryGridItem)?.InteractionGUID ?? Guid.Empty;

        /// <summary>
        /// The day chosen in a date list, else the From date.
        /// </summary>
        private DateTime SelectedDate(ComboBox dates)
        {
            // The selected item is a boxed DateTime, so the pattern fails when nothing is chosen.
            return dates.SelectedItem is DateTime date ? date : FromPicker.Value.Date;
        }

        private void RefreshPatientList()
        {
            // Rebuilt from scratch, which drops the selection; OnPatientSelected ignores the empty
            // selection.
            PatientListBox.Items.Clear();
            foreach (PatientData patient in PatientList.Factory().Patients)
            {
                PatientListBox.Items.Add(new KeyValuePair<string, Guid>(LiteUtilities.FormatName(patient.Demographics.FirstName, patient.Demographics.LastName), patient.Guid));
            }
        }

        private static PatientData FindPatient(Guid patientGuid)
        {
            // Null when the shared list has no such patient.
            return PatientList.Factory().Patients.FirstOrDefault(patient => patient.Guid == patientGuid);
        }

        /// <summary>
        /// Puts the demographics into the editor; none gives an empty editor for a new patient.
        /// </summary>
        private void ShowDemographics(Guid patientGuid, PatientDemographics demographics)
        {
            // Set first, so the editor's Guid matches the values shown even for a new patient.
            _shownPatientGuid = patientGuid;
            // Null gives blank fields with today's birth date, since a DateTimePicker cannot take
            // default(DateTime), which is below its minimum date.
            demographics = demographics ?? new PatientDemographics { DateOfBirth = DateTime.Today };
            FirstNameBox.Text = demographics.FirstName;
            LastNameBox.Text = demographics.LastName;
            DateOfBirthPicker.Value = demographics.DateOfBirth;
            PatientIdBox.Text = demographics.PatientId;
            StreetBox.Text = demographics.Address.Street;
            CityBox.Text = demographics.Address.City;
            StateBox.Text = demographics.Address.State;
            PostalCodeBox.Text = demographics.Address.PostalCode;
            // Matched against the ValueMember, so an unknown value leaves no valid selection.
            CountryBox.SelectedValue = demographics.Address.Country;
            PhysicianBox.SelectedValue = demographics.PhysicianGuid;
        }

        private PatientDemographics ReadDemographics()
        {
            // Only the birth date's calendar date is kept. No physician gives Guid.Empty, and no
            // country gives default(Country), the first member.
            return new PatientDemographics
            {
                FirstName = FirstNameBox.Text,
                LastName = LastNameBox.Text,
                DateOfBirth = DateOfBirthPicker.Value.Date,
                PatientId = PatientIdBox.Text,
                PhysicianGuid = PhysicianBox.SelectedValue is Guid physicianGuid ? physicianGuid : Guid.Empty,
                Address = new AddressData
                {
                    Street = StreetBox.Text,
                    City = CityBox.Text,
                    State = StateBox.Text,
                    PostalCode = PostalCodeBox.Text,
                    Country = CountryBox.SelectedValue is Country country ? country : default(Country)
                }
            };
        }

        private void ShowInteractionReport(Guid interactionGuid)
        {
            SectionReport report = _presenter.GetInteractionReport(interactionGuid);
            if (report == null)
            {
                // The error is shown, and ShowReport(null) below then clears the report box and
                // disables Print.
                ShowInfo(PatientPresenter.Properties.Resources.Error_FailedInteractionReport, false);
            }

            ShowReport(report);
        }

        private void ShowReport(SectionReport report)
        {
            _shownReport = report;
            // The first line is the title, followed by the report's text.
            ReportBox.Text = report == null ? string.Empty : report.Document.Name + Environment.NewLine + report.Document.Text;
            PrintButton.Enabled = report != null;
        }

        private void ShowInfo(string text, bool success)
        {
            InfoText = text;
            InfoForeColor = success ? EncoreBasicColor.SuccessForeColor : EncoreBasicColor.ErrorForeColor;
            InfoBackColor = success ? EncoreBasicColor.SuccessBackColor : EncoreBasicColor.ErrorBackColor;
        }

        private void RestoreInfo(PatientSections section)
        {
            // Leaves the banner unchanged when the section was never left.
            if (_sectionInfo.TryGetValue(section, out Tuple<string, Color, Color> info))
            {
                InfoText = info.Item1;
                InfoForeColor = info.Item2;
                InfoBackColor = info.Item3;
            }
        }

        #region layout

        private void AddHistoryColumns()
        {
            HistoryGrid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = nameof(HistoryGridItem.DownloadDate), HeaderText = Res("DownloadDate"), Width = 130 });
            HistoryGrid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = nameof(HistoryGridItem.TypeDescription), HeaderText = Res("TypeDescription"), Width = 250 });
            // One link column per text property; an empty text in a row shows no link and is
            // ignored by OnHistoryCellClick.
            foreach (string link in new[] { nameof(HistoryGridItem.SummaryReport), nameof(HistoryGridItem.TrendReport), nameof(HistoryGridItem.DetailReport), nameof(HistoryGridItem.Delete) })
            {
                HistoryGrid.Columns.Add(new DataGridViewLinkColumn { DataPropertyName = link, HeaderText = Res(link), Width = 100 });
            }
        }

        private TableLayoutPanel OverviewTable()
        {
            // Two columns, so each AddRow fills one row with a label and its control.
            TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, ColumnCount = 2, Padding = new Padding(8) };
            AddRow(table, "FirstName", FirstNameBox);
            AddRow(table, "LastName", LastNameBox);
            AddRow(table, "DateOfBirth", DateOfBirthPicker);
            AddRow(table, "PatientId", PatientIdBox);
            AddRow(table, "Street", StreetBox);
            AddRow(table, "City", CityBox);
            AddRow(table, "State", StateBox);
            AddRow(table, "PostalCode", PostalCodeBox);
            AddRow(table, "Country", CountryBox);
            AddRow(table, "Physician", PhysicianBox);
            return table;
        }

        private static void AddRow(TableLayoutPanel table, string labelKey, Control control)
        {
            table.Controls.Add(CreateLabel(labelKey));
            table.Controls.Add(control);
        }

        private static Panel CreateSectionPanel(Control content, Control buttons = null)
        {
            // Panels start hidden, and OnSectionSelected shows the current one.
            Panel panel = new Panel { Dock = DockStyle.Fill, Visible = false };
            panel.Controls.Add(content);
            if (buttons != null)
            {
                panel.Controls.Add(buttons);
            }

            return panel;
        }

        private static FlowLayoutPanel CreateButtonRow(params Control[] controls)
        {
            FlowLayoutPanel row = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            row.Controls.AddRange(controls);
            return row;
        }

        private static Button CreateButton(string textKey, EventHandler click)
        {
            Button button = new Button { Text = Res(textKey), AutoSize = true };
            button.Click += click;
            return button;
        }

        private static Label CreateLabel(string textKey)
        {
            return new Label { Text = Res(textKey), AutoSize = true, Anchor = AnchorStyles.Left, Margin = new Padding(3, 8, 3, 3) };
        }

        private static TextBox CreateTextBox()
        {
            return new TextBox { Width = 260 };
        }

        private static ComboBox CreateComboBox(string displayMember, string valueMember)
        {
            // DropDownList limits the choice to the bound items, so SelectedValue is always one of
            // them or null.
            return new ComboBox { Width = 260, DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = displayMember, ValueMember = valueMember };
        }

        private static ComboBox CreateDateBox()
        {
            // With formatting on, the "d" format shows each DateTime item as a short date.
            return new ComboBox { Width = 100, DropDownStyle = ComboBoxStyle.DropDownList, FormattingEnabled = true, FormatString = "d" };
        }

        private static string Res(string key)
        {
            // ResourceManager returns null for an unknown key, which leaves the control's text
            // empty.
            return EncoreBasicResources.GetStringResource(key);
        }

        #endregion
    }
}
