/*
 * Defines what the presenter reads and sets on the patient detail window. It covers an info banner
 * (text, fore colour and back colour), the physician and country lists, the detail and history
 * setters, and a pair of methods for each of three sections. One method of each pair reloads that
 * section's content for a patient Guid, and the other restores that section's banner text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using EncoreLite.DataContainers;
using Obtedex.EncoreBasic.Infrastructure.DataContainers;

namespace Obtedex.EncoreBasic.PatientViewInterface
{
    /// <summary>
    /// The patient detail view that PatientDetailPresenter drives.
    /// </summary>
    public interface IPatientDetailView
    {
        string InfoText { get; set; }

        Color InfoForeColor { get; set; }

        Color InfoBackColor { get; set; }

        IList<KeyValuePair<string, Guid>> PhysicianList { get; set; }

        IList<GenericListItem> CountryList { get; set; }

        void RestoreOverviewInfo();

        void ReloadPatientPrescriptions(Guid patientGuid);

        void RestorePatientPrescriptionsInfoText();

        void ReloadPatientHistory(Guid patientGuid);

        void RestorePatientHistoryInfoText();

        void ReloadPatientSettings(Guid patientGuid);

        void RestorePatientSettingsInfoText();

        void SetPatientDetailValues(PatientData data);

        void SetPatientHistory(IList<HistoryGridItem> history);
    }
}
