using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NUnit.Framework;

namespace Briberen.Tests
{
    /// <summary>
    /// The main window and its panel: start, the key hit map.
    /// </summary>
    [TestFixture]
    public class FormMainTests
    {
        /// <summary>
        /// Runs before every test, so a settings file written by one test is never read by the
        /// next.
        /// </summary>
        [SetUp]
        public void EmptySettingsFolder()
        {
            Helpers.UseEmptySettingsFolder();
        }

        [Test]
        public void EachKeysSquareRaisesThatKeysEventAndBlackRaisesNone()
        {
            // Each key event gets one handler that appends its key's name, so the final list shows
            // which events fired and in what order.
            ControlPanel panel = new ControlPanel();
            List<string> raised = new List<string>();
            panel.EBtnMenuClick += delegate { raised.Add("Menu"); };
            panel.EBtnLinUpClick += delegate { raised.Add("LinUp"); };
            panel.EBtnLinDnClick += delegate { raised.Add("LinDn"); };
            panel.EBtnRelayClick += delegate { raised.Add("Relay"); };
            panel.EBtnUnitsClick += delegate { raised.Add("Units"); };
            panel.EBtnModeClick += delegate { raised.Add("Mode"); };
            panel.EBtnEscClick += delegate { raised.Add("Esc"); };
            panel.EBtnMaxClick += delegate { raised.Add("Max"); };
            panel.EBtn0Click += delegate { raised.Add("0"); };

            // The top-left corner lies on no key and must add nothing to the list.
            Keys.Press(panel, new Point(10, 10));
            Keys.Press(panel, Keys.Menu); Keys.Press(panel, Keys.LinUp); Keys.Press(panel, Keys.LinDn);
            Keys.Press(panel, Keys.Relay); Keys.Press(panel, Keys.Units); Keys.Press(panel, Keys.Mode);
            Keys.Press(panel, Keys.Esc); Keys.Press(panel, Keys.Max); Keys.Press(panel, Keys.Zero);
            Keys.Press(panel, new Point(300, 250));
            // A press dragged off the panel, which keeps the mouse meanwhile, is on no key.
            Keys.Press(panel, new Point(-20, 300));
            // Exact equality proves that each of the nine key points raised its own event once, in
            // press order, and that the three off-key presses raised none.
            Assert.AreEqual(new[] { "Menu", "LinUp", "LinDn", "Relay", "Units", "Mode", "Esc", "Max", "0" }, raised);
        }

        /// <summary>
        /// How far the panel's value picture is cleared from the left: up to the leftmost glyph.
        /// </summary>
        static int ClearedWidth(ControlPanel panel, float value)
        {
            panel.Value = value;
            // Calls the private tick handler at once instead of waiting for the timer, so the
            // picture shows Value before it is read.
            typeof(ControlPanel).GetMethod("UpdateTimer_Tick", System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.NonPublic).Invoke(panel, new object[] { null, EventArgs.Empty });
            Bitmap b = (Bitmap)Helpers.Field<PictureBox>(panel, "pbValue").Image;
            // The pixel at (0, 0) is taken as the background. x walks right along the top row
            // until a pixel differs, so a glyph that starts further left gives a smaller result.
            Color back = b.GetPixel(0, 0);
            int x = 0;
            while (x < b.Width && b.GetPixel(x, 0) == back) x++;
            return x;
        }

        [Test]
        public void ANegativeValueIsDrawnWithItsMinusAboveAndBelowOne()
        {
            ControlPanel panel = new ControlPanel();
            panel.Scale = 500;
            // A minus drawn ahead of the digits puts the first non-background column further left
            // than for the positive value, so the cleared width must be smaller. The second pair
            // checks the same below one.
            Assert.Less(ClearedWidth(panel, -12.5f), ClearedWidth(panel, 12.5f), "minus before 12,50");
            Assert.Less(ClearedWidth(panel, -0.5f), ClearedWidth(panel, 0.5f), "minus before 0,50");
            panel.Dispose();
            // Read after Dispose: both private timers must be stopped, not merely left for
            // collection.
            Assert.IsFalse(Helpers.Field<Timer>(panel, "UpdateTimer").Enabled, "the panel's timers stop with it");
            Assert.IsFalse(Helpers.Field<Timer>(panel, "BlinkTimer").Enabled);
        }

        [Test]
        public void FormMainStartsConnectsAndClosesWithTheSettingsSaved()
        {
            using (Device device = new Device())
            {
                FormMain form = new FormMain();
                form.Show();
                ControlPanel panel = Helpers.Field<ControlPanel>(form, "controlPanel1");
                Assert.AreEqual(new Size(558, 268), panel.Size);
                Assert.AreEqual(new Size(558, 268), form.Size);
                Assert.AreEqual(new Point(0, 0), form.Location, "no settings file: default position");
                Assert.IsTrue(Helpers.Pump(() => panel.Connect && panel.Scale == 500, 20000), "connected");
                form.Left = 40;
                form.Close();
                Ini saved = new Ini().Open();
                Assert.IsNotNull(saved);
                Assert.AreEqual(40, saved.FormMainX);
                // Close writes the settings file. The secondary window's stored Y equals the panel
                // height of 268 and its width the panel width of 558, so by default it sits
                // directly under the main window at the same width.
                Assert.AreEqual(268, saved.FormSubY);
                Assert.AreEqual(558, saved.FormSubW);
                Assert.AreEqual(402, saved.FormSubH);
            }
        }
    }
}
