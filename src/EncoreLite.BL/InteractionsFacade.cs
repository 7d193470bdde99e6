/*
 * Turns stored interactions into plain-text SectionReports, with the title in Document.Name and
 * the lines in Document.Text. A therapy report first keeps the download's therapy days whose
 * calendar date falls in the range and sorts them by date. It then switches on the report type to
 * compute usage or sample figures. GetInteractionReport instead lists every public property of the
 * summary. The date lists name the days that have samples, so a caller can offer only days for
 * which a waveform or oximetry report is non-null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using EncoreLite.DataContainers;
using GrapeCity.ActiveReports;

namespace EncoreLite.BL
{
    /// <summary>
    /// Builds the reports of a patient's interactions. Therapy reports are computed from the
    /// therapy days of a download that fall in the asked range.
    /// </summary>
    public static class InteractionsFacade
    {
        /// <summary>
        /// The minimum daily use, in minutes, that counts a day as compliant.
        /// </summary>
        private const int CompliantMinutes = 4 * 60;

        /// <summary>
        /// The report over the download's whole therapy period.
        /// </summary>
        public static SectionReport GetTherapyReport(DownloadInteraction download, TherapyReportType reportType)
        {
            // The raw device dates become UTC date-times; only their calendar dates matter to the
            // range filter.
            return GetTherapyReport(download, reportType,
                Infrastructure.Utilities.ToTherapyDate(download.Download.RawTherapyStartDate),
                Infrastructure.Utilities.ToTherapyDate(download.Download.RawTherapyEndDate));
        }

        /// <summary>
        /// The report over the days from start to end, both included. A waveform or oximetry
        /// report with no samples in the range is null.
        /// </summary>
        public static SectionReport GetTherapyReport(DownloadInteraction download, TherapyReportType reportType, DateTime start, DateTime end)
        {
            // Only the calendar dates are compared, so times of day never exclude a day. For
            // example, a start at 23:00 on one day and an end at 01:00 three days later keep all
            // four days.
            List<TherapyDay> days = download.Download.TherapyDays
                .Where(day => day.Date.Date >= start.Date && day.Date.Date <= end.Date)
                .OrderBy(day => day.Date).ToList();
            IEnumerable<string> lines;
            switch (reportType)
            {
                case TherapyReportType.ComplianceSummary:
                    lines = ComplianceSummary(days);
                    break;
                case TherapyReportType.ComplianceTrend:
                    // Weeks are counted from the start date, not from the calendar. Day offsets 0
                    // to 6 fall in week 0, and an offset of 9 falls in week 1, labelled start plus
                    // 7 days. GroupBy yields only weeks that have days, in the order of the sorted
                    // days.
                    lines = days.GroupBy(day => (day.Date.Date - start.Date).Days / 7).Select(week =>
                        "Week of " + start.Date.AddDays(week.Key * 7).ToShortDateString() + ": " + Hours(week.Average(day => day.UsageMinutes)) + " average use");
                    break;
                case TherapyReportType.ComplianceDetail:
                    lines = days.Select(day => day.Date.ToShortDateString() + ": " + Hours(day.UsageMinutes));
                    break;
                case TherapyReportType.Waveforms:
                    // All flow samples of the kept days are pooled into one list; FlowFigures
                    // returns null when that list is empty.
                    lines = FlowFigures(days.SelectMany(day => day.FlowSamples).ToList());
                    break;
                default:
                    // Both Oximetry and any unlisted report type end up here.
                    lines = OximetryFigures(days.SelectMany(day => day.Spo2Samples).ToList());
                    break;
            }

            // Only the waveform and oximetry cases can be null here, and the caller gets null
            // instead of an empty report.
            if (lines == null)
            {
                return null;
            }

            string period = start.ToShortDateString() + " - " + end.ToShortDateString();
            // The title is the spaced member name followed by the asked range, such as "Compliance
            // Detail" and the two short dates.
            return NewReport(Title(reportType.ToString()) + " " + period, lines);
        }

        /// <summary>
        /// The report of an interaction: the fields it recorded.
        /// </summary>
        public static SectionReport GetInteractionReport(IInteractionManager manager)
        {
            IInteractionSummary summary = manager.Summary;
            // Properties are read by reflection from the runtime type, so each summary class shows
            // its own fields. A null value prints as an empty string, and a collection prints as
            // its type name.
            return NewReport(Title(summary.InteractionType.ToString()),
                summary.GetType().GetProperties().Select(property => property.Name + ": " + property.GetValue(summary)));
        }

        public static IList<DateTime> GetWaveFormDates(DownloadInteraction download)
        {
            // Unlike GetTherapyReport, these lists are neither filtered by range nor sorted.
            return download.Download.TherapyDays.Where(day => day.FlowSamples.Count > 0).Select(day => day.Date).ToList();
        }

        public static IList<DateTime> GetOximetryDates(DownloadInteraction download)
        {
            return download.Download.TherapyDays.Where(day => day.Spo2Samples.Count > 0).Select(day => day.Date).ToList();
        }

        private static IEnumerable<string> ComplianceSummary(IList<TherapyDay> days)
        {
            // A day counts as used with any minute of use, but it counts as compliant only at 240
            // minutes or more.
            List<TherapyDay> used = days.Where(day => day.UsageMinutes > 0).ToList();
            int compliant = days.Count(day => day.UsageMinutes >= CompliantMinutes);
            return new[]
            {
                "Days in range: " + days.Count,
                "Days used: " + used.Count,
                "Days with at least 4 hours: " + compliant,
                "Share of days with at least 4 hours: " + (days.Count == 0 ? 0 : 100 * compliant / days.Count) + " %",
                "Average use on days used: " + Hours(used.Count == 0 ? 0 : used.Average(day => day.UsageMinutes))
            };
        }

        private static IEnumerable<string> FlowFigures(IList<double> samples)
        {
            if (samples.Count == 0)
            {
                return null;
            }

            return new[]
            {
                "Samples: " + samples.Count,
                "Minimum flow: " + samples.Min().ToString("0.0") + " L/min",
                "Maximum flow: " + samples.Max().ToString("0.0") + " L/min",
                "Mean flow: " + samples.Average().ToString("0.0") + " L/min"
            };
        }

        private static IEnumerable<string> OximetryFigures(IList<int> samples)
        {
            if (samples.Count == 0)
            {
                return null;
            }

            return new[]
            {
                "Samples: " + samples.Count,
                "Minimum SpO2: " + samples.Min() + " %",
                "Mean SpO2: " + samples.Average().ToString("0.0") + " %",
                "Time below 90 %: " + (100 * samples.Count(sample => sample < 90) / samples.Count) + " %"
            };
        }

        /// <summary>
        /// Minutes as hours and minutes, such as 5:17.
        /// </summary>
        private static string Hours(double minutes)
        {
            // Math.Round rounds halves to the even number, so 90.5 minutes becomes 90 and shows as
            // "1:30". 317.4 becomes 317 and shows as "5:17".
            int rounded = (int)Math.Round(minutes);
            return string.Format("{0}:{1:00}", rounded / 60, rounded % 60);
        }

        /// <summary>
        /// A member name as a title: "ComplianceSummary" becomes "Compliance Summary".
        /// </summary>
        private static string Title(string memberName)
        {
            // \B matches only inside a word, so the first capital gets no space. "PatientMessage"
            // becomes "Patient Message".
            return Regex.Replace(memberName, "\\B([A-Z])", " $1");
        }

        private static SectionReport NewReport(string title, IEnumerable<string> lines)
        {
            // The report carries only a name and text; no layout is defined.
            SectionReport report = new SectionReport();
            report.Document.Name = title;
            report.Document.Text = string.Join(Environment.NewLine, lines);
            return report;
        }
    }
}
