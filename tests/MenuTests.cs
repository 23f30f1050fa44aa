using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;

namespace Briberen.Tests
{
    /// <summary>
    /// FormMain's context menu and settings file, the Diagram window and the About box.
    /// </summary>
    [TestFixture]
    public class MenuTests
    {
        [SetUp]
        public void EmptySettingsFolder()
        {
            Helpers.UseEmptySettingsFolder();
            // With no reachable port, tests that make no Device never connect.
            Helpers.UsePorts("/nonexistent/com1");
        }

        static void Click(FormMain form, string item)
        {
            Helpers.Field<MenuItem>(form, item).PerformClick();
        }

        [Test]
        public void ContextMenuItemsDoTheirJobs()
        {
            using (Device device = new Device())
            {
                FormMain form = new FormMain();
                form.Show();
                ControlPanel panel = Helpers.Field<ControlPanel>(form, "controlPanel1");
                ASTMDyna dyna = Helpers.Field<ASTMDyna>(form, "astmDyna");

                // Clicked before the device has answered, the relay item shows a message box,
                // answered with OK. Single fails if there is none or more than one.
                List<string> said = Helpers.WithDialogs(() => Click(form, "mnuSettingsRelay"),
                    (dialog, text) => Helpers.Press(dialog, "OK"));
                StringAssert.Contains("Дождитесь", said.Single());
                Assert.IsTrue(Helpers.Pump(() => dyna.isGetAll && panel.Connect, 20000), "connected");

                Click(form, "mnuWndTest");
                FormTest test = Helpers.Field<FormTest>(dyna, "formTest");
                // With no settings file, the test window takes its default bounds: the main
                // window's width, starting right below its 268-pixel height.
                Assert.AreEqual(new Rectangle(0, 268, 558, 402), test.Bounds);
                Click(form, "mnuSettingsCells");
                Assert.IsTrue(Helpers.Field<FormCells>(dyna, "formCells").Visible);
                // Opening the cells window hides the test window.
                Assert.IsFalse(test.Visible);
                Click(form, "mnuSettingsRelay");
                Assert.IsTrue(Helpers.Field<FormRelay>(dyna, "formRelay").Visible);
                Click(form, "mnuSettingsOther");
                Assert.IsTrue(Helpers.Field<FormMenu>(dyna, "formMenu").Visible);

                form.Location = new Point(100, 50);
                Click(form, "mnuWndSetDefault");
                Assert.AreEqual(new Point(0, 0), form.Location);
                // The default position is also written to the settings file at once.
                Assert.AreEqual(0, new Ini().Open().FormMainX);

                Click(form, "mnuSoundSystem");
                Assert.IsTrue(Helpers.Field<MenuItem>(form, "mnuSoundSystem").Checked);
                Assert.IsTrue(panel.Sound);
                Assert.IsTrue(new Ini().Open().Sound);
                // With system sound on, a key press blocks for its beep, so the elapsed time must
                // reach about 100 ms. The limit of 90 leaves room for timer coarseness.
                Stopwatch beep = Stopwatch.StartNew();
                Keys.Press(panel, Keys.Mode);
                Assert.GreaterOrEqual(beep.ElapsedMilliseconds, 90, "the key beeps for 100 ms");
                Click(form, "mnuSoundOff");
                Assert.IsTrue(Helpers.Field<MenuItem>(form, "mnuSoundOff").Checked);
                Assert.IsFalse(Helpers.Field<MenuItem>(form, "mnuSoundSystem").Checked);
                Assert.IsFalse(panel.Sound);
                Assert.IsFalse(new Ini().Open().Sound);

                // The About box is a form, not a MessageBox, so the recorded message is its
                // caption.
                said = Helpers.WithDialogs(() => Click(form, "mnuHelpAbout"), (dialog, text) => dialog.AcceptButton.PerformClick());
                Assert.AreEqual(new[] { "О программе" }, said);

                form.Location = new Point(30, 40);
                Click(form, "mnuExit");
                Assert.IsTrue(form.IsDisposed);
                // Exit disposes the form and saves the position it had at that moment.
                Assert.AreEqual(30, new Ini().Open().FormMainX);
            }
        }

        [Test]
        public void StoredPositionsAndSoundComeBackInsideTheScreen()
        {
            Ini ini = new Ini();
            ini.FormMainX = 5000; ini.FormMainY = 100; ini.FormMainW = 558; ini.FormMainH = 268;
            ini.FormSubX = -20; ini.FormSubY = 300; ini.FormSubW = 600; ini.FormSubH = 400;
            ini.Sound = true;
            ini.Save();
            FormMain form = new FormMain();
            form.Show();
            // X = 5000 is off screen, so it is pulled back to the working area's width minus the
            // 558-pixel window width. Y = 100 fits and stays.
            Assert.AreEqual(new Point(Screen.PrimaryScreen.WorkingArea.Width - 558, 100), form.Location);
            Assert.IsTrue(Helpers.Field<ControlPanel>(form, "controlPanel1").Sound);
            Assert.IsTrue(Helpers.Field<MenuItem>(form, "mnuSoundSystem").Checked);
            ISource sub = Helpers.Field<ASTMDyna>(form, "astmDyna");
            // The sub window's X of -20 is brought to 0, while its other stored values are kept.
            Assert.AreEqual(new Rectangle(0, 300, 600, 400), new Rectangle(sub.Left, sub.Top, sub.Width, sub.Height));
            form.Close();

            System.IO.File.WriteAllText(Helpers.SettingsFile, "<Ini><FormMainX>oops");
            form = new FormMain();
            // The location set before Show is replaced. A file that fails to parse means defaults,
            // so the form lands at (0, 0).
            form.Location = new Point(200, 200);
            form.Show();
            Assert.AreEqual(new Point(0, 0), form.Location, "a file that can't be read: default positions");
            form.Close();
        }

        [Test]
        public void DiagramRecordsTheLiveLoadAndItsChartZoomsAndPans()
        {
            using (Connected c = new Connected())
            {
                c.Dyna.ShowTest();
                FormTest test = Helpers.Field<FormTest>(c.Dyna, "formTest");
                DiagramGDI.DiagramGDI chart = Helpers.Field<DiagramGDI.DiagramGDI>(test, "diagram");
                Button start = Helpers.Field<Button>(test, "btnStart");
                start.PerformClick();
                Assert.AreEqual(FormTest.States.sProcess, test.state);
                c.Device.Load("600");
                Helpers.Pump(1500);
                int count = Helpers.Field<int>(chart, "Count");
                PointF[] points = Helpers.Field<PointF[]>(chart, "points");
                PointF last = points[count - 1];
                // Samples are 0.1 s apart on X. With 15 points, for example, the last lies 1.4 s
                // after the first.
                Assert.AreEqual((count - 1) / 10f, last.X - points[0].X, 1e-4, "10 points a second, x in seconds");
                // The range leaves room for the time the recording took to start and for the
                // pump's own lag.
                Assert.That(count, Is.InRange(10, 20));
                Assert.AreEqual(600f, last.Y);
                Assert.Greater(Helpers.Field<RectangleF>(chart, "worldRect").Bottom, 600f, "the Y axis grew");

                start.PerformClick();
                Assert.AreEqual(FormTest.States.sStop, test.state);
                count = Helpers.Field<int>(chart, "Count");
                Helpers.Pump(500);
                // Once the second click has stopped the recording, another half second adds no
                // points.
                Assert.AreEqual(count, Helpers.Field<int>(chart, "Count"));

                RectangleF before = Helpers.Field<RectangleF>(chart, "worldRect");
                Drag(chart, MouseButtons.Left, 20);
                RectangleF zoomed = Helpers.Field<RectangleF>(chart, "worldRect");
                Assert.Less(zoomed.Width, before.Width, "left drag zooms");
                Drag(chart, MouseButtons.Right, 20);
                RectangleF panned = Helpers.Field<RectangleF>(chart, "worldRect");
                // A pan shifts the view without changing its width.
                Assert.AreEqual(zoomed.Width, panned.Width, 1e-3);
                Assert.AreNotEqual(zoomed.X, panned.X, "right drag pans");

                start.PerformClick();
                // Pressing the relay key while recording asks one question. Answering Yes stops
                // the recording and opens the relay window.
                List<string> asked = Helpers.WithDialogs(() => Keys.Press(c.Panel, Keys.Relay),
                    (dialog, text) => Helpers.Press(dialog, "Yes"));
                StringAssert.Contains("запись диаграммы", asked.Single());
                Assert.AreEqual(FormTest.States.sStop, test.state);
                Assert.IsTrue(Helpers.Field<FormRelay>(c.Dyna, "formRelay").Visible);
            }
        }

        /// <summary>
        /// Presses at x = 100, moves dx to the right and releases there, all at y = 100, by calling
        /// Control's protected mouse handlers directly.
        /// </summary>
        static void Drag(Control chart, MouseButtons button, int dx)
        {
            foreach (var step in new[] { Tuple.Create("OnMouseDown", 100), Tuple.Create("OnMouseMove", 100 + dx), Tuple.Create("OnMouseUp", 100 + dx) })
                typeof(Control).GetMethod(step.Item1, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(chart,
                    new object[] { new MouseEventArgs(button, 1, step.Item2, 100, 0) });
        }

        [Test]
        public void AboutBoxShowsNameAndVersionAndClosesWithOK()
        {
            FormAbout about = new FormAbout();
            string shown = string.Join(" ", about.Controls.OfType<Label>().Select(l => l.Text));
            StringAssert.Contains("Briberen", shown);
            StringAssert.Contains("1.0.0.0", shown);
            DialogResult result = DialogResult.None;
            // ShowDialog blocks until the box closes, so the dialog timer presses the accept
            // button, which must give OK.
            Helpers.WithDialogs(() => result = about.ShowDialog(), (dialog, text) => dialog.AcceptButton.PerformClick());
            Assert.AreEqual(DialogResult.OK, result);
        }
    }
}
