using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Briberen.Tests
{
    static class Helpers
    {
        public static string SettingsFile
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    Path.Combine("Briberen", "Briberen.xml"));
            }
        }

        /// <summary>
        /// Points the application-data folder at a new empty one, so no test sees another's file.
        /// </summary>
        public static void UseEmptySettingsFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "briberen-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
        }

        /// <summary>
        /// Runs the message loop until cond holds or ms have passed; returns cond.
        /// </summary>
        public static bool Pump(Func<bool> cond, int ms)
        {
            int start = Environment.TickCount;
            while (!cond())
            {
                if (Environment.TickCount - start > ms) return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }
    }
}
