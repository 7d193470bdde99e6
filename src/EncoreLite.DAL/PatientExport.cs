/*
 * Writes one patient to a JSON file, together with the clinician given at construction and the UTC
 * time of the export. The patient is looked up in the shared PatientList that the settings name.
 * It is written with the data file's serializer settings, so enums appear by name and interactions
 * carry their class in "$type". Any failure, whether an unknown Guid or a write error, is logged
 * at debug level and reported as ExportFailed instead of being thrown.
 */
using System;
using System.IO;
using System.Linq;
using Encore.Logger;
using Newtonsoft.Json;

namespace EncoreLite.DAL
{
    public enum ExportResults
    {
        ExportSucceeded,
        ExportFailed
    }

    /// <summary>
    /// Writes a patient, with its interactions and therapy days and the exporting clinician, to a
    /// JSON file.
    /// </summary>
    public class PatientExport
    {
        private readonly Guid _clinicianGuid;
        private readonly string _clinicianFirstName;
        private readonly string _clinicianLastName;

        public PatientExport(Guid clinicianGuid, string clinicianFirstName, string clinicianLastName)
        {
            _clinicianGuid = clinicianGuid;
            _clinicianFirstName = clinicianFirstName;
            _clinicianLastName = clinicianLastName;
        }

        public ExportResults SavePatientExport(string filePath, Guid patientGuid)
        {
            try
            {
                var export = new
                {
                    Clinician = new { Guid = _clinicianGuid, FirstName = _clinicianFirstName, LastName = _clinicianLastName },
                    ExportedOn = DateTime.UtcNow,
                    Patient = PatientList.Factory().Patients.First(patient => patient.Guid == patientGuid)
                };
                // An anonymous object is enough here because it is only serialized, never read
                // back.
                File.WriteAllText(filePath, JsonConvert.SerializeObject(export, DataFile.Format));
                return ExportResults.ExportSucceeded;
            }
            catch (Exception ex)
            {
                Log.LogDebug("Export of patient " + patientGuid + " to " + filePath + " failed", ex, typeof(PatientExport));
                return ExportResults.ExportFailed;
            }
        }
    }
}
