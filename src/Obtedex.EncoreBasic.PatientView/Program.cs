using System;
using System.Windows.Forms;

namespace Obtedex.EncoreBasic.PatientView
{
    internal static class Program
    {
        /// <summary>
        /// Opens the main window, the patient detail view.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new PatientDetailView());
        }
    }
}
