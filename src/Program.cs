/*
 * Starts the application with a single running instance enforced by a named mutex. Form1 runs when
 * the first argument is "statmng", and FormMain runs otherwise.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace Briberen
{
    static class Program
    {
        /// <summary>
        /// Główny punkt wejścia dla aplikacji.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string Mname = "evredorisrunning";
            bool res = false;

            // res is false when another process already holds the name, so a warning is shown and
            // the program exits.
            Mutex m = new Mutex(true, Mname, out res);
            if (!res)
            {
                MessageBox.Show("Приложение уже запущено!", "Предупреждение", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            if (args.Length > 0 && args[0] == "statmng")
                Application.Run(new Form1());
            else
                Application.Run(new FormMain());

            // Releases the mutex only after the message loop ends.
            m.Close();
        }
    }
}
