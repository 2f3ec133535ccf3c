// Stand-in for the report engine's viewer control: it lists the lines of the loaded report
// (its file and parameters), the same lines that its PDF export holds.
using System.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;

namespace CrystalDecisions.Windows.Forms
{
    public class CrystalReportViewer : ListBox
    {
        public int ActiveViewIndex { get; set; }

        public object ReportSource { get; set; }

        public override void Refresh()
        {
            Items.Clear();
            var report = ReportSource as ReportDocument;
            if (report != null)
                Items.AddRange(report.Lines().ToArray());
            base.Refresh();
        }
    }
}
