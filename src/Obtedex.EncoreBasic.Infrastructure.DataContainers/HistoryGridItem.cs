using System;
using Encore.DataContainers;

namespace Obtedex.EncoreBasic.Infrastructure.DataContainers
{
    /// <summary>
    /// One row of the patient history grid. The report and delete texts are the texts of the
    /// row's links; an empty text offers no link.
    /// </summary>
    public class HistoryGridItem
    {
        public DateTime DownloadDate { get; set; }

        public InteractionType InteractionType { get; set; }

        public string Description { get; set; }

        public string TypeDescription { get; set; }

        public string SummaryReport { get; set; }

        public string TrendReport { get; set; }

        public string DetailReport { get; set; }

        public Guid InteractionGUID { get; set; }

        public bool HasWaveFormData { get; set; }

        public bool HasOximetryData { get; set; }

        public DateTime TherapyStartDate { get; set; }

        public DateTime TherapyEndDate { get; set; }

        public string Delete { get; set; }
    }

    /// <summary>
    /// An item of a list box: the text it shows and the value it stands for.
    /// </summary>
    public class GenericListItem
    {
        public string Text { get; set; }

        public object Value { get; set; }
    }
}
