// Stand-in for the report engine's ReportDocument: it keeps the report file, logon and parameters,
// and exports them as the lines of a plain one-page PDF. It reads no .rpt and queries no database.
using System.Collections.Generic;
using System.IO;
using System.Text;
using CrystalDecisions.Shared;

namespace CrystalDecisions.CrystalReports.Engine
{
    /// <summary>
    /// Unlike the library's ReportDocument, which renders the .rpt with its database's data, this
    /// stub reads nothing from the report file: Load checks only that the file exists, and the
    /// logon is stored but never used.
    /// </summary>
    public class ReportDocument
    {
        private string _fileName;
        private string _user;
        private string _password;
        private readonly List<KeyValuePair<string, object>> _parameters = new List<KeyValuePair<string, object>>();

        public void Load(string filename)
        {
            if (!File.Exists(filename))
                throw new FileNotFoundException("Report file not found", filename);
            _fileName = filename;
        }

        public void SetDatabaseLogon(string user, string password)
        {
            _user = user;
            _password = password;
        }

        public void SetParameterValue(string name, object value)
        {
            int i = _parameters.FindIndex(p => p.Key == name);
            if (i >= 0)
                _parameters[i] = new KeyValuePair<string, object>(name, value);
            else
                _parameters.Add(new KeyValuePair<string, object>(name, value));
        }

        internal List<string> Lines()
        {
            var lines = new List<string> { _fileName };
            foreach (var p in _parameters)
                lines.Add(p.Key + " = " + p.Value);
            return lines;
        }

        /// <summary>
        /// The format argument is ignored. This always writes a one-page PDF listing the file name
        /// and parameter lines, where the library writes the rendered report in the format asked
        /// for.
        /// </summary>
        public void ExportToDisk(ExportFormatType formatType, string fileName)
        {
            // WinAnsi takes one byte a character, so lengths in characters are the PDF's byte offsets.
            var text = new StringBuilder("BT /F1 11 Tf 40 800 Td 14 TL");
            foreach (string line in Lines())
                text.Append(" (" + line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") '");
            text.Append(" ET");
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 5 0 R >> >> /Contents 4 0 R >>",
                "<< /Length " + text.Length + " >>\nstream\n" + text + "\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n")
                .Append(xref).Append("\n%%EOF\n");
            File.WriteAllBytes(fileName, Encoding.GetEncoding(1252).GetBytes(pdf.ToString()));
        }
    }
}
