/*
 * Drives a patient-detail view for one selected patient: it loads the patient's data through the
 * patient list factory, turns the patient's interactions into history rows, saves, updates and
 * deletes patients and downloads, builds and prints reports, and exports the patient to a file.
 * The GUID stored by GetPatientDetail is the shared state most other calls depend on, so
 * GetPatientDetail must run before history, section, delete-download, interaction-report or export
 * calls. The compliance, waveform, oximetry and date-list methods instead read whatever patient
 * the list currently holds, which the earlier SetCurrentPatient calls in this class decide. Most
 * operations report their outcome through the view's info text and colors instead of throwing,
 * while PatientSectionChanged uses per-section GUIDs to skip reloading a section already loaded
 * for the same patient.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Obtedex.EncoreBasic.PatientViewInterface;
using GrapeCity.ActiveReports;
using EncorePro.DAL.Interface.DataContainers;
using EncoreLite.DataContainers;
using EncoreLite.DAL;
using EncoreLite.Infrastructure;
using Obtedex.EncoreBasic.Infrastructure.Utilities;
using Encore.Logger;
using EncoreLite.BL;
using Encore.DataContainers;
using System.Reflection;
using Obtedex.EncoreBasic.Infrastructure.SharedResources;
using Obtedex.EncoreBasic.InfrastructureViewInterface;
using Obtedex.EncoreBasic.Infrastructure;
using Obtedex.EncoreBasic.Infrastructure.DataContainers;

namespace Obtedex.EncoreBasic.PatientPresenter
{
    /// <summary>
    /// Holds the view it drives, which is set once in the constructor, together with the GUID of
    /// the last loaded patient and the GUIDs each section was last loaded for.
    /// </summary>
    public class PatientDetailPresenter
    {
        /// <summary>
        /// GUID of the patient loaded by GetPatientDetail with a non-empty argument. It stays
        /// Guid.Empty until then, and a later empty argument leaves it unchanged.
        /// DeleteInteraction, GetPatientHistory, GetInteractionReport, PatientSectionChanged,
        /// DeleteDownload and ExportPatient all act on this value.
        /// </summary>
        private Guid _patientGuid;
        #region members
        private IPatientDetailView _iview;

        /// <summary>
        /// Assigned only in GetPatientDetail from the loaded data, so a failed load keeps the
        /// previous patient's demographics.
        /// </summary>
        private PatientDemographics _demographics;

        /// <summary>
        /// Set through PatientDataChanged by the view's listener of the PatientDataChanged event,
        /// to determine reload or not reload section info
        /// </summary>
        private bool _patientDataChanged;
        /// <summary>
        /// Resource key looked up when a patient message summary says the messages were cleared on
        /// the device.
        /// </summary>
        private const string MessageClearedOnDevice = "InteractionTypeMessagesClearedOnDevice";
        #region properties
        /// <summary>
        /// Demographics
        /// </summary>
        public PatientDemographics Demographics { get => _demographics; set => _demographics = value; }

        /// <summary>
        /// Whether the shown patient's data changed, so that sections reload
        /// </summary>
        public bool PatientDataChanged { get => _patientDataChanged; set => _patientDataChanged = value; }

        #endregion
        #endregion

        #region members
        /// <summary>
        /// Each field records which patient a section was last loaded for and is compared with
        /// _patientGuid in PatientSectionChanged. While no patient is loaded, both values are
        /// Guid.Empty, so they compare equal and nothing reloads. The Settings GUID is also written
        /// by the Profile, Reminders, Therapy and PatientMessages group, so visiting one of them
        /// marks the others as current for that patient.
        /// </summary>
        private Guid _patientGuidOverview = Guid.Empty, _patientGuidPrescriptions = Guid.Empty, _patientGuidHistory = Guid.Empty, _patientGuidProfile = Guid.Empty, _patientGuidSettings = Guid.Empty ;
        #endregion

        public PatientDetailPresenter(IPatientDetailView view)
        {
            // Only the view is stored here; no patient data is loaded until GetPatientDetail is
            // called.
            _iview = view;
        }

        /// <summary>
        /// DeleteInteraction operates on the list's current patient, so _patientGuid is selected
        /// first. Any exception from the lookup or the delete propagates to DeleteDownload, which
        /// reports it.
        /// </summary>
        private void DeleteInteraction(Guid interactionGUID)
        {
            PatientList list = PatientList.Factory();
            list.SetCurrentPatient(_patientGuid);
            list.CurrentPatient.DeleteInteraction(interactionGUID);
        }

        /// <summary>
        /// Adds the provided interactions into the provided
        /// history.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="history"></param>
        /// <param name="dictionary"></param>
        private void AddInteractionsToList<T>(IList<HistoryGridItem> history, IDictionary<Guid, T> dictionary)
        {
            // Keys are ignored, and each value becomes one row appended after whatever the list
            // already holds, in the dictionary's enumeration order. An empty dictionary leaves the
            // list unchanged.
            foreach (KeyValuePair<Guid, T> interaction in dictionary)
            {
                history.Add(this.ConvertToHistoryGridItem(interaction.Value));
            }
        }

        /// <summary>
        /// Converts the provided interaction Type to
        /// a HistoryGridItem.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="interaction"></param>
        /// <returns></returns>
        private HistoryGridItem ConvertToHistoryGridItem<T>(T interaction)
        {
            // The runtime type is tested against each summary type in order, and the first match
            // fills the row. A value matching none of them comes back as a blank HistoryGridItem,
            // so it still appears as a row.
            HistoryGridItem item = new HistoryGridItem();
            // Only downloads get trend, detail and delete texts, therapy dates and
            // waveform/oximetry flags. Every other branch sets trend, detail and delete to empty
            // strings.
            if (interaction is DeviceDownloadSummary download)
            {
                // The raw therapy dates are converted once and used both in the description text
                // and in the row's therapy date fields.
                DateTime therapyStartDate = EncoreLite.Infrastructure.Utilities.ToTherapyDate(download.RawTherapyStartDate);
                DateTime therapyEndDate = EncoreLite.Infrastructure.Utilities.ToTherapyDate(download.RawTherapyEndDate);

                // The interaction date is shifted to local time with the configured time zone
                // offset. Every branch does the same with its own date field.
                item.DownloadDate = Encore.Utilities.Utility.ToLocalTime(download.InteractionDate, EncoreLite.Infrastructure.Utilities.TimeZoneOffset);
                item.InteractionType = download.InteractionType;
                item.Description = string.Format(Properties.Resources.TherapyDownloadDescriptionWithoutSuspect, therapyStartDate.ToShortDateString(), therapyEndDate.ToShortDateString());
                // Description must be set before this line, because the type description embeds it
                // through the format resource.
                item.TypeDescription = string.Format(Properties.Resources.InteractionTypeDescription, Properties.Resources.InteractionTypeComplianceDownload, item.Description);
                item.SummaryReport = Properties.Resources.ReportTextComplianceSummary;
                item.TrendReport = Properties.Resources.ReportTextComplianceTrend;
                item.DetailReport = Properties.Resources.ReportTextComplianceDetail;
                item.InteractionGUID = download.InteractionGuid;
                item.HasWaveFormData = download.HasWaveformData;
                item.HasOximetryData = download.HasOximetryData;
                item.TherapyStartDate = therapyStartDate;
                item.TherapyEndDate = therapyEndDate;
                item.Delete = Properties.Resources.DeleteText;
            }
            else if (interaction is HumidifierRxSummary humRx)
            {
                // Prescription rows take their date from DateIssued instead of the interaction
                // date.
                item.DownloadDate = Encore.Utilities.Utility.ToLocalTime(humRx.DateIssued, EncoreLite.Infrastructure.Utilities.TimeZoneOffset);
                item.InteractionType = humRx.InteractionType;
                item.TrendReport = string.Empty;
                item.DetailReport = string.Empty;
                item.SummaryReport = Properties.Resources.ReportTextNonCompliance;
                item.InteractionGUID = humRx.InteractionGuid;
                item.Delete = string.Empty;
                item.TypeDescription = Properties.Resources.InteractionTypeHumidifierPrescription;
            }
            else if (interaction is AccessoryRxSummary otherRx)
            {
                item.DownloadDate = Encore.Utilities.Utility.ToLocalTime(otherRx.DateIssued, EncoreLite.Infrastructure.Utilities.TimeZoneOffset);
                item.InteractionType = otherRx.InteractionType;
                item.TrendReport = string.Empty;
                item.DetailReport = string.Empty;
                item.SummaryReport = Properties.Resources.ReportTextNonCompliance;
                item.InteractionGUID = otherRx.InteractionGuid;
                item.Delete = string.Empty;
                item.TypeDescription = Properties.Resources.InteractionTypeOtherAccessoryPrescription;
            }
            else if (interaction is MaskRxSummary maskRx)
            {
                item.DownloadDate = Encore.Utilities.Utility.ToLocalTime(maskRx.DateIssued, EncoreLite.Infrastructure.Utilities.TimeZoneOffset);
                item.InteractionType = maskRx.InteractionType;
                item.TrendReport = string.Empty;
                item.DetailReport = string.Empty;
                item.SummaryReport = Properties.Resources.ReportTextNonCompliance;
                item.InteractionGUID = maskRx.InteractionGuid;
                item.Delete = string.Empty;
                item.TypeDescription = Properties.Resources.InteractionTypeMaskPrescription;
            }
            else if (interaction is DeviceRxSummary deviceRx)
            {
                item.DownloadDate = Encore.Utilities.Utility.ToLocalTime(deviceRx.DateIssued, EncoreLite.Infrastructure.Utilities.TimeZoneOffset);
                item.InteractionType = deviceRx.InteractionType;
                item.TrendReport = string.Empty;
                item.DetailReport = string.Empty;
                item.SummaryReport = Properties.Resources.ReportTextNonCompliance;
                item.InteractionGUID = deviceRx.InteractionGuid;
                item.Delete = string.Empty;

                // A prescription that is not valid is labelled as corrupted and loses its summary
                // report text. Only a valid one is labelled by its prescription type.
                if (deviceRx.IsValid == false)
                {
                    item.TypeDescription = Properties.Resources.PrescriptionTypeCorrupted;
                    item.SummaryReport = string.Empty;
                }
                else
                {
                    switch (deviceRx.PrescriptionType)
                    {
                        case PrescriptionTypes.Invalid:
                            item.TypeDescription = Properties.Resources.PrescriptionTypeInvalid;
                            break;
                        case PrescriptionTypes.Reference:
                            item.TypeDescription = Properties.Resources.PrescriptionTypeReference;
                            break;
                        case PrescriptionTypes.SmartCard:
                            item.TypeDescription = Properties.Resources.PrescriptionTypeSmartCard;
                            break;
                        case PrescriptionTypes.Modem:
                            item.TypeDescription = Properties.Resources.PrescriptionTypeModem;
                            break;
                        case PrescriptionTypes.PendingModem:
                            item.TypeDescription = Properties.Resources.PrescriptionTypePendingModem;
                            break;
                        case PrescriptionTypes.SDCard:
                            item.TypeDescription = Properties.Resources.PrescriptionTypeSDCard;
                            break;
                        // An unlisted prescription type leaves TypeDescription at whatever value
                        // HistoryGridItem starts with.
                        default:
                            // Nothing to do 
                            break;
                    }
                }
            }
            else if (interaction is PerformanceCheckCodeSummary perfCheckCode)
            {
                // Performance check code rows are dated by CreatedTime.
                item.DownloadDate = Encore.Utilities.Utility.ToLocalTime(perfCheckCode.CreatedTime, EncoreLite.Infrastructure.Utilities.TimeZoneOffset);
                item.InteractionType = perfCheckCode.InteractionType;
                item.TrendReport = string.Empty;
                item.DetailReport = string.Empty;
                item.SummaryReport = Properties.Resources.ReportTextNonCompliance;
                item.InteractionGUID = perfCheckCode.InteractionGuid;
                item.Delete = string.Empty;
                item.TypeDescription = Properties.Resources.PerformanceCodeCheck;
            }
            else if (interaction is PatientMessageSummary patientMessageSummary)
            {
                item.DownloadDate = Encore.Utilities.Utility.ToLocalTime(patientMessageSummary.InteractionDate, EncoreLite.Infrastructure.Utilities.TimeZoneOffset);
                item.InteractionType = patientMessageSummary.InteractionType;
                item.TrendReport = string.Empty;
                item.DetailReport = string.Empty;
                item.SummaryReport = Properties.Resources.ReportTextNonCompliance;
                item.InteractionGUID = patientMessageSummary.InteractionGuid;
                item.Delete = string.Empty;
                // When messages were cleared on the device, a fixed resource text is used and the
                // delivery status is not shown.
                if (patientMessageSummary.IsMessagesClearedOnDevice)
                {
                    item.TypeDescription = Obtedex.EncoreBasic.Infrastructure.SharedResources.EncoreBasicResources.GetStringResource(MessageClearedOnDevice);
                }
                else
                {
                    // The resource key is "InteractionType" followed by the interaction type's
                    // enum name. Its format placeholder is filled with the resource whose key is
                    // the delivery status's enum name, so both enum names need matching entries in
                    // the shared resources.
                    item.TypeDescription = string.Format(EncoreBasicResources.GetStringResource("InteractionType" + patientMessageSummary.InteractionType.ToString()), EncoreBasicResources.GetStringResource(patientMessageSummary.DeliveryStatus.ToString()));
                }
            }

            return item;
        }

        /// <summary>
        /// Make sure file name do not contains accented letters or special characters(invalid file name characters)
        /// </summary>
        /// <param name="initialFileName"></param>
        /// <returns></returns>
        public string CreateSafeFileName(string initialFileName)
        {
            // Empty input throws ArgumentNullException here, the same as null.
            if (string.IsNullOrEmpty(initialFileName))
            {
                throw new System.ArgumentNullException("initialFileName", "The argument 'initialFileName' cannot be empty.");
            }

            // Fallback name returned when cleaning leaves nothing or an exception occurs.
            string safeFileName = "EncoreBasicPatientExport";
            string cleanedUpFileName = string.Empty;
            try
            {
                // Each of these nine characters becomes a space before the result is trimmed; for
                // example "Doe, J: 01/02" becomes "Doe, J  01 02". No other characters are
                // changed, so accented letters pass through as they are.
                cleanedUpFileName = initialFileName.Replace('\\', ' ');
                cleanedUpFileName = cleanedUpFileName.Replace('/', ' ');
                cleanedUpFileName = cleanedUpFileName.Replace(':', ' ');
                cleanedUpFileName = cleanedUpFileName.Replace('*', ' ');
                cleanedUpFileName = cleanedUpFileName.Replace('?', ' ');
                cleanedUpFileName = cleanedUpFileName.Replace('\"', ' ');
                cleanedUpFileName = cleanedUpFileName.Replace('<', ' ');
                cleanedUpFileName = cleanedUpFileName.Replace('>', ' ');
                cleanedUpFileName = cleanedUpFileName.Replace('|', ' ');
                cleanedUpFileName = cleanedUpFileName.Trim();
                // Input made only of replaced characters and spaces, such as "???", trims to empty
                // and gets the fallback name.
                if (string.IsNullOrEmpty(cleanedUpFileName))
                {
                    cleanedUpFileName = safeFileName;
                }

            }
            catch
            {
                // Any exception during cleanup also yields the fallback name instead of
                // propagating.
                cleanedUpFileName = safeFileName;
            }

            return cleanedUpFileName;
        }
        /// <summary>
        /// Raise this event when patient user has navigated thru different sections
        /// of patient over view.
        /// Initilize and pass current patiend GUID to subscribed functions.
        /// </summary>
        /// <param name="newSection">Newly Selected Sections</param>
        public void PatientSectionChanged(PatientSections newSection)
        {
            // The info banner is cleared on every section change, so a message from the previous
            // section does not carry over.
            _iview.InfoText = string.Empty;
            _iview.InfoBackColor = EncoreBasicColor.TransparentColor;
            _iview.InfoForeColor = EncoreBasicColor.TransparentColor;

            switch (newSection)
            {
                // The overview is restored on every visit, with no patient or data-changed check.
                case PatientSections.Overview:
                    //Load And restore about patients overview
                    _iview.RestoreOverviewInfo();
                    break;
                // The prescriptions section reloads when it was last loaded for another patient or
                // when PatientDataChanged is set. Only the data-changed reload also restores the
                // info text, and if nothing changed the info text alone is restored.
                case PatientSections.Prescriptions:
                    //Load And restore about patients prescription
                    if (_patientGuidPrescriptions != _patientGuid)
                    {
                        _patientGuidPrescriptions = _patientGuid;
                        _iview.ReloadPatientPrescriptions(_patientGuid);
                    }
                    else
                    {
                        // While PatientDataChanged is true, every visit to the section reloads it.
                        // Nothing in this method clears the flag.
                        if (_patientDataChanged)
                        {
                            _patientGuidPrescriptions = _patientGuid;
                            _iview.ReloadPatientPrescriptions(_patientGuid);
                            _iview.RestorePatientPrescriptionsInfoText();
                        }
                        else
                        {
                            _iview.RestorePatientPrescriptionsInfoText();
                        }
                    }

                    break;
                // The history section reloads on a patient change or a data change, and its info
                // text is restored on both paths.
                case PatientSections.History:
                    //Load And restore about history
                    if (((_patientGuidHistory != _patientGuid) || _patientDataChanged))
                    {
                        _patientGuidHistory = _patientGuid;
                        _iview.ReloadPatientHistory(_patientGuid);
                        _iview.RestorePatientHistoryInfoText();
                    }
                    else
                    {
                        _iview.RestorePatientHistoryInfoText();
                    }

                    break;
                // After a settings reload the info text is not restored. It is restored only when
                // the section is already current.
                case PatientSections.PatientSettings:
                    //Load And restore about Setting
                    if (((_patientGuidSettings != _patientGuid) || _patientDataChanged))
                    {
                        _patientGuidSettings = _patientGuid;
                        _iview.ReloadPatientSettings(_patientGuid);
                    }
                    else
                    {
                        _iview.RestorePatientSettingsInfoText();
                    }

                    break;
                // These four sections make no direct view call; they raise the call-out
                // data-changed event instead. Because they share the Settings GUID, visiting
                // Settings for patient A and then Profile for A with no data change raises
                // nothing.
                case PatientSections.Profile:
                case PatientSections.Reminders:
                case PatientSections.Therapy:
                case PatientSections.PatientMessages:
                    // The event carries _patientGuid and is raised with this presenter as the
                    // sender.
                    if (((_patientGuidSettings != _patientGuid) || _patientDataChanged))
                    {
                        _patientGuidSettings = _patientGuid;
                        EventManager.RaisePatientCallOutDataChanged(this, new DisplayPatientEventArgs(_patientGuid));
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Retrieves the patient's details so that they are displayed
        /// to the user on this view.
        /// <param name="patientGUID">the PatientGUID for which we are to retrieve details</param>
        /// </summary>
        public void GetPatientDetail(Guid patientGUID)
        {
            // The wait cursor is set on the first open form and is reset to the default at the end
            // of this method.
            Application.OpenForms[0].Cursor = Cursors.WaitCursor;

            // An empty GUID only clears the list's current patient. _patientGuid, the demographics
            // and the view stay as they were.
            if (patientGUID.Equals(Guid.Empty))
            {
                //If there is no patient set the current patient to null.
                PatientList.Factory().SetCurrentPatient(Guid.Empty);
            }
            else
            {
                // _patientGuid is stored before the load, so it holds the new value even if the
                // load fails.
                _patientGuid = patientGUID;
                // A fresh PatientData is used so that the view still receives an object when the
                // load below fails.
                PatientData data = new PatientData();
                try
                {
                    PatientList list = PatientList.Factory();
                    list.SetCurrentPatient(_patientGuid);
                    data = list.CurrentPatient.Data;
                    _demographics = data.Demographics;
                }
                catch (Exception ex)
                {
                    // A failed load is logged and shown as an error banner, and the method still
                    // goes on to push data to the view.
                    Log.LogError(Properties.Resources.GetPatientDetails_Error + ": " + ex.Message, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                    _iview.InfoText = Properties.Resources.GetPatientDetails_Error;
                    _iview.InfoForeColor = EncoreBasicColor.ErrorForeColor;
                    _iview.InfoBackColor = EncoreBasicColor.ErrorBackColor;
                }

                // After a failure the view gets the fresh PatientData, and the prescriptions
                // reload uses that object's Guid instead of patientGUID.
                _iview.SetPatientDetailValues(data);

                _iview.ReloadPatientPrescriptions(data.Guid);
            }
            Application.OpenForms[0].Cursor = Cursors.Default;
        }

        /// <summary>
        /// Retrieves the physician name based on the provided 
        /// physician GUID.
        /// </summary>
        /// <param name="physicianGuid">The GUID of the physician</param>
        /// <returns>A name as a formatted string.</returns>
        public string GetPhysicianName(Guid physicianGuid)
        {
            string result = string.Empty;

            // TryGetValue leaves physician null for a GUID not in the list, so an unknown
            // physician yields an empty string.
            PhysicianList list = PhysicianList.Factory();
            PhysicianData physician;
            list.Physicians.TryGetValue(physicianGuid, out physician);
            if (physician != null)
            {
                result = EncoreLite.Infrastructure.Utilities.FormatName(physician.FirstName, physician.LastName);
            }

            return result;
        }

        
        /// <summary>
        /// Retrieves the current patient's history from the DataAccessLayer
        /// and display the result on the view.
        /// </summary>
        public void GetPatientHistory()
        {
            // A new list is built on each call, so rows from earlier calls are never kept.
            IList<HistoryGridItem> resultList = new List<HistoryGridItem>();

            PatientData data = new PatientData();
            try
            {
                PatientList list = PatientList.Factory();
                list.SetCurrentPatient(_patientGuid);
                data = list.CurrentPatient.Data;
                // T is IInteractionSummary, so ConvertToHistoryGridItem chooses each row's branch
                // by the summary's runtime type. If an exception occurs partway through, the rows
                // already added are still sent to the view.
                AddInteractionsToList<IInteractionSummary>(resultList, data.Interactions);
            }
            catch (Exception ex)
            {
                Log.LogError(Properties.Resources.GetPatientDetails_Error + ": " + ex.Message, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                _iview.InfoText = Properties.Resources.GetPatientDetails_Error;
                _iview.InfoForeColor = EncoreBasicColor.ErrorForeColor;
                _iview.InfoBackColor = EncoreBasicColor.ErrorBackColor;
            }

            // The view receives the list even after a failure, so it may be empty or partial.
            _iview.SetPatientHistory(resultList);
        }
        /// <summary>
        /// This method raises an event stating that we 
        /// want a new list of patients.
        /// </summary>
        public void PatientListRequest()
        {
            // The view, not this presenter, is passed as the event's sender.
            EventManager.RaisePatientListRequested(_iview);
        }

        /// <summary>
        /// Builds name-to-GUID pairs from every physician in the list, in the dictionary's
        /// enumeration order.
        /// </summary>
        public void PopulatePhysicianList()
        {
            IList<KeyValuePair<string, Guid>> physicianNameWithGuid = new List<KeyValuePair<string, Guid>>();
            PhysicianList list = PhysicianList.Factory();
            foreach (KeyValuePair<Guid, PhysicianData> phy in list.Physicians)
            {
                physicianNameWithGuid.Add(new KeyValuePair<string, Guid>(EncoreLite.Infrastructure.Utilities.FormatName(phy.Value.FirstName, phy.Value.LastName), phy.Key));
            }
            // A single-space entry mapped to Guid.Empty is appended last, which gives the view a
            // choice of no physician.
            physicianNameWithGuid.Add(new KeyValuePair<string, Guid>(" ", Guid.Empty));
            _iview.PhysicianList = physicianNameWithGuid;
        }

        /// <summary>
        /// Populates the countries list box with a list of countries
        /// not dependent on the current record.
        /// </summary>
        public void PopulateCountryList()
        {
            // The country choices come from the Country enum and do not depend on the loaded
            // patient.
            _iview.CountryList = ViewUtilities.PopulateListFromEnum(typeof(Country));
        }

        /// <summary>
        /// Update values of an existing patient
        /// </summary>
        /// <param name="patientGUID"></param>
        public bool UpdatePatientDemographics(PatientDemographics demographics, Guid patientGUID)
        {
            try
            {
                // On success the view shows a success banner and true is returned. Any exception
                // is logged and shown as an error banner, and false is returned. Unlike
                // DeletePatient, no event is raised.
                PatientList.Factory().UpdatePatient(demographics, patientGUID);
                _iview.InfoText = Properties.Resources.PatientUpdateSuccess;
                _iview.InfoForeColor = EncoreBasicColor.SuccessForeColor;
                _iview.InfoBackColor = EncoreBasicColor.SuccessBackColor;
            }
            catch (Exception ex)
            {
                Log.LogError(Properties.Resources.UpdateErrorPatient_Unknown + ": " + ex.Message, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                _iview.InfoText = Properties.Resources.UpdateErrorPatient_Unknown;
                _iview.InfoForeColor = EncoreBasicColor.ErrorForeColor;
                _iview.InfoBackColor = EncoreBasicColor.ErrorBackColor;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Save values of new patient
        /// </summary>
        /// <param name="patientGUID"></param>
        public bool SavePatientDemographics(PatientDemographics demographics, out Guid patientGUID)
        {
            // The GUID is generated before the save, so the out parameter is assigned on both
            // paths. It refers to a stored patient only when true is returned.
            patientGUID = Guid.NewGuid();
            try
            {

                PatientList.Factory().AddPatient(demographics, patientGUID);
                _iview.InfoText = Properties.Resources.PatientSaveSuccess;
                _iview.InfoForeColor = EncoreBasicColor.SuccessForeColor;
                _iview.InfoBackColor = EncoreBasicColor.SuccessBackColor;
            }
            catch (Exception ex)
            {
                Log.LogError(Properties.Resources.UpdateErrorPatient_Unknown + ": " + ex.Message, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                _iview.InfoText = Properties.Resources.UpdateErrorPatient_Unknown;
                _iview.InfoForeColor = EncoreBasicColor.ErrorForeColor;
                _iview.InfoBackColor = EncoreBasicColor.ErrorBackColor;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Delete values of  patient
        /// </summary>
        /// <param name="patientGUID"></param>
        /// <returns>success status</returns>
        public bool DeletePatient(Guid patientGUID)
        {
            try
            {
                PatientList.Factory().DeletePatient(patientGUID);
                _iview.InfoText = Properties.Resources.PatientDeleteSuccess;
                _iview.InfoForeColor = EncoreBasicColor.SuccessForeColor;
                _iview.InfoBackColor = EncoreBasicColor.SuccessBackColor;
                // The deleted event is raised only after DeletePatient and the success banner
                // complete.
                EventManager.RaisePatientDeleted(_iview);
            }
            catch (Exception ex)
            {
                Log.LogError(Properties.Resources.DeleteErrorPatient_Unknown + ": " + ex.Message, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                _iview.InfoText = Properties.Resources.DeleteErrorPatient_Unknown;
                _iview.InfoForeColor = EncoreBasicColor.ErrorForeColor;
                _iview.InfoBackColor = EncoreBasicColor.ErrorBackColor;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Deletes the provided download from the patient.
        /// </summary>
        /// <param name="downloadGUID">The guid that represents the download interaction to be deleted.</param>
        public void DeleteDownload(Guid downloadGUID)
        {
            try
            {
                // The delete acts on _patientGuid, so the download must belong to the patient last
                // loaded by GetPatientDetail.
                DeleteInteraction(downloadGUID);

                _iview.InfoText = Properties.Resources.DownloadDeleteSuccess;
                _iview.InfoForeColor = EncoreBasicColor.SuccessForeColor;
                _iview.InfoBackColor = EncoreBasicColor.SuccessBackColor;

                // After a successful delete, listeners are told the patient's data changed, with
                // the view as sender, and a call-out data-changed event is raised with this
                // presenter as sender.
                EventManager.RaisePatientDataChanged(_iview, new DisplayPatientEventArgs(_patientGuid));
                EventManager.RaisePatientCallOutDataChanged(this, new DisplayPatientEventArgs(_patientGuid));
            }
            catch (Exception ex)
            {
                Log.LogError(Properties.Resources.DeleteErrorDownload_Unknown + ": " + ex.Message, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                _iview.InfoText = Properties.Resources.DeleteErrorDownload_Unknown;
                _iview.InfoForeColor = EncoreBasicColor.ErrorForeColor;
                _iview.InfoBackColor = EncoreBasicColor.ErrorBackColor;
            }
        }

        /// <summary>
        /// Make sure its valid.
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public bool IsAddressValid(AddressData address)
        {
            // The check is delegated to PresenterUtilities.IsValidAddress, and its result is
            // returned as is.
            return PresenterUtilities.IsValidAddress(address);
        }


        
        /// <summary>
        /// Gets the compliance report representation for the provided download and start/end dates.
        /// </summary>
        /// <param name="downloadGUID">The download guid.</param>
        /// <param name="selectedStartDate">The start date to report on.</param>
        /// <param name="selectedEndDate">The end date to report on.</param>
        /// <returns>A section report.</returns>
        public SectionReport GetComplianceDownloadReport(Guid downloadGUID, DateTime selectedStartDate, DateTime selectedEndDate, TherapyReportType reportType)
        {
            SectionReport report = null;
            bool errorOccurred = false;
            try
            {
                // This uses the list's current patient as it stands, set by an earlier
                // SetCurrentPatient. A null current patient throws here and ends in the catch.
                Patient patient = PatientList.Factory().CurrentPatient;
                // An interaction that is not a download leaves report null, which the finally
                // block treats as an error.
                if (patient.GetInteractionManager(downloadGUID) is DownloadInteraction download)
                {
                    report = InteractionsFacade.GetTherapyReport(download, reportType, selectedStartDate, selectedEndDate);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex.Message, MethodBase.GetCurrentMethod().DeclaringType);
                _iview.InfoText = Obtedex.EncoreBasic.PatientPresenter.Properties.Resources.Error_FailedComplianceReport;
                errorOccurred = true;
            }
            finally
            {
                // A null report always ends with the error text, so a caller that gets null also
                // sees the failure message. Unlike the overload without dates, success leaves the
                // banner text and colors unchanged.
                if (report == null)
                {
                    errorOccurred = true;
                    _iview.InfoText = Obtedex.EncoreBasic.PatientPresenter.Properties.Resources.Error_FailedComplianceReport;
                }

                if (errorOccurred)
                {
                    _iview.InfoForeColor = EncoreBasicColor.ErrorForeColor;
                    _iview.InfoBackColor = EncoreBasicColor.ErrorBackColor;
                }

            }

            return report;
        }

        /// <summary>
        /// Gets the report for a specific interaction.
        /// </summary>
        /// <param name="interactionGuid">The interaction guid of the prescription to get the report for.</param>
        /// <returns>A section report.</returns>
        public SectionReport GetInteractionReport(Guid interactionGuid)
        {
            SectionReport report = null;

            PatientList list = PatientList.Factory();
            list.SetCurrentPatient(_patientGuid);
            Patient currentPatient = list.CurrentPatient;
            if (currentPatient != null)
            {
                // The shared CurrentIdentifier.InteractionGuid is set before the manager lookup,
                // so it changes even when no manager is found.
                CurrentIdentifier.InteractionGuid = interactionGuid;
               // Nothing here catches exceptions, and the banner is not touched. A missing patient
               // or manager simply returns null.
               IInteractionManager manager = currentPatient.GetInteractionManager(interactionGuid);
                if(manager != null)
                {
                    report = InteractionsFacade.GetInteractionReport(manager);
                }

            }

            return report;
        }

        /// <summary>
        /// Gets the compliance report representation for the provided download.
        /// </summary>
        /// <param name="downloadGUID">The download guid.</param>
        /// <returns>A section report.</returns>
        public SectionReport GetComplianceDownloadReport(Guid downloadGUID, TherapyReportType reportType)
        {
            SectionReport report = null;
            bool errorOccurred = false;
            try
            {
                Patient patient = PatientList.Factory().CurrentPatient;
                if (patient.GetInteractionManager(downloadGUID) is DownloadInteraction download)
                {
                    // The shared CurrentIdentifier is set from the download's own interaction data
                    // before the report is built.
                    EncoreLite.DAL.CurrentIdentifier.InteractionGuid = download.InteractionData.InteractionGUID;
                    report = InteractionsFacade.GetTherapyReport(download, reportType);
                }
                // On a successful build the banner text is cleared, and the finally block makes
                // its colors transparent.
                _iview.InfoText = string.Empty;
            }
            catch (Exception ex)
            {
                Log.LogError(ex.Message, MethodBase.GetCurrentMethod().DeclaringType);
                _iview.InfoText = Obtedex.EncoreBasic.PatientPresenter.Properties.Resources.Error_FailedComplianceReport;
                errorOccurred = true;
            }
            finally
            {
                // A null report, whether from a non-download interaction or an exception, sets the
                // failure text and error colors.
                if (report == null)
                {
                    errorOccurred = true;
                    _iview.InfoText = Obtedex.EncoreBasic.PatientPresenter.Properties.Resources.Error_FailedComplianceReport;
                }

                if (errorOccurred)
                {
                    _iview.InfoForeColor = EncoreBasicColor.ErrorForeColor;
                    _iview.InfoBackColor = EncoreBasicColor.ErrorBackColor;
                }
                else
                {
                    _iview.InfoForeColor = EncoreBasicColor.TransparentColor;
                    _iview.InfoBackColor = EncoreBasicColor.TransparentColor;
                }

            }

            return report;
        }

        /// <summary>
        /// The starts date will be the same as the end date, so a single day.
        /// </summary>
        /// <param name="downloadGUID"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        public SectionReport GetWaveFormReport(Guid downloadGUID, DateTime date)
        {
            SectionReport report = null;

            bool errorOccurred = false;
            try
            {
                Patient patient = PatientList.Factory().CurrentPatient;
                // The as cast yields null for a non-download interaction, which leaves report null
                // and produces the error banner.
                DownloadInteraction download = patient.GetInteractionManager(downloadGUID) as DownloadInteraction;

                if (download != null)
                {
                    // The same date is passed as start and end, so a date of 5 March gives a
                    // report covering only 5 March.
                    report = InteractionsFacade.GetTherapyReport(download, TherapyReportType.Waveforms, date, date);
                }
                _iview.InfoText = string.Empty;
            }
            catch (Exception ex)
            {
                Log.LogError(ex.Message, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                // Failures use the waveform-specific error text, both here and in the finally
                // block.
                _iview.InfoText = Properties.Resources.Error_FailedWaveFormReport;
                errorOccurred = true;
            }
            finally
            {
                if (report == null)
                {
                    errorOccurred = true;
                    _iview.InfoText = Properties.Resources.Error_FailedWaveFormReport;
                }

                if (errorOccurred)
                {
                    _iview.InfoForeColor = EncoreBasicColor.ErrorForeColor;
                    _iview.InfoBackColor = EncoreBasicColor.ErrorBackColor;
                }
                else
                {
                    _iview.InfoForeColor = EncoreBasicColor.TransparentColor;
                    _iview.InfoBackColor = EncoreBasicColor.TransparentColor;
                }
            }

            return report;
        }

        /// <summary>
        /// Gets the oximetry report representation.
        /// </summary>
        /// <param name="downloadGuid">The download GUID.</param>
        /// <param name="date">The date of the oximetry data.</param>
        /// <returns>A section report</returns>
        public SectionReport GetOximetryReport(Guid downloadGuid, DateTime date)
        {
            SectionReport report = null;

            bool errorOccurred = false;
            try
            {
                Patient patient = PatientList.Factory().CurrentPatient;
                DownloadInteraction download = patient.GetInteractionManager(downloadGuid) as DownloadInteraction;

                if (download != null)
                {
                    // As with waveforms, start and end are the same date, so the report covers a
                    // single day.
                    report = InteractionsFacade.GetTherapyReport(download, TherapyReportType.Oximetry, date, date);
                }
                _iview.InfoText = string.Empty;
            }
            catch (Exception ex)
            {
                Log.LogError(ex.Message, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                // Oximetry failures use the general show-report error text, not a report-specific
                // one.
                _iview.InfoText = Properties.Resources.Error_ShowReport;
                errorOccurred = true;
            }
            finally
            {
                if (report == null)
                {
                    errorOccurred = true;
                    _iview.InfoText = Properties.Resources.Error_ShowReport;
                }

                if (errorOccurred)
                {
                    _iview.InfoForeColor = EncoreBasicColor.ErrorForeColor;
                    _iview.InfoBackColor = EncoreBasicColor.ErrorBackColor;
                }
                else
                {
                    _iview.InfoForeColor = EncoreBasicColor.TransparentColor;
                    _iview.InfoBackColor = EncoreBasicColor.TransparentColor;
                }
            }
            return report;
        }

        /// <summary>
        /// Return the list of dates for which we have wavefor data for the given download.
        /// </summary>
        /// <param name="interactionGuid">interaction guid</param>
        /// <returns>List of DateTime</returns>
        public IList<DateTime> GetWaveFormDatesForInteraction(Guid interactionGuid)
        {
            // Without a current patient, or for a non-download interaction, a new empty list is
            // returned. Nothing here catches exceptions from the lookup or the facade.
            Patient currentPatient = PatientList.Factory().CurrentPatient;
            if (currentPatient != null)
            {
                DownloadInteraction download = currentPatient.GetInteractionManager(interactionGuid) as DownloadInteraction;
                if (download != null)
                {
                    return InteractionsFacade.GetWaveFormDates(download);
                }
            }
            return new List<DateTime>();
        }

        /// <summary>
        /// Return the list of dates for which we have oximetry data for the given download.
        /// </summary>
        /// <param name="interactionGuid">interaction guid</param>
        /// <returns>List of DateTime</returns>
        public IList<DateTime> GetOximetryDatesForInteraction(Guid interactionGuid)
        {
            // This follows the same rules as the waveform dates: a missing patient or a
            // non-download interaction gives a new empty list.
            Patient currentPatient = PatientList.Factory().CurrentPatient;
            if (currentPatient != null)
            {
                DownloadInteraction download = currentPatient.GetInteractionManager(interactionGuid) as DownloadInteraction;
                if (download != null)
                {
                    return InteractionsFacade.GetOximetryDates(download);
                }
            }
            return new List<DateTime>();
        }


        /// <summary>
        /// need to export patient demographic and interactions
        /// So here will call DataAccaess to export 
        /// interactions and patient demographic
        /// </summary>
        public ExportResults ExportPatient(string filePath)
        {
            // by default, we will set this return result to a failure state.
            ExportResults results = ExportResults.ExportFailed;

            // Creating the exporter, including parsing the clinician GUID resource, and the save
            // both run inside this try. Any exception yields ExportFailed, and on that path the
            // file at filePath is not deleted.
            try
            {
                // This is hard-coded because we are not sure how to obtain the Logged-in Clinician's Guid or name at this level.
                PatientExport patientExporter = new PatientExport(new Guid(Properties.Resources.Clinician_GUID), Properties.Resources.Clinician_FirstName,
                    Properties.Resources.Clinician_LastName);

                // export patient to file path.
                results = patientExporter.SavePatientExport(filePath, _patientGuid);

                // A reported failure deletes any partial file at filePath. An error during that
                // deletion is logged at debug level and swallowed, so the caller still gets
                // ExportFailed.
                if (results == ExportResults.ExportFailed)
                {
                    // cleanup the temporary directory to save space by deleting the export because the export contents did not complete.
                    try
                    {
                        if (System.IO.File.Exists(filePath))
                        {
                            System.IO.File.Delete(filePath);
                        }
                    }
                    catch (Exception fileIOException)
                    {
                        Log.LogDebug("An error occurred while Deleting Incomplete File: " + filePath, fileIOException, MethodBase.GetCurrentMethod().DeclaringType);

                        // Don't propogate this exception because an incomplete file is a not critical error
                    }
                    return ExportResults.ExportFailed;
                }
            }
            catch
            {
                //Log is in the SavePatientExport
                results = ExportResults.ExportFailed;
            }

            // Results other than ExportFailed from SavePatientExport are returned unchanged.
            return results;

        }
        /// <summary>
        /// Printing Report
        /// </summary>
        /// <param name="report"></param>
        public PrintAction PrintReport(SectionReport report)
        {
            // A null report throws before any printing is attempted.
            if (report == null)
            {
                throw new System.ArgumentNullException("report");
            }

            // Any exception from printing is returned as PrintAction.cancel instead of being
            // thrown.
            try
            {                             
                if(PresenterUtilities.Is64BitOperatingSystem())
                {
                    report.Document.Printer.Print();
                }
                else
                {
                    report.Document.Printer.Print();
                }
                
                // Print is reported once the printer call returns without throwing.
                return PrintAction.print;
            }
            catch(Exception)
            {
                return PrintAction.cancel;
            }
        }

      
        /// <summary>
        /// Return the current settings.
        /// </summary>
        /// <returns></returns>
        public SettingsData GetSettings()
        {
            // Returns the Data of the settings object from the Settings factory.
            return Settings.Factory().Data;
        }
    }
}
