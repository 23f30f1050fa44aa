/*
 * Plots incoming load values against time while recording is switched on by the button, and keeps
 * the window's position and size in Source. AddPoint turns the count of points since the last
 * start into seconds by dividing by testData.Freq. ChangeState clears the count and the chart on
 * each start, and Unit and Scale pass on to the chart's axis label and scale.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Briberen
{
    /// <summary>
    /// Diagram window: records the live load of the source as a curve, x in seconds.
    /// </summary>
    public class FormTest : Form
    {
        /// <summary>
        /// Only sProcess lets AddPoint record; FormClosing switches back to sStop, so packets that
        /// arrive later are ignored.
        /// </summary>
        public enum States { sStop, sProcess }
        public States state = States.sStop;

        public class TestData
        {
            /// <summary>
            /// Points per second, taken from Protocol.Freq when the form is built; a point's x is
            /// its index divided by this value.
            /// </summary>
            public int Freq = Protocol.Freq;
        }
        public TestData testData = new TestData();

        private DiagramGDI.DiagramGDI diagram;
        private Button btnStart;
        /// <summary>
        /// Points since the last start; with Freq 10, the 25th point (PointCount 24) is drawn at x
        /// = 2.4 s.
        /// </summary>
        private int PointCount;
        private Rectangle LastBounds;

        public FormTest()
        {
            InitializeComponent();
            // Seeds the comparison with the designer bounds, so the first move or resize is
            // measured against them.
            LastBounds = Bounds;
        }

        private ISource m_source;
        public ISource Source
        {
            get { return m_source; }
            set { m_source = value; }
        }

        private int m_unit;
        public int Unit
        {
            get { return m_unit; }
            set { m_unit = value; diagram.YText = Protocol.UnitToStr(value); }
        }

        private int m_scale;
        /// <summary>
        /// Handed to the chart only when it changes, since the chart's Scale resets the view.
        /// </summary>
        public new int Scale
        {
            get { return m_scale; }
            set
            {
                if (value == m_scale) return;
                m_scale = value;
                diagram.Scale = value;
            }
        }

        public void ChangeState(States newState)
        {
            state = newState;
            if (state == States.sProcess)
            {
                PointCount = 0;
                diagram.Reset();
                btnStart.Text = "Стоп";
            }
            else btnStart.Text = "Старт";
        }

        /// <summary>
        /// Called on the serial thread for every packet; while recording, each value becomes the
        /// next point, testData.Freq points a second.
        /// </summary>
        public void AddPoint(float Value)
        {
            if (state != States.sProcess) return;
            diagram.AddPoint((float)PointCount / testData.Freq, Value);
            PointCount++;
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            ChangeState(state == States.sProcess ? States.sStop : States.sProcess);
        }

        /// <summary>
        /// Only what changed is written back, so setting Left, Top, Width and Height one after
        /// another from Source keeps the values not yet set.
        /// </summary>
        private void FormTest_BoundsChanged(object sender, EventArgs e)
        {
            // Returns before LastBounds is updated, so changes made while Source is unset are
            // still reported by the first event after it is set.
            if (Source == null) return;
            if (Left != LastBounds.Left) Source.Left = Left;
            if (Top != LastBounds.Top) Source.Top = Top;
            if (Width != LastBounds.Width) Source.Width = Width;
            if (Height != LastBounds.Height) Source.Height = Height;
            LastBounds = Bounds;
        }

        private void FormTest_FormClosing(object sender, FormClosingEventArgs e)
        {
            state = States.sStop;
            Source.Left = Left;
            Source.Top = Top;
            Source.Width = Width;
            Source.Height = Height;
        }

        private void InitializeComponent()
        {
            this.diagram = new DiagramGDI.DiagramGDI();
            this.btnStart = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // diagram
            // 
            this.diagram.AllowBottom = true;
            this.diagram.AllowLeft = true;
            this.diagram.AxesColor = System.Drawing.Color.Black;
            this.diagram.BackGround = System.Drawing.Color.White;
            this.diagram.DiagramColor = System.Drawing.Color.Blue;
            this.diagram.Dock = System.Windows.Forms.DockStyle.Fill;
            this.diagram.GridColor = System.Drawing.Color.Black;
            this.diagram.Name = "diagram";
            this.diagram.XText = "с";
            this.diagram.YText = "";
            // 
            // btnStart
            // 
            this.btnStart.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(300, 23);
            this.btnStart.TabIndex = 0;
            this.btnStart.Text = "Старт";
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // FormTest
            // 
            this.ClientSize = new System.Drawing.Size(300, 200);
            this.Controls.Add(this.diagram);
            this.Controls.Add(this.btnStart);
            this.Name = "FormTest";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Диаграмма нагружения";
            this.Move += new System.EventHandler(this.FormTest_BoundsChanged);
            this.Resize += new System.EventHandler(this.FormTest_BoundsChanged);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormTest_FormClosing);
            this.ResumeLayout(false);
        }
    }
}
