using System;
using System.Collections.Generic;
using EncoreLite.DataContainers;

namespace EncoreLite.DAL
{
    /// <summary>
    /// The physicians of the data file that the settings name, as the shared PatientList loaded it.
    /// </summary>
    public class PhysicianList
    {
        private PhysicianList(IDictionary<Guid, PhysicianData> physicians)
        {
            Physicians = physicians;
        }

        public static PhysicianList Factory()
        {
            return new PhysicianList(PatientList.Factory().Physicians);
        }

        public IDictionary<Guid, PhysicianData> Physicians { get; }
    }
}
