using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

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
        /// COM1 opens path; COM2..COM4 open nothing, so RS232 only ever finds the one port.
        /// </summary>
        public static void UsePorts(string com1)
        {
            Environment.SetEnvironmentVariable("COM1", com1);
            for (int i = 2; i <= 4; i++)
                Environment.SetEnvironmentVariable("COM" + i, "/nonexistent/com" + i);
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

        public static void Pump(int ms)
        {
            Pump(() => false, ms);
        }

        public static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic |
                BindingFlags.Public).GetValue(o);
        }

        /// <summary>
        /// Runs action while a timer answers each modal dialog it opens: answer gets the dialog and
        /// its message (a MessageBox's text, else its caption). Returns the messages in order.
        /// </summary>
        public static List<string> WithDialogs(Action action, Action<Form, string> answer)
        {
            List<string> messages = new List<string>();
            HashSet<Form> seen = new HashSet<Form>();
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
            t.Interval = 100;
            t.Tick += delegate
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (!f.Modal || !f.Visible || seen.Contains(f)) continue;
                    seen.Add(f);
                    FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    string message = text != null ? (string)text.GetValue(f) : f.Text;
                    messages.Add(message);
                    answer(f, message);
                }
            };
            t.Start();
            try { action(); }
            finally { t.Stop(); t.Dispose(); }
            return messages;
        }

        /// <summary>
        /// Presses the dialog's button with the given text (a MessageBox's Yes, No or OK).
        /// </summary>
        public static void Press(Form dialog, string button)
        {
            dialog.Controls.OfType<Button>().First(b => b.Text == button).PerformClick();
        }
    }

    /// <summary>
    /// The stand-in dynamometer (stubs/dyna) on a link of its own, as the tests start it.
    /// </summary>
    class Device : IDisposable
    {
        public readonly string Link;
        Process process;
        StringBuilder log = new StringBuilder();

        public Device()
        {
            Link = Path.Combine(Path.GetTempPath(), "briberen-test-" + Guid.NewGuid().ToString("N"));
            string dir = Path.GetDirectoryName(typeof(Device).Assembly.Location);
            ProcessStartInfo psi = new ProcessStartInfo(Path.Combine(dir, "../../stubs/dyna/dyna"), Link);
            psi.UseShellExecute = false;
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            process = Process.Start(psi);
            process.ErrorDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
            process.OutputDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
            process.BeginErrorReadLine();
            process.BeginOutputReadLine();
            Assert.IsTrue(Helpers.Pump(() => Log.Contains("/dev/pts/"), 5000), "the stand-in prints its pseudo-terminal");
            Helpers.UsePorts(Link);
        }

        public string Log
        {
            get { lock (log) return log.ToString(); }
        }

        /// <summary>
        /// A load typed on the stand-in's input, in the current cell's unit.
        /// </summary>
        public void Load(string line)
        {
            process.StandardInput.WriteLine(line);
            process.StandardInput.Flush();
        }

        public void Signal(string signal)
        {
            Process.Start("kill", "-" + signal + " " + process.Id).WaitForExit();
        }

        public void Dispose()
        {
            Signal("CONT");
            process.Kill();
            process.WaitForExit();
            File.Delete(Link);
        }
    }

    /// <summary>
    /// Each test starts with a new stand-in device and ASTMDyna connected to it.
    /// </summary>
    public abstract class ConnectedTests
    {
        internal Connected c;

        [SetUp]
        public void Start()
        {
            c = new Connected();
        }

        [TearDown]
        public void Stop()
        {
            c.Dispose();
        }
    }

    /// <summary>
    /// ASTMDyna with its ControlPanel, joined as FormMain joins them, connected to a stand-in.
    /// </summary>
    class Connected : IDisposable
    {
        public readonly Device Device = new Device();
        public readonly ControlPanel Panel = new ControlPanel();
        public readonly ASTMDyna Dyna;

        public Connected()
        {
            Dyna = new ASTMDyna(Panel);
            Dyna.Connect();
            Assert.IsTrue(Helpers.Pump(() => Dyna.isGetAll && Panel.Connect, 20000), "loaded from the device");
        }

        public DeviceState State
        {
            get { return Helpers.Field<DeviceState>(Dyna, "deviceState"); }
        }

        public void Dispose()
        {
            Dyna.Disconnect();
            Device.Dispose();
        }
    }
}

namespace Briberen.Tests
{
    static class Keys
    {
        public static readonly System.Drawing.Point Menu = new System.Drawing.Point(413, 130);
        public static readonly System.Drawing.Point LinUp = new System.Drawing.Point(407, 85);
        public static readonly System.Drawing.Point LinDn = new System.Drawing.Point(407, 182);
        public static readonly System.Drawing.Point Relay = new System.Drawing.Point(366, 125);
        public static readonly System.Drawing.Point Units = new System.Drawing.Point(463, 126);
        public static readonly System.Drawing.Point Mode = new System.Drawing.Point(446, 72);
        public static readonly System.Drawing.Point Esc = new System.Drawing.Point(510, 117);
        public static readonly System.Drawing.Point Max = new System.Drawing.Point(509, 161);
        public static readonly System.Drawing.Point Zero = new System.Drawing.Point(441, 204);

        /// <summary>
        /// The mouse moves onto the point of the panel and the left button goes down there.
        /// </summary>
        public static void Press(ControlPanel panel, System.Drawing.Point p)
        {
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0);
            foreach (string name in new[] { "OnMouseMove", "OnMouseDown", "OnMouseUp" })
                typeof(Control).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, new object[] { e });
        }
    }
}
