/*
 * Shows a Crystal Reports file in a viewer window and, depending on the command-line arguments,
 * fills in its parameters, exports it to PDF, and then mails or opens that PDF. The constructor
 * stores the argument array and the Load handler reads all of it: [0] is the report path, [1] an
 * agent id, [2] semicolon-separated recipients, [3] a voucher number, [4] and [5] a company id and
 * folder name, and [6] an agent name. Database logon, mail server values and the choice between
 * mailing and opening come from the application's appSettings. Mail is built and sent by
 * sendMailSMTP.
 */
using System;
using System.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using System.IO;
using System.Diagnostics;

namespace WindowsFormsApplication14
{


    public partial class Form1 : Form
    {

        /// <summary>
        /// Set only when the debug marker file exists; it turns on message boxes that list the
        /// arguments.
        /// </summary>
        private bool _debug = false;
        private String[] _args;
        /// <summary>
        /// Default company id and name, replaced by arguments [4] and [5].
        /// </summary>
        private int EstaEmpresa = 1;
        private String EstaEmpresaNombre = "";


        public Form1()
        {
            // An exception from InitializeComponent is shown rather than rethrown, so construction
            // still completes.
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// Form1_Load reads _args, and only this constructor sets it.
        /// </summary>
        public Form1(String[] args): this()
        {
            _args = args;
            // The marker file is looked up relative to the current working directory.
            if (File.Exists("aprepviewCS.deb"))
            {
                _debug = true;
                MessageBox.Show("Debug = Verdadero");
            }

            if (!_debug)
                return;

            String strAux = String.Empty;
            int i = 0;
            foreach (String col in _args)
            {
                // Each argument becomes a line such as "[0]path", preceded by a newline and
                // carriage return.
                strAux = strAux + "\n\r [" + i.ToString() + "]" + col;
                i++;
            }
            MessageBox.Show(strAux);


        }

        #region Methods

        /// <summary>
        /// Builds and sends one HTML message with a single attachment. It returns true once
        /// SmtpClient.Send completes, and false after showing any exception raised while building
        /// or sending.
        /// </summary>
        private Boolean sendMailSMTP(String nombreRemitente, String emailRemitente,
            String smtpServer, String smtpUser, String smtpPassUser, Boolean useSsl, int portSsl,
            String emailDestinatario,
            String asunto, String cuerpoMensaje, String archivoAdjunto, Boolean useDefaultCredentials)
        {

            try
            {
                System.Net.Mail.MailMessage mail = new System.Net.Mail.MailMessage();
                mail.From = new System.Net.Mail.MailAddress(emailRemitente, nombreRemitente);

                // The body is sent as HTML, so plain line breaks are turned into br tags to keep
                // them visible.
                mail.Body = cuerpoMensaje.Replace("\r\n", "<br />");
                mail.IsBodyHtml = true;

                char delimitador = ';';
                foreach (string email in emailDestinatario.Split(delimitador))
                {
                    mail.To.Add(email.Trim());
                }

                mail.Subject = asunto;
                mail.Attachments.Add(new System.Net.Mail.Attachment(archivoAdjunto));

                System.Net.Mail.SmtpClient smtpMail = new System.Net.Mail.SmtpClient(smtpServer);
                smtpMail.EnableSsl = useSsl;
                // The port is set only when SSL is on; without SSL the client keeps its default
                // port.
                if (smtpMail.EnableSsl)
                    smtpMail.Port = portSsl;
                smtpMail.UseDefaultCredentials = useDefaultCredentials;

                // Explicit credentials are attached only when default credentials are off.
                if (!useDefaultCredentials)
                    smtpMail.Credentials = new System.Net.NetworkCredential(smtpUser, smtpPassUser);
                smtpMail.Send(mail);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "MailPresupuestoAdapter->sendMail");
                return false;
            }

        }


        #endregion
        
        #region Events
        /// <summary>
        /// Which branches run depends on the number of arguments and on whether [1] parses as an
        /// integer.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
                String strAux = string.Empty;
                String NumeroFactura = "";
                // A single argument only displays the report as stored, with no logon and no
                // parameters.
                if (_args.Length == 1 )
                {
                    String rptName = _args[0];
                    ReportDocument crystalReport1 = new ReportDocument();
                    crystalReport1.Load(rptName);
                    crystalReportViewer1.ReportSource = crystalReport1;
                    crystalReportViewer1.Refresh();
                }

                // With zero or one argument nothing more happens, and the form stays open.
                if (_args.Length <= 1 )
                    return;

                int idAgente;
                bool isNumeric = int.TryParse(_args[1], out idAgente);
                String mailTo = "";
                String rptName2 = _args[0];
                // Both values are read only when there are six or more arguments; with five
                // arguments, company 1 and an empty name are kept.
                if (_args.Length > 5 )
                {
                    EstaEmpresa = Convert.ToInt16(_args[4]);
                    EstaEmpresaNombre = _args[5];
                }

                // If [1] is not an integer, the report is neither shown nor exported.
                if (isNumeric)
                {
                    ReportDocument crystalReport1 = new ReportDocument();
                    crystalReport1.Load(rptName2);
                    // A nonzero id sets the report's parameters; without [6] the agent name is empty.
                    if (idAgente != 0)
                    {
                        // Logon user and password come from the DbUsuario and DbPassWord
                        // appSettings keys.
                        crystalReport1.SetDatabaseLogon(System.Configuration.ConfigurationManager.AppSettings["DbUsuario"],
                            System.Configuration.ConfigurationManager.AppSettings["DbPassWord"]);

                        String nombreAgente = _args.Length > 6 ? _args[6] : "";

                        crystalReport1.SetParameterValue("@Id_Empresa", EstaEmpresa);
                        crystalReport1.SetParameterValue("@Id_Agente_Asiento", idAgente);
                        crystalReport1.SetParameterValue("@Desde", "01/01/2001");
                        crystalReport1.SetParameterValue("@Hasta", DateTime.Today);
                        crystalReport1.SetParameterValue("@Full_Access", 1);
                        crystalReport1.SetParameterValue("@Nombre_Agente", nombreAgente);
                        crystalReport1.SetParameterValue("@IdModulo", 0);
                        crystalReport1.SetParameterValue("@Solo_Adeudados", 0);
                        crystalReport1.SetParameterValue("@Incluir_Comprobantes_En_Cero", 1);
                        crystalReport1.SetParameterValue("@Incluir_Anticipos_Carpetas_Sin_Facturar", 1);
                        crystalReport1.SetParameterValue("@Incluir_Anticipos_Sin_Imputar", 1);



                        crystalReportViewer1.ReportSource = crystalReport1;
                        crystalReportViewer1.Refresh();
                    }

                    // Three or more arguments trigger the PDF export. It runs even when the id is
                    // 0, and in that case the report was loaded without logon or parameters and
                    // was never placed in the viewer.
                    if (_args.Length > 2 )
                    {
                        // The PDF is named after the agent id unless [3] is given; for example, id
                        // 42 gives "42.PDF".
                        String filename = idAgente.ToString();
                        if (_args.Length > 3 )
                        {
                            filename = _args[3];
                            // A slash would act as a path separator, so "0001/5" becomes
                            // "0001_5.PDF".
                            filename = filename.Replace("/", "_");
                            NumeroFactura = _args[3];

                            String FirmaCC = String.Empty;
                            // Any read failure, such as a missing file, is ignored and leaves the
                            // signature empty.
                            try
                            {
                                FirmaCC = File.ReadAllText(@"FirmaCC.txt", System.Text.Encoding.UTF8);
                            }
                            catch (Exception)
                            {
                            }

                            // Lowercase accented vowels and ñ become HTML entities, e.g. "José"
                            // becomes "Jos&eacute;". Other characters pass through unchanged.
                            String auxFirmaCC = FirmaCC.Replace("á", "&aacute;").Replace("é", "&eacute;").
                                Replace("í", "&iacute;").Replace("ó", "&oacute;").Replace("ú", "&uacute;").
                                Replace("ñ", "&ntilde;");

                            // The mail body is built only when [3] exists; otherwise strAux stays
                            // empty.
                            strAux = "Se adjunta comprobante " + NumeroFactura + "  de acuerdo a lo normado por la Resolución General AFIP 3749/2015. <br />Se solicita confirmar la recepción del presente. <br /> " + auxFirmaCC;
                        }

                        // Path.Combine with an empty company name returns the base folder itself,
                        // so exports then land directly in it.
                        String strPath = System.IO.Path.Combine(@"c:\zaltano_update\", EstaEmpresaNombre);
                        if (!System.IO.Directory.Exists(strPath))
                            System.IO.Directory.CreateDirectory(strPath);

                        String pdfFileName = System.IO.Path.Combine(strPath , filename + ".PDF");
                        crystalReport1.ExportToDisk(ExportFormatType.PortableDocFormat, pdfFileName);

                        mailTo = _args[2];
                        // An empty [2] means export only: no mail is sent, nothing is opened, and
                        // the form is not closed.
                        if (mailTo != String.Empty)
                        {
                            // Only the exact value "POP" selects sending by mail; any other value,
                            // or a missing key, opens the PDF with its associated program instead.
                            if (System.Configuration.ConfigurationManager.AppSettings["TipoServidor"] == "POP")
                            {

                                #region Email

                                String asuntoProg = System.Configuration.ConfigurationManager.AppSettings["Asunto"];
                                String nombreRemitente = System.Configuration.ConfigurationManager.AppSettings["NombreRemitente"];
                                String emailRemitente = System.Configuration.ConfigurationManager.AppSettings["EmailRemitente"];
                                String smtpServer = System.Configuration.ConfigurationManager.AppSettings["SmtpServer"];
                                String smtpUsuario = System.Configuration.ConfigurationManager.AppSettings["SmtpUsuario"];
                                String smtpPass = System.Configuration.ConfigurationManager.AppSettings["SmtpPassWord"];
                                String UseDefaultCredentials = System.Configuration.ConfigurationManager.AppSettings["UseDefaultCredentials"];
                                Boolean bUseDefaultCredentials = false;
                                // Only the text "1" enables default credentials, and the same rule
                                // applies to UsaSSL below.
                                if (UseDefaultCredentials == "1")
                                {
                                    bUseDefaultCredentials = true;
                                }

                                Boolean bUsaSSL = false;
                                // Only an empty setting falls back to the voucher number; a
                                // missing key leaves the subject null.
                                if (asuntoProg == String.Empty)
                                    asuntoProg = NumeroFactura;

                                if (System.Configuration.ConfigurationManager.AppSettings["UsaSSL"] == "1")
                                    bUsaSSL = true;


                                // Mail is sent only when puertoSSL is positive, which also
                                // replaces this default; with a value of 0 no message goes out,
                                // yet the form still closes.
                                int iPuertoSSL = 587;
                                //PuertoSLL, ej: 587
                                if (int.Parse(System.Configuration.ConfigurationManager.AppSettings["puertoSSL"].Trim()) > 0)
                                {
                                    iPuertoSSL = int.Parse(System.Configuration.ConfigurationManager.AppSettings["puertoSSL"].Trim());

                                    MessageBox.Show("nombreRemitente:" + nombreRemitente
                                        + "\nemailRemitente:" + emailRemitente
                                        + "\nsmtpServer:" + smtpServer
                                        + "\nsmtpUsuario:" + smtpUsuario
                                        + "\nbUsaSSL:" + bUsaSSL
                                        + "\npuertoSSL:" + iPuertoSSL
                                        + "\nmailTo:" + mailTo
                                        + "\nasunto:" + asuntoProg
                                        + "\ncuerpo:" + strAux
                                        + "\nattach" + pdfFileName
                                        + "\n"
                                        );

                                    // Failures are reported inside sendMailSMTP by a message box.
                                    sendMailSMTP(nombreRemitente, emailRemitente, smtpServer, smtpUsuario, smtpPass,
                                         bUsaSSL, iPuertoSSL, mailTo, asuntoProg, strAux, pdfFileName, bUseDefaultCredentials);
                                }

                                #endregion
                            }
                            else
                                Process.Start(pdfFileName);

                        // The form closes after the mailing or opening step, whether or not the
                        // send succeeded.
                        Close();
                    }
                }
            }

        }
        #endregion
    }


}
