/*
 * Drives a connected ASTMDyna and its ControlPanel through c.Device, c.Panel, c.Dyna and c.State
 * from the base fixture. Each test feeds loads, link signals or key presses to the device. It then
 * pumps the message loop with Helpers.Pump until the panel shows the expected result or the
 * timeout in milliseconds runs out.
 */
using System;
using System.Windows.Forms;
using NUnit.Framework;

namespace Briberen.Tests
{
    /// <summary>
    /// ASTMDyna and ControlPanel against the stand-in device.
    /// </summary>
    [TestFixture]
    public class DeviceTests : ConnectedTests
    {

        static string CellInfo(ControlPanel panel)
        {
            return Helpers.Field<Label>(panel, "lblCellInfo").Text;
        }

        [Test]
        public void LoadingEndsConnectedWithTheCurrentCellOnThePanel()
        {
            Assert.AreEqual(1, c.Panel.CellNum);
            Assert.AreEqual(Protocol.CELL_TYPE_P, c.Panel.CellType);
            Assert.AreEqual(500, c.Panel.Scale);
            Assert.AreEqual(Protocol.CELL_UNIT_KN, c.Panel.CellUnit);
            // The caption arrives asynchronously, so the check pumps for up to 2 s and reports the
            // last text if it fails.
            Assert.IsTrue(Helpers.Pump(() => CellInfo(c.Panel) == "1.p - 500 кН", 2000), CellInfo(c.Panel));
            DeviceState s = c.State;
            Assert.AreEqual(new[] { 500, 1000, 0, 0 }, s.CellScales);
            Assert.AreEqual(new[] { 112, 99, 0, 0 }, s.CellTypes);
            Assert.AreEqual(9, s.LinCount);
            // Raw 209715 is the 250-unit threshold at scale 500: 250 × 419430 / 500 = 209715.
            Assert.AreEqual(209715, s.Rele1);
            Assert.IsTrue(s.Rele1En);
            Assert.AreEqual(12345, s.SerialNum);
            Assert.AreEqual(0x0102, s.FirmWare);
            Assert.Greater(c.Panel.Time, 0);
        }

        [Test]
        public void ATypedLoadReachesThePanelAndPeakModeShowsTheMax()
        {
            c.Device.Load("123.456");
            // The typed 123.456 must arrive as exactly 123.46f, which checks rounding to two
            // decimals on the way.
            Assert.IsTrue(Helpers.Pump(() => c.Panel.Value == 123.46f, 3000), "value " + c.Panel.Value);
            Assert.IsFalse(c.Panel.IsRelay);
            Assert.IsTrue(c.Panel.CanRelay);
            // 250 is 50 % of scale 500; 123.46 is below it, so the relay flag stays off.
            Assert.AreEqual(250f, c.Panel.RelayValue, 0.01f);

            c.Device.Load("300");
            Assert.IsTrue(Helpers.Pump(() => c.Panel.Value == 300f, 3000), "value " + c.Panel.Value);
            Assert.IsTrue(c.Panel.IsRelay, "300 is past the relay threshold");

            Keys.Press(c.Panel, Keys.Max);
            Assert.IsTrue(Helpers.Pump(() => c.Panel.IsMax && c.Panel.Max == 300f, 3000), "peak mode");
            Keys.Press(c.Panel, Keys.Max);
            Assert.IsTrue(Helpers.Pump(() => !c.Panel.IsMax, 3000), "peak mode off");
        }

        [Test]
        public void ASilentLinkDisconnectsAndItsReturnConnectsAgain()
        {
            // After STOP the link falls silent; within 5 s the panel must drop the connection and
            // the state's current scale must read 0.
            c.Device.Signal("STOP");
            Assert.IsTrue(Helpers.Pump(() => !c.Panel.Connect, 5000), "disconnected");
            Assert.AreEqual(0, c.State.CurrScale);
            // Keeps the link silent for another 1.5 s before CONT restores it; reconnecting
            // reloads all settings (isGetAll) and may take up to 15 s.
            Helpers.Pump(1500);
            c.Device.Signal("CONT");
            Assert.IsTrue(Helpers.Pump(() => c.Dyna.isGetAll && c.Panel.Connect, 15000), "connected again");
            Assert.AreEqual(500, c.Panel.Scale);
        }

        [Test]
        public void PanelKeysReachTheDeviceAsSetKey()
        {
            c.Device.Load("100");
            Assert.IsTrue(Helpers.Pump(() => c.Panel.Value == 100f, 3000));
            Keys.Press(c.Panel, Keys.Zero);
            Assert.IsTrue(Helpers.Pump(() => c.Panel.ZeroState == Protocol.ZERO_STATE_EN && c.Panel.Value == 0f, 3000), "zero on");
            Keys.Press(c.Panel, Keys.LinUp);
            Assert.IsTrue(Helpers.Pump(() => c.Panel.LinState == Protocol.LIN_STATE_UP, 3000), "linearisation up");
            Keys.Press(c.Panel, Keys.LinDn);
            Assert.IsTrue(Helpers.Pump(() => c.Panel.LinState == Protocol.LIN_STATE_DN, 3000), "linearisation down");
            Keys.Press(c.Panel, Keys.Mode);
            Helpers.Pump(500);
            Keys.Press(c.Panel, Keys.Esc);
            Helpers.Pump(500);
            // The trailing space in the pattern stops a short key code from matching as the prefix
            // of a longer number.
            foreach (int key in new[] { Protocol.KEY_NULL, Protocol.KEY_LINUP, Protocol.KEY_LINDN, Protocol.KEY_MODE, Protocol.KEY_ESC })
                StringAssert.Contains("request 50 param4 " + key + " ", c.Device.Log);
        }
    }
}
