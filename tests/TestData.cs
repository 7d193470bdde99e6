using System;
using System.IO;
using EncoreLite.DAL;
using EncoreLite.DataContainers;
using Xunit;

// The tests share the program's settings, its patient list and its windows.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Obtedex.EncoreBasic.PatientPresenter.Tests
{
    /// <summary>
    /// The shipped data file and the Guids of what it holds.
    /// </summary>
    internal static class TestData
    {
        public static readonly Guid Smith = new Guid("b1e7d2c4-6a9f-4b3e-8d1c-5f2a7e9b0c33");
        public static readonly Guid Jones = new Guid("c4d9e1f2-3a5b-4c7d-9e8f-1a2b3c4d5e44");
        public static readonly Guid Download = new Guid("d0000000-0000-4000-8000-000000000001");
        public static readonly Guid Mask = new Guid("d0000000-0000-4000-8000-000000000003");

        /// <summary>
        /// Points the settings at a new copy of the shipped data file and a new export folder.
        /// </summary>
        public static string FreshCopy()
        {
            string folder = Path.Combine(Path.GetTempPath(), "PatientPresenterTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "clinic.json");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "clinic.json"), path);
            SettingsData settings = Settings.Factory().Data;
            settings.DataFilePath = path;
            settings.ExportFolder = Path.Combine(folder, "Exports");
            return path;
        }

        public static Patient CurrentPatient(Guid patientGuid)
        {
            PatientList list = PatientList.Factory();
            list.SetCurrentPatient(patientGuid);
            return list.CurrentPatient;
        }
    }
}
