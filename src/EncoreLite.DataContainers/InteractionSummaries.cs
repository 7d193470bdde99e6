using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DataContainers;

namespace EncoreLite.DataContainers
{
    /// <summary>
    /// What every interaction of a patient tells about itself.
    /// </summary>
    public interface IInteractionSummary
    {
        Guid InteractionGuid { get; }

        InteractionType InteractionType { get; }
    }

    /// <summary>
    /// A read of the device's therapy data, with its therapy days.
    /// </summary>
    public class DeviceDownloadSummary : IInteractionSummary
    {
        public Guid InteractionGuid { get; set; }

        public InteractionType InteractionType => InteractionType.ComplianceDownload;

        public DateTime InteractionDate { get; set; }

        /// <summary>
        /// First therapy day as the device gives it: seconds since 1970-01-01 UTC.
        /// </summary>
        public long RawTherapyStartDate { get; set; }

        /// <summary>
        /// Last therapy day as the device gives it: seconds since 1970-01-01 UTC.
        /// </summary>
        public long RawTherapyEndDate { get; set; }

        public IList<TherapyDay> TherapyDays { get; set; } = new List<TherapyDay>();

        public bool HasWaveformData => TherapyDays.Any(day => day.FlowSamples.Count > 0);

        public bool HasOximetryData => TherapyDays.Any(day => day.Spo2Samples.Count > 0);
    }

    /// <summary>
    /// One day of a download: how long the device was used and the samples it took.
    /// </summary>
    public class TherapyDay
    {
        public DateTime Date { get; set; }

        public int UsageMinutes { get; set; }

        /// <summary>
        /// Flow samples of the day, in L/min.
        /// </summary>
        public IList<double> FlowSamples { get; set; } = new List<double>();

        /// <summary>
        /// SpO2 samples of the day, in percent.
        /// </summary>
        public IList<int> Spo2Samples { get; set; } = new List<int>();
    }

    public class DeviceRxSummary : IInteractionSummary
    {
        public Guid InteractionGuid { get; set; }

        public InteractionType InteractionType => InteractionType.DevicePrescription;

        public DateTime DateIssued { get; set; }

        public bool IsValid { get; set; }

        public PrescriptionTypes PrescriptionType { get; set; }
    }

    public class MaskRxSummary : IInteractionSummary
    {
        public Guid InteractionGuid { get; set; }

        public InteractionType InteractionType => InteractionType.MaskPrescription;

        public DateTime DateIssued { get; set; }
    }

    public class HumidifierRxSummary : IInteractionSummary
    {
        public Guid InteractionGuid { get; set; }

        public InteractionType InteractionType => InteractionType.HumidifierPrescription;

        public DateTime DateIssued { get; set; }
    }

    public class AccessoryRxSummary : IInteractionSummary
    {
        public Guid InteractionGuid { get; set; }

        public InteractionType InteractionType => InteractionType.AccessoryPrescription;

        public DateTime DateIssued { get; set; }
    }

    public class PerformanceCheckCodeSummary : IInteractionSummary
    {
        public Guid InteractionGuid { get; set; }

        public InteractionType InteractionType => InteractionType.PerformanceCheck;

        public DateTime CreatedTime { get; set; }
    }

    public class PatientMessageSummary : IInteractionSummary
    {
        public Guid InteractionGuid { get; set; }

        public InteractionType InteractionType => InteractionType.PatientMessage;

        public DateTime InteractionDate { get; set; }

        public bool IsMessagesClearedOnDevice { get; set; }

        public DeliveryStatus DeliveryStatus { get; set; }
    }
}
