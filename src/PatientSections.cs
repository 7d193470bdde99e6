/*
 * Names the patient presenter's sections as an enum whose implicit integer values count up from
 * zero in declaration order.
 */
namespace Obtedex.EncoreBasic.PatientPresenter
{
    #region Enumeration: Patient Sections

    /// <summary>
    /// Patient Sections
    /// </summary>
    public enum PatientSections
    {
        /// <summary>
        /// Overview is 0, so it is the enum's default value, and reordering members shifts every
        /// later member's number.
        /// </summary>
        Overview,
        Therapy,
        Prescriptions,
        History,
        Reminders,
        Profile,
        PatientSettings,
        PatientMessages
    }

    #endregion // Enumeration: Patient Sections
}
