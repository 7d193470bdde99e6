using System;
using System.Collections.Generic;
using EncoreLite.BL;
using EncoreLite.DataContainers;

namespace EncoreLite.DAL
{
    /// <summary>
    /// A patient of the list, with access to its interactions.
    /// </summary>
    public class Patient
    {
        private readonly PatientList _list;

        internal Patient(PatientData data, PatientList list)
        {
            Data = data;
            _list = list;
        }

        public PatientData Data { get; }

        public void DeleteInteraction(Guid interactionGuid)
        {
            if (!Data.Interactions.Remove(interactionGuid))
            {
                throw new KeyNotFoundException("No interaction " + interactionGuid + " for patient " + Data.Guid);
            }

            _list.Save();
        }

        /// <summary>
        /// A DownloadInteraction for a download, an IInteractionManager for any other interaction,
        /// null for an unknown Guid.
        /// </summary>
        public IInteractionManager GetInteractionManager(Guid interactionGuid)
        {
            if (!Data.Interactions.TryGetValue(interactionGuid, out IInteractionSummary summary))
            {
                return null;
            }

            if (summary is DeviceDownloadSummary download)
            {
                return new DownloadInteraction(download);
            }

            return new InteractionManager(summary);
        }
    }
}
