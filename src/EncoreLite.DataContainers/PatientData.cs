using System;
using System.Collections.Generic;
using EncorePro.DAL.Interface.DataContainers;

namespace EncoreLite.DataContainers
{
    /// <summary>
    /// A patient as the data file stores it: demographics and interactions by their Guid.
    /// </summary>
    public class PatientData
    {
        public Guid Guid { get; set; }

        public PatientDemographics Demographics { get; set; }

        public IDictionary<Guid, IInteractionSummary> Interactions { get; set; } = new Dictionary<Guid, IInteractionSummary>();
    }

    public class PhysicianData
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }
    }

    /// <summary>
    /// The program's settings: where the data file is and where exports go.
    /// </summary>
    public class SettingsData
    {
        public string DataFilePath { get; set; }

        public string ExportFolder { get; set; }
    }

    public class InteractionData
    {
        public Guid InteractionGUID { get; set; }
    }
}
