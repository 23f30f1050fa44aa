/*
 * Runs RS232 and the StatMng window against a pseudo-terminal pair made by socat, writing to and
 * reading from its far end. PtyPair deletes two temporary file names so socat can create its links
 * there. It opens the far link once for reading and once for writing, and collects what arrives on
 * a background thread. It then points COM1 at the near link, which the code under test opens. Each
 * RS232 test gets a new pair and disconnects its port before the pair is torn down, and waits run
 * through Helpers.Pump so events raised through the message loop are handled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace Briberen.Tests
{
    /// <summary>
    /// A pseudo-terminal pair from socat: the program opens End (as COM1), the test writes to and
    /// reads from the other end.
    /// </summary>
    class PtyPair : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates an empty file. The constructor deletes it so that only socat's
        /// link ends up at that path.
        /// </summary>
        public readonly string End = Path.GetTempFileName();
        readonly string other = Path.GetTempFileName();
        Process socat;
        FileStream input, output;
        Thread reader;
        List<byte> received = new List<byte>();

        public PtyPair()
        {
            File.Delete(End);
            File.Delete(other);
            socat = Process.Start("socat", "pty,raw,echo=0,link=" + End + " pty,raw,echo=0,link=" + other);
            // socat starts asynchronously, so the links exist only once it has made both
            // terminals.
            Assert.IsTrue(Helpers.Pump(() => File.Exists(End) && File.Exists(other), 5000), "socat's links");
            // One stream a direction: a FileStream's buffer is not shared safely by two threads.
            input = new FileStream(other, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            output = new FileStream(other, FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
            // Reads until the stream ends or fails, which happens once socat is killed or the
            // streams are disposed. The exception is swallowed so that teardown does not fault the
            // thread.
            reader = new Thread(() =>
            {
                byte[] buf = new byte[256];
                int n;
                try
                {
                    while ((n = input.Read(buf, 0, buf.Length)) > 0)
                        lock (received) received.AddRange(buf.Take(n));
                }
                catch (Exception) { }
            });
            // As a background thread, it never keeps the test process alive while Read is still
            // blocked.
            reader.IsBackground = true;
            reader.Start();
            Helpers.UsePorts(End);
        }

        public void Write(params byte[] bytes)
        {
            output.Write(bytes, 0, bytes.Length);
            output.Flush();
        }

        public byte[] Received
        {
            // ToArray under the lock gives a snapshot that the reader cannot change while a test
            // inspects it.
            get { lock (received) return received.ToArray(); }
        }

        public void Dispose()
        {
            // socat is stopped first, so its terminals close before the streams are disposed.
            socat.Kill();
            socat.WaitForExit();
            input.Dispose();
            output.Dispose();
        }
    }

    /// <summary>
    /// RS232's public calls on a pseudo-terminal.
    /// </summary>
    [TestFixture]
    public class RS232Tests
    {
        PtyPair pty;
        RS232 rs;
        List<byte[]> packets;

        [SetUp]
        public void Open()
        {
            pty = new PtyPair();
            packets = new List<byte[]>();
        }

        [TearDown]
        public void Close()
        {
            // The port under test is closed before the pair it reads from is torn down.
            if (rs != null) rs.Disconnect();
            rs = null;
            pty.Dispose();
        }

        void Listen(RS232 port)
        {
            rs = port;
            // A copy of each packet is stored, so a test inspects the packet as it was when
            // raised.
            rs.ERxComplete += (s, p, buf) => { lock (packets) packets.Add((byte[])buf.Clone()); };
        }

        int Count
        {
            get { lock (packets) return packets.Count; }
        }

        static byte[] Frame(byte id, byte cmd)
        {
            // Eight bytes: id, command, five payload bytes, and a checksum computed while the last
            // byte is still zero.
            byte[] f = { id, cmd, 1, 2, 3, 4, 5, 0 };
            f[7] = RS232.CalcCRC(f);
            return f;
        }

        [Test]
        public void PacketsReachERxCompleteAndTheAnswerGoesBackAfterEach()
        {
            Listen(new RS232());
            // A result of 1 means a port opened. With COM2 to COM4 set to paths that do not exist,
            // that port must be COM1.
            Assert.AreEqual(1, rs.Connect());
            Assert.AreEqual("COM1", rs.Port);
            rs.Answer = new byte[] { 7, 8, 9 };
            pty.Write(0xFF, 1, 2, 3, 4, 5, 6, 7);
            // The 3-byte Answer goes back once per packet: 3 bytes after the first, 6 after the
            // second.
            Assert.IsTrue(Helpers.Pump(() => Count == 1 && pty.Received.Length == 3, 3000));
            Assert.IsTrue(rs.IsConnect);
            pty.Write(0xFF, 9, 9, 9, 9, 9, 9, 9);
            Assert.IsTrue(Helpers.Pump(() => Count == 2 && pty.Received.Length == 6, 3000));
            Assert.AreEqual(new byte[] { 0xFF, 1, 2, 3, 4, 5, 6, 7 }, packets[0]);
            Assert.AreEqual(new byte[] { 7, 8, 9, 7, 8, 9 }, pty.Received);
            // Two more bytes written out bring the far end's total from 6 to 8.
            Assert.AreEqual(1, rs.SendPackage(new byte[] { 5, 6 }), "a write that went out");
            Assert.IsTrue(Helpers.Pump(() => pty.Received.Length == 8, 3000));
        }

        [Test]
        public void ByOneFalseReadsTheWholeQueueAtOnce()
        {
            Listen(new RS232());
            rs.ByOne = false;
            Assert.AreEqual(1, rs.Connect());
            rs.Answer = new byte[] { 1 };
            // Two 8-byte packets arrive in one write. Both are raised, and each gets the 1-byte
            // answer.
            pty.Write(0xFF, 1, 1, 1, 1, 1, 1, 1, 0xFF, 2, 2, 2, 2, 2, 2, 2);
            Assert.IsTrue(Helpers.Pump(() => Count == 2 && pty.Received.Length == 2, 3000), Count + " " + pty.Received.Length);
            Assert.AreEqual(2, packets[1][1]);
        }

        [Test]
        public void BadHeadersAndChecksumsAreDropped()
        {
            // The device's settings, as ASTMDyna opens the port: Id 100 and the checksum.
            Listen(new RS232(10, 57600, 8, 0, 0, 8, 100, 0, true, false, true));
            Assert.AreEqual(1, rs.Connect());
            byte[] bad = Frame(100, 1);
            bad[7]++;
            // A short run starting with 99 instead of id 100 comes first, then a frame whose
            // checksum is off by one. Both are dropped, and only the valid frame is raised.
            pty.Write(99, 1, 2);
            pty.Write(bad);
            pty.Write(Frame(100, 2));
            Assert.IsTrue(Helpers.Pump(() => Count == 1, 3000));
            // Waits a little longer to confirm that nothing else arrives.
            Helpers.Pump(300);
            Assert.AreEqual(1, Count);
            Assert.AreEqual(Frame(100, 2), packets[0]);
            Assert.IsTrue(rs.IsConnect);

            // Eight bytes that are no header move the link on, though no one handles EBadFormat.
            pty.Write(Frame(99, 1));
            // The 500 ms limit is what tells this case apart from the silence timeout.
            Assert.IsTrue(Helpers.Pump(() => !rs.IsConnect, 500), "the port opened anew, before a second of silence would");
        }

        [Test]
        public void ConnectWithNoPortGivesZero()
        {
            Helpers.UsePorts("/nonexistent/com1");
            RS232 none = new RS232();
            Assert.AreEqual(0, none.Connect());
            // Port stays empty when nothing opened.
            Assert.AreEqual("", none.Port);

            // A path that opens but is no serial line: its setup fails and it is closed again.
            Helpers.UsePorts("/dev/null");
            RS232 notSerial = new RS232();
            Assert.AreEqual(0, notSerial.Connect());
            // Disconnect after a failed Connect must not throw.
            notSerial.Disconnect();
        }

        [Test]
        public void APortThatComesBackIsOpenedAgain()
        {
            Listen(new RS232());
            int opened = 0;
            // Counts each time the port opens.
            rs.EOpenPort += (s, p) => opened++;
            Assert.AreEqual(1, rs.Connect());
            // A second of silence closes the port, and while COM1 is gone no port opens.
            Helpers.UsePorts("/nonexistent/com1");
            // 2.5 seconds runs past the one-second silence that closes the port, while COM1 is
            // unreachable.
            Helpers.Pump(2500);
            Helpers.UsePorts(pty.End);
            // Once COM1 points back at the pair, the port opens a second time and packets flow
            // again.
            Assert.IsTrue(Helpers.Pump(() => opened == 2, 4000), "opened again");
            pty.Write(0xFF, 1, 2, 3, 4, 5, 6, 7);
            Assert.IsTrue(Helpers.Pump(() => Count == 1, 3000));
        }

        [Test]
        public void DisconnectStopsTheReadingThread()
        {
            Listen(new RS232());
            bool? state = null;
            rs.EConnect += (s, p, connected) => state = connected;
            Assert.AreEqual(1, rs.Connect());
            pty.Write(0xFF, 1, 2, 3, 4, 5, 6, 7);
            Assert.IsTrue(Helpers.Pump(() => Count == 1, 3000));
            rs.Disconnect();
            // Disconnect raises EConnect with false.
            Assert.AreEqual(false, state);
            Assert.IsFalse(rs.IsConnect);
            pty.Write(0xFF, 1, 2, 3, 4, 5, 6, 7);
            Helpers.Pump(500);
            // Bytes written after Disconnect are not raised.
            Assert.AreEqual(1, Count);
        }
    }

    /// <summary>
    /// The StatMng serial test window through its own button.
    /// </summary>
    [TestFixture]
    public class StatMngTests
    {
        [Test]
        public void ItsButtonOpensThePortAndEachPacketIsShownAndAnswered()
        {
            using (PtyPair pty = new PtyPair())
            {
                Form1 form = new Form1();
                form.Show();
                Label time = Helpers.Field<Label>(form, "label1");
                PictureBox picture = Helpers.Field<PictureBox>(form, "pictureBox1");
                // The first packet comes while the "Port" message is still open.
                List<string> messages = Helpers.WithDialogs(
                    () => Helpers.Field<Button>(form, "btn_connectStatMng").PerformClick(),
                    (dialog, text) =>
                    {
                        // The packet is written while the port message is still open. The handler
                        // then waits for the window's 20-byte answer before pressing OK.
                        pty.Write(0xFF, 1, 2, 3, 4, 5, 6, 7);
                        Helpers.Pump(() => pty.Received.Length == 20, 3000);
                        Helpers.Press(dialog, "OK");
                    });
                Assert.AreEqual(new[] { "Port : COM1" }, messages);
                // label1 is the label's initial text, so a change shows that the packet's time was
                // written.
                Assert.IsTrue(Helpers.Pump(() => pty.Received.Length == 20 && picture.Image != null && time.Text != "label1", 3000));
                Image first = picture.Image;

                // A packet that comes while the first is still drawn is not shown.
                Helpers.Pump(() => !Helpers.Field<Thread>(form, "drawThread").IsAlive, 3000);
                pty.Write(0xFF, 1, 2, 3, 4, 5, 6, 7);
                // The second packet gets its own 20-byte answer.
                Assert.IsTrue(Helpers.Pump(() => pty.Received.Length == 40, 3000));
                Assert.IsTrue(form.Visible);
                // Reading Width on a disposed Image throws ArgumentException, which counts as
                // released.
                Assert.IsTrue(Helpers.Pump(() => { try { return first.Width < 0; } catch (ArgumentException) { return true; } }, 3000),
                    "the previous picture is released");

                messages = Helpers.WithDialogs(() =>
                {
                    // Eight bytes that do not start with 0xFF make the window show one message.
                    pty.Write(1, 2, 3, 4, 5, 6, 7, 8);
                    Helpers.Pump(1500);
                }, (dialog, text) => Helpers.Press(dialog, "OK"));
                Assert.AreEqual(new[] { "Fall" }, messages);

                // A second press opens the first free port again, and closing the window frees it.
                messages = Helpers.WithDialogs(() => Helpers.Field<Button>(form, "btn_connectStatMng").PerformClick(),
                    (dialog, text) => Helpers.Press(dialog, "OK"));
                Assert.AreEqual(new[] { "Port : COM1" }, messages);
                form.Close();
                RS232 next = new RS232();
                // After Close, COM1 is free again, so a new RS232 opens it.
                Assert.AreEqual(1, next.Connect());
                next.Disconnect();
            }
        }
    }
}
