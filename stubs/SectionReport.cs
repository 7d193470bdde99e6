// Stand-in for the commercial GrapeCity.ActiveReports library, which no registry here serves.
// It holds only what this program calls: a report whose document carries a title and text, and a
// printer. The printer is a device, so Print() writes the document to a new file in the folder that
// the environment variable STANDIN_PRINTER_DIR names, and throws when none is set, as printing with
// no printer installed does.
using System;
using System.IO;

namespace GrapeCity.ActiveReports
{
    /// <summary>
    /// A report: its document holds what the report shows.
    /// </summary>
    public class SectionReport
    {
        public SectionReport()
        {
            Document = new SectionDocument();
        }

        public SectionDocument Document { get; }
    }

    /// <summary>
    /// The document of a report: a title, its text and the printer it prints on.
    /// </summary>
    public class SectionDocument
    {
        public SectionDocument()
        {
            Printer = new Printer(this);
        }

        public string Name { get; set; }

        public string Text { get; set; }

        public Printer Printer { get; }
    }

    /// <summary>
    /// Prints a document into the folder that STANDIN_PRINTER_DIR names.
    /// </summary>
    public class Printer
    {
        public const string FolderVariable = "STANDIN_PRINTER_DIR";

        private readonly SectionDocument _document;

        internal Printer(SectionDocument document)
        {
            _document = document;
        }

        public void Print()
        {
            string folder = Environment.GetEnvironmentVariable(FolderVariable);
            if (string.IsNullOrEmpty(folder))
            {
                throw new InvalidOperationException("No printer is installed.");
            }

            File.WriteAllText(Path.Combine(folder, Guid.NewGuid().ToString("N") + ".txt"), _document.Name + Environment.NewLine + _document.Text);
        }
    }
}
