/*
 * Static events that connect presenters and views without either holding a reference to the other.
 * A presenter calls a Raise method, and each subscribed handler runs at once on the calling
 * thread. Raising an event with no subscribers does nothing, because of the null-conditional
 * invoke.
 */
using System;

namespace Obtedex.EncoreBasic.Infrastructure
{
    /// <summary>
    /// The program's events about patients, raised by presenters and heard by the views.
    /// </summary>
    public static class EventManager
    {
        /// <summary>
        /// Static events keep their subscribers reachable until they unsubscribe; the main window
        /// removes its handlers in Dispose.
        /// </summary>
        public static event EventHandler PatientListRequested;

        public static event EventHandler PatientDeleted;

        public static event EventHandler<DisplayPatientEventArgs> PatientDataChanged;

        public static event EventHandler<DisplayPatientEventArgs> PatientCallOutDataChanged;

        public static void RaisePatientListRequested(object sender)
        {
            PatientListRequested?.Invoke(sender, EventArgs.Empty);
        }

        public static void RaisePatientDeleted(object sender)
        {
            PatientDeleted?.Invoke(sender, EventArgs.Empty);
        }

        public static void RaisePatientDataChanged(object sender, DisplayPatientEventArgs e)
        {
            PatientDataChanged?.Invoke(sender, e);
        }

        public static void RaisePatientCallOutDataChanged(object sender, DisplayPatientEventArgs e)
        {
            PatientCallOutDataChanged?.Invoke(sender, e);
        }
    }

    /// <summary>
    /// Names the patient that an event is about.
    /// </summary>
    public class DisplayPatientEventArgs : EventArgs
    {
        /// <summary>
        /// Carries only the patient's Guid; the handlers look up the patient themselves.
        /// </summary>
        public DisplayPatientEventArgs(Guid patientGuid)
        {
            PatientGuid = patientGuid;
        }

        public Guid PatientGuid { get; }
    }
}
