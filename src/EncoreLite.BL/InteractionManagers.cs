/*
 * Wraps one stored interaction summary for the report code. InteractionManager keeps the summary
 * and copies its Guid into a new InteractionData. DownloadInteraction also keeps the summary typed
 * as a DeviceDownloadSummary, so InteractionsFacade can reach the therapy days without a cast.
 */
using EncoreLite.DataContainers;

namespace EncoreLite.BL
{
    /// <summary>
    /// Gives access to one interaction of a patient.
    /// </summary>
    public interface IInteractionManager
    {
        InteractionData InteractionData { get; }

        IInteractionSummary Summary { get; }
    }

    public class InteractionManager : IInteractionManager
    {
        public InteractionManager(IInteractionSummary summary)
        {
            Summary = summary;
            InteractionData = new InteractionData { InteractionGUID = summary.InteractionGuid };
        }

        public InteractionData InteractionData { get; }

        public IInteractionSummary Summary { get; }
    }

    /// <summary>
    /// A download, with the therapy days stored with it.
    /// </summary>
    public class DownloadInteraction : InteractionManager
    {
        public DownloadInteraction(DeviceDownloadSummary download) : base(download)
        {
            Download = download;
        }

        public DeviceDownloadSummary Download { get; }
    }

    /// <summary>
    /// Chooses the report that InteractionsFacade.GetTherapyReport builds; any member other than
    /// the first four is handled as Oximetry there.
    /// </summary>
    public enum TherapyReportType
    {
        ComplianceSummary,
        ComplianceTrend,
        ComplianceDetail,
        Waveforms,
        Oximetry
    }
}
