/*
 * Checks the packet layer against hand-built byte arrays: encoding a request, decoding a device
 * frame and computing the checksum. It also checks DeviceState's conversion between counts and
 * real values.
 */
using System;
using NUnit.Framework;

namespace Briberen.Tests
{
    [TestFixture]
    public class ProtocolTests
    {
        [Test]
        public void BuildTxPkgWritesTheRequestWithAZeroSumChecksum()
        {
            Protocol.TFromHost tx = new Protocol.TFromHost();
            byte[] buf = new byte[8];
            Protocol.BuildTxPkg(ref tx, ref buf, Protocol.SET_RELE1, 0x01020304, 1);

            // The 32-bit parameter 0x01020304 lands low byte first, as 4, 3, 2, 1.
            Assert.AreEqual(new byte[] { 99, 31, 4, 3, 2, 1, 1 }, new ArraySegment<byte>(buf, 0, 7));
            int sum = 0;
            foreach (byte b in buf) sum += b;
            // The checksum byte makes the sum of all eight bytes a multiple of 256.
            Assert.AreEqual(0, sum & 0xFF);
            Assert.AreEqual(buf[7], tx.Crc);
        }

        [Test]
        public void ConvertArr2RxReadsADeviceFrame()
        {
            byte[] frame = { 100, Protocol.GET_CELL, 0xF4, 0x01, 0x70, 0x01, 2, 0 };
            // The checksum is computed over the frame while its last byte is still zero.
            frame[7] = RS232.CalcCRC(frame);
            Protocol.TToHost rx = new Protocol.TToHost();
            Protocol.ConvertArr2Rx(ref frame, ref rx);

            Assert.AreEqual(100, rx.Id);
            Assert.AreEqual(Protocol.GET_CELL, rx.Cmd);
            // Bytes F4, 01, 70, 01 read low byte first give 0x017001F4.
            Assert.AreEqual(0x017001F4, rx.Param4);
            Assert.AreEqual(2, rx.Param1);
            Assert.AreEqual(2, rx.Counter);
        }

        [Test]
        public void CalcCRCIsTheTwosComplementOfTheByteSum()
        {
            // 0x10 + 0x20 = 0x30, and 0x100 - 0x30 = 0xD0. 0x80 + 0x80 wraps to 0, whose
            // complement is 0.
            Assert.AreEqual(0xD0, RS232.CalcCRC(new byte[] { 0x10, 0x20 }));
            Assert.AreEqual(0, RS232.CalcCRC(new byte[] { 0x80, 0x80 }));
        }
    }

    [TestFixture]
    public class DeviceStateTests
    {
        [Test]
        public void CountsAndRealValuesConvertBothWays()
        {
            DeviceState ds = new DeviceState();
            ds.CurrScale = 1000;
            // The pairs scale linearly. 209715 counts is half of scale 1000, and 167772 counts is
            // 0.4 of scale 500. With Base set to 838860, 419430 counts is half of the base and
            // gives 500 at scale 1000.
            Assert.AreEqual(500f, ds.AdcToReal(209715), 0.001f);
            Assert.AreEqual(209715, ds.RealToAdc(500f));
            ds.CurrScale = 500;
            Assert.AreEqual(167772, ds.RealToAdc(200f));

            // A device that reports a base of its own converts against it.
            ds.Base = 838860;
            ds.CurrScale = 1000;
            Assert.AreEqual(500f, ds.AdcToReal(419430), 0.001f);
            Assert.AreEqual(419430, ds.RealToAdc(500f));
        }
    }
}
