using System;
using System.Collections.Generic;
using System.Linq;
using EncoreLite.DataContainers;
using EncorePro.DAL.Interface.DataContainers;

namespace EncoreLite.DAL
{
    /// <summary>
    /// The patients of the data file that the settings name. Every change is written to the file
    /// at once.
    /// </summary>
    public class PatientList
    {
        private static PatientList _shared;

        private readonly string _path;
        private readonly DataFile _file;

        internal PatientList(string path)
        {
            _path = path;
            _file = DataFile.Load(path);
        }

        /// <summary>
        /// The one shared list, loaded again when the settings point at another data file.
        /// </summary>
        public static PatientList Factory()
        {
            string path = Settings.Factory().Data.DataFilePath;
            if (_shared == null || _shared._path != path)
            {
                _shared = new PatientList(path);
            }

            return _shared;
        }

        public Patient CurrentPatient { get; private set; }

        public IEnumerable<PatientData> Patients => _file.Patients;

        internal IDictionary<Guid, PhysicianData> Physicians => _file.Physicians;

        /// <summary>
        /// Makes the patient current; an unknown or empty Guid leaves no current patient.
        /// </summary>
        public void SetCurrentPatient(Guid patientGuid)
        {
            PatientData data = _file.Patients.FirstOrDefault(patient => patient.Guid == patientGuid);
            CurrentPatient = data == null ? null : new Patient(data, this);
        }

        public void AddPatient(PatientDemographics demographics, Guid patientGuid)
        {
            _file.Patients.Add(new PatientData { Guid = patientGuid, Demographics = demographics });
            Save();
        }

        public void UpdatePatient(PatientDemographics demographics, Guid patientGuid)
        {
            Find(patientGuid).Demographics = demographics;
            Save();
        }

        public void DeletePatient(Guid patientGuid)
        {
            _file.Patients.Remove(Find(patientGuid));
            if (CurrentPatient != null && CurrentPatient.Data.Guid == patientGuid)
            {
                CurrentPatient = null;
            }

            Save();
        }

        internal void Save()
        {
            _file.Save(_path);
        }

        private PatientData Find(Guid patientGuid)
        {
            PatientData data = _file.Patients.FirstOrDefault(patient => patient.Guid == patientGuid);
            if (data == null)
            {
                throw new KeyNotFoundException("No patient " + patientGuid + " in " + _path);
            }

            return data;
        }
    }
}
