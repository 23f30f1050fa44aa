using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Briberen
{
    public partial class Form1 : Form
    {
        Thread drawThread;
        RS232 rs232;

        public Form1()
        {
            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
        }

        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (rs232 != null) rs232.Disconnect();
        }

        private void btn_connectStatMng_Click(object sender, EventArgs e)
        {
            InitStatMng();
        }

        /// <summary>
        /// The handlers are attached before Connect because Open raises EConnect and EOpenPort
        /// while it scans the ports. A port opened by an earlier click is closed first.
        /// </summary>
        private void InitStatMng()
        {
            //******** OPEN COM AND ADD EVENT ******//
            if (rs232 != null) rs232.Disconnect();
            rs232 = new RS232();
            rs232.ERxComplete += new RS232.RxCompleteDelegate(StatMng_ERxComplete);
            rs232.ETimeout += new RS232.TimeoutDelegate(StatMng_ETimeout);
            rs232.EBadFormat += new RS232.BadFormatDelegate(StatMng_EBadFormat);
            rs232.EOpenPort += new RS232.OpenPortDelegate(StatMng_EOpenPort);
            rs232.EConnect += new RS232.ConnectDelegate(StatMng_EConnect);
            // Connect returns 1 once a COM port handle opens and the reading thread starts, and 0
            // when none of COM1 to COM4 opens.
            int b = rs232.Connect();


             // Five values of four bytes each give a 20-byte reply. With all values zero, the
             // reply is 20 zero bytes.
             double[] a =  { 0, 0, 0, 0, 0 };
             byte[] data = new byte[20];

             for (int i = 0; i < 5; i++)
             {
                 data[i * 4 + 0] = (byte)a[i]; a[i] /= 0x100;
                 data[i * 4 + 1] = (byte)a[i]; a[i] /= 0x100;
                 data[i * 4 + 2] = (byte)a[i]; a[i] /= 0x100;
                 data[i * 4 + 3] = (byte)a[i]; a[i] = 500;
             }

             // The reading thread writes Answer back to the device after every complete packet.
             rs232.Answer = data;
            if (b > 0)
            {
                MessageBox.Show("Port : " + rs232.Port);
            }
        }

        void StatMng_EConnect(RS232 sender, string Port, bool State)   ///kết nối
        {
        }

        /// <summary>
        /// This is raised on the serial reading thread. A packet that arrives while Operation is
        /// still running is not displayed.
        /// </summary>
        void StatMng_ERxComplete(RS232 sender, string Port, byte[] RxBuf)//nhận trọn gói
        {
            if (this.drawThread == null || drawThread.IsAlive == false)
            {
                drawThread = new Thread(Operation);
                drawThread.Priority = ThreadPriority.Highest;
                drawThread.Start(sender);
            }
        }

        void Operation(object obj)
        {
            RS232 rs232 = obj as RS232;
            Bitmap b = new Bitmap(pictureBox1.Width, pictureBox1.Height);
            Graphics g = Graphics.FromImage(b);
            Image old = pictureBox1.Image;
            pictureBox1.Image = b;

            string str = "";
            // The first five bytes of Answer are shown in E6 notation, one per line.
            for (int i = 0; i < 5; i++)
                str += rs232.Answer[i].ToString("E6") + "\r\n";

            // Invoke blocks until the UI thread has run this block, so g is disposed only after
            // drawing, and the previous picture once the UI thread no longer paints it.
            Invoke(new MethodInvoker(() =>
            {
                g.DrawString(str, label1.Font, Brushes.White, 0.0f, 0.0f);
                label1.Text = DateTime.Now.ToString("HH:mm:ss.ff");

                g.Dispose();
                if (old != null) old.Dispose();
                pictureBox1.Refresh();

                // Answer is reversed in place, so each reply goes out in the opposite byte order
                // to the one before.
                Array.Reverse(rs232.Answer);
            }));
            
        }

        void StatMng_ETimeout(RS232 sender, string Port) //time out
        {
            MessageBox.Show("Timeout");
        }

        void StatMng_EBadFormat(RS232 sender, string Port) // fall
        {
            MessageBox.Show("Fall");
        }

        void StatMng_EOpenPort(RS232 sender, string Port) // mở Port
        {
        }
    }
}
