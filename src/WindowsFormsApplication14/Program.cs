/*
 * Starts the report viewer application: with two or more command-line arguments it runs Form1 with
 * them on the message loop, and with fewer it returns at once without showing a window.
 */
using System;

using System.Windows.Forms;


namespace WindowsFormsApplication14
{
    static class Program
    {
        /// <summary>
        /// Punto de entrada principal para la aplicación.
        /// </summary>
        [STAThread]
        static void Main(String[] args)
        {
           
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            if (args.Length >= 2 )
            {
                Application.Run(new Form1(args));
            }
            else
            {
                if (args.Length != 2)
                    return;
                else
                    MessageBox.Show("Argumentos Incorrectos", "Visor de Reportes");
            }
        }
    }
}
