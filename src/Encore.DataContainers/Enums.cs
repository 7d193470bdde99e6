namespace Encore.DataContainers
{
    /// <summary>
    /// The kind of an interaction: one member per interaction summary.
    /// </summary>
    public enum InteractionType
    {
        ComplianceDownload,
        DevicePrescription,
        MaskPrescription,
        HumidifierPrescription,
        AccessoryPrescription,
        PerformanceCheck,
        PatientMessage
    }

    /// <summary>
    /// Where a device prescription came from.
    /// </summary>
    public enum PrescriptionTypes
    {
        Invalid,
        Reference,
        SmartCard,
        Modem,
        PendingModem,
        SDCard
    }

    /// <summary>
    /// How far a message to the patient's device has got.
    /// </summary>
    public enum DeliveryStatus
    {
        Pending,
        Delivered,
        Failed
    }
}
