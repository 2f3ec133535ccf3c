/*
 * Drives the viewer form from the program's assembly with seven command-line arguments and checks
 * what it leaves behind: the PDF under c:\zaltano_update, the mail it sends, the message boxes it
 * shows, and whether it stays open. Show runs the form's startup without a message loop, for cases
 * that only export. Run gives the form a full message loop, with a timer that records and
 * dismisses boxes. ListenSmtp takes the mail server's place on port 25. The tests share the
 * working directory, the fixed PDF path and that port, so they don't run in parallel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using WindowsFormsApplication14;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts with an empty report.rpt, which the stub's Load needs to exist, and with no PDF
/// left from an earlier test. Dispose removes the signature and debug files some tests create, so
/// they can't change the next test's run.
/// </summary>
public class ViewerTests : IDisposable
{
    /// <summary>
    /// The voucher number A/0001 in Args becomes A_0001 in the file name, and the sixth argument,
    /// Empresa, is the folder.
    /// </summary>
    static readonly string Pdf = Path.Combine(@"c:\zaltano_update\", "Empresa", "A_0001.PDF");
    static readonly string[] Args = { "report.rpt", "1234", "a@x.test; b@x.test", "A/0001", "3", "Empresa", "Juan Perez" };

    public ViewerTests()
    {
        File.WriteAllText("report.rpt", "");
        if (File.Exists(Pdf))
            File.Delete(Pdf);
    }

    public void Dispose()
    {
        File.Delete("FirmaCC.txt");
        File.Delete("aprepviewCS.deb");
    }

    static Form1 Show(params string[] args)
    {
        // The tests read the PDF as soon as this returns, so the export must be finished after
        // Show and one DoEvents pass. A message box here would block, since nothing dismisses it.
        var form = new Form1(args);
        form.Show();
        Application.DoEvents();
        return form;
    }

    // Runs Form1 as Program.Main does, until it closes; each message box it shows is recorded as
    // "caption|text" and dismissed from a Windows Forms timer. A form still open after 20 s is
    // closed, and recorded as a box of its own.
    static List<string> Run(params string[] args)
    {
        var boxes = new List<string>();
        Form1 form = null;
        int ticks = 0;
        var timer = new Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            // Modal forms are the message boxes. Their text is read from the box's non-public
            // msgbox_text field, because Text holds only the caption.
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
            {
                boxes.Add(box.Text + "|" + box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                box.Close();
            }
            // 400 ticks of 50 ms make the 20 s limit. Ticks come only once Application.Run pumps
            // messages, which is after form is set, so form is not null here.
            if (++ticks == 400)
            {
                boxes.Add("still open");
                form.Close();
            }
        };
        timer.Start();
        form = new Form1(args);
        Application.Run(form);
        timer.Dispose();
        return boxes;
    }

    // A small SMTP listener on 127.0.0.1:25 that takes one session and returns its envelope and data.
    static Task<string> ListenSmtp(TcpListener listener)
    {
        return Task.Run(() =>
        {
            using (TcpClient client = listener.AcceptTcpClient())
            using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
            using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                var session = new StringBuilder();
                writer.WriteLine("220 localhost");
                string line;
                // Each command is answered 250, including the DATA block once its lone "."
                // arrives. QUIT ends the session without being recorded.
                while ((line = reader.ReadLine()) != null && !line.StartsWith("QUIT"))
                {
                    session.AppendLine(line);
                    if (line == "DATA")
                    {
                        writer.WriteLine("354 go on");
                        while ((line = reader.ReadLine()) != ".")
                            session.AppendLine(line);
                    }
                    writer.WriteLine("250 ok");
                }
                writer.WriteLine("221 bye");
                return session.ToString();
            }
        });
    }

    [Fact]
    public void ExportsThePdfWithTheGivenParametersAndStaysOpen()
    {
        // An empty third argument gives no recipients, so the form exports and stays open. Each
        // parameter shows up as "(name = value)", the stub's text line in the PDF.
        var form = Show("report.rpt", "1234", "", "A/0001", "3", "Empresa", "Juan Perez");
        string pdf = File.ReadAllText(Pdf);
        Assert.Contains("(@Id_Agente_Asiento = 1234)", pdf);
        Assert.Contains("(@Id_Empresa = 3)", pdf);
        Assert.Contains("(@Nombre_Agente = Juan Perez)", pdf);
        Assert.True(form.Visible);
        form.Close();

        // Agent id 0 sets no parameters, but the report is still loaded and exported.
        File.Delete(Pdf);
        Show("report.rpt", "0", "", "A/0001", "3", "Empresa", "Juan Perez").Close();
        // The report's file name is the first line the stub writes.
        Assert.Contains("(report.rpt)", File.ReadAllText(Pdf));

        // With four arguments there is no company folder and no agent name.
        string pdfWithoutCompany = Path.Combine(@"c:\zaltano_update\", "A_0001.PDF");
        File.Delete(pdfWithoutCompany);
        Show("report.rpt", "1234", "", "A/0001").Close();
        // The agent name parameter is still set, to an empty value.
        Assert.Contains("(@Nombre_Agente = )", File.ReadAllText(pdfWithoutCompany));
    }

    [Fact]
    public void AnAgentIdThatIsNotANumberExportsNothing()
    {
        var form = Show("report.rpt", "x", "", "A/0001", "3", "Empresa", "Juan Perez");
        Assert.False(File.Exists(Pdf));
        Assert.True(form.Visible);
        form.Close();
    }

    [Fact]
    public void MailsThePdfToEachRecipientWithTheSignatureAndCloses()
    {
        // The signature is read from this file, and its non-ASCII letters are expected as HTML
        // entities at the end of the body.
        File.WriteAllText("FirmaCC.txt", "José Núñez", Encoding.UTF8);
        // The listener is started before Run, so the form's mail finds the port open.
        var listener = new TcpListener(IPAddress.Loopback, 25);
        listener.Start();
        try
        {
            Task<string> session = ListenSmtp(listener);
            List<string> boxes = Run(Args);
            Assert.True(session.Wait(10000));
            string mail = session.Result;
            Assert.Contains("RCPT TO:<a@x.test>\nRCPT TO:<b@x.test>\nDATA", mail);
            Assert.Contains("Subject: A/0001\n", mail);
            Assert.Contains("filename=A_0001.PDF", mail);
            // The HTML part is the base64 block between the blank line after its headers and the
            // next blank line.
            string html = Regex.Match(mail, @"text/html.*?\n\n(.*?)\n\n", RegexOptions.Singleline).Groups[1].Value;
            string body = Encoding.UTF8.GetString(Convert.FromBase64String(html));
            Assert.Contains("Se adjunta comprobante A/0001", body);
            Assert.EndsWith("Jos&eacute; N&uacute;&ntilde;ez", body);
            // Exactly one box is shown, naming the recipients as given. This also rules out "still
            // open", so the form closed by itself.
            Assert.Contains("mailTo:a@x.test; b@x.test", Assert.Single(boxes));
        }
        finally
        {
            listener.Stop();
        }
    }

    [Fact]
    public void AFailedSendShowsItsErrorAndStillCloses()
    {
        // Nothing listens on port 25 here, so the send fails. A count of two excludes the "still
        // open" record, and the second box carries the error under the adapter's caption.
        List<string> boxes = Run(Args);
        Assert.Equal(2, boxes.Count);
        Assert.StartsWith("MailPresupuestoAdapter->sendMail|", boxes[1]);
    }

    [Fact]
    public void AnotherServerTypeExportsThePdfWithoutMailAndCloses()
    {
        // The settings are read once a process, so the program runs in its own process with another
        // TipoServidor in a copy of the settings it ships.
        File.Copy("WindowsFormsApplication14.exe", "OtherServer.exe", true);
        // OtherServer.exe reads OtherServer.exe.config, because .NET names a program's settings
        // file after the program.
        File.WriteAllText("OtherServer.exe.config", File.ReadAllText("WindowsFormsApplication14.exe.config").Replace("\"POP\"", "\"IMAP\""));
        var listener = new TcpListener(IPAddress.Loopback, 25);
        listener.Start();
        try
        {
            // Each argument is quoted, since several of them contain spaces.
            var start = new ProcessStartInfo("mono", "OtherServer.exe " + string.Join(" ", Args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            // The process must exit on its own within 30 s, write the PDF and never connect to
            // port 25, which Pending would reveal.
            Assert.True(Process.Start(start).WaitForExit(30000));
            Assert.True(File.Exists(Pdf));
            Assert.False(listener.Pending());
        }
        finally
        {
            listener.Stop();
        }
    }

    [Fact]
    public void DebugModeShowsEachArgumentWithItsIndex()
    {
        // Only the file's presence matters; its content is empty.
        File.WriteAllText("aprepviewCS.deb", "");
        List<string> boxes = Run(Args);
        // The first box has an empty caption.
        Assert.Equal("|Debug = Verdadero", boxes[0]);
        for (int i = 0; i < Args.Length; i++)
            Assert.Contains("\n\r [" + i + "]" + Args[i], boxes[1]);
    }
}
