/*
 * Draws an instrument face on a fixed background image and turns clicks on it into nine button
 * events. The host pushes readings into plain properties. A 100 ms timer reads them back and
 * rebuilds the numeric readout from digit images, the cell info and elapsed-time labels, and the
 * zero, lin and relay indicators, while a 500 ms timer blinks the connect label. Mouse handling
 * reads the mask bitmap colour under the cursor to find a button, paints that button's Normal, Up
 * or Down image straight onto the control and, on a left press, raises the matching event and may
 * beep. Window hit-testing reports black mask pixels as transparent, so those points fall through
 * to whatever lies beneath.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Briberen
{
    public class ControlPanel : UserControl
    {
        // constants
        private const int FIG_00 = 0;
        private const int FIG_01 = 1;
        private const int FIG_02 = 2;
        private const int FIG_03 = 3;
        private const int FIG_04 = 4;
        private const int FIG_05 = 5;
        private const int FIG_06 = 6;
        private const int FIG_07 = 7;
        private const int FIG_08 = 8;
        private const int FIG_09 = 9;
        private const int FIG_10 = 10;
        private const int FIG_11 = 11;
        private const int FIG_12 = 12;
        private const int FIG_13 = 13;
        private const int FIG_14 = 14;
        private const int FIG_15 = 15;
        private const int FIG_MN = 16;
        private const int FIG_PL = 17;
        private const int FIG_N = 18;
        private const int FIG_KN = 19;
        private const int FIG_KG = 20;
        private const int FIG_T = 21;
        /// <summary>
        /// Indexes into the ilSigns list, in the same order as the key names set in
        /// InitializeComponent.
        /// </summary>
        private const int SGN_SPACE = 0;
        private const int SGN_DOT = 1;
        private const int SGN_DBLDOT = 2;
        /// <summary>
        /// Window message and hit-test result used by WndProc; answering HTTRANSPARENT makes
        /// Windows pass the mouse to the window beneath that point.
        /// </summary>
        private const int WM_NCHITTEST = 0x84;
        private const int HTTRANSPARENT = (-1);
        private const int HTCAPTION = 2;
        /// <summary>
        /// Positions of the three state images inside each button's ImageList, matching the Dn,
        /// Norm, Up key order set in InitializeComponent.
        /// </summary>
        private const int IMG_DOWN = 0;
        private const int IMG_NORM = 1;
        private const int IMG_UP = 2;
        // mask colors
        private const int maskBack = 0x000000;
        /// <summary>
        /// Each button owns a distinct colour in the mask bitmap, and Color2Index compares only the
        /// RGB part against these. Black (maskBack) marks background that lets clicks through.
        /// </summary>
        private const int maskMenu = 0xffff00;
        private const int maskLinUp = 0x00ff00;
        private const int maskLinDn = 0x00ffff;
        private const int maskRelay = 0x0000ff;
        private const int maskUnits = 0xff00ff;
        private const int maskMode = 0x800000;
        private const int maskEsc = 0x008000;
        private const int maskMax = 0x000080;
        private const int mask0 = 0x808000;
        // buttons index
        private const int buttonsCount = 9;
        /// <summary>
        /// Slots in buttonImages, one per mask colour. idxNone is a sentinel outside 0 to 8 meaning
        /// no button is under the cursor.
        /// </summary>
        private const int idxMenu = 0;
        private const int idxLinUp = 1;
        private const int idxLinDn = 2;
        private const int idxRelay = 3;
        private const int idxUnits = 4;
        private const int idxMode = 5;
        private const int idxEsc = 6;
        private const int idxMax = 7;
        private const int idx0 = 8;
        private const int idxNone = 100;
        // variables
        private Graphics G;
        /// <summary>
        /// Per-tick drawing surface for the readout bitmap; it is set and disposed within each
        /// UpdateTimer_Tick.
        /// </summary>
        private Graphics NumberG;
        /// <summary>
        /// Index of the button currently painted as hovered or pressed, or idxNone. Every path that
        /// changes it first redraws the old button as Normal.
        /// </summary>
        private int currentButton;
        private ButtonImage[] buttonImages;
        private Timer UpdateTimer;
        private Timer BlinkTimer;
        /// <summary>
        /// Phase of the connect blink; it is flipped only while Connect is true.
        /// </summary>
        private bool BlinkShow;
        /// <summary>
        /// Dark and light panel colours. The connect and time labels use them inverted, and
        /// backColor also fills the unused left part of the readout.
        /// </summary>
        private Color foreColor = Color.FromArgb(36, 33, 29);
        private Color backColor = Color.FromArgb(221, 221, 220);

        // controls
        private System.ComponentModel.IContainer components;
        private ImageList ilbtn0;
        private ImageList ilbtnEsc;
        private ImageList ilbtnLinDn;
        private ImageList ilbtnLinUp;
        private ImageList ilbtnMax;
        private ImageList ilbtnMenu;
        private ImageList ilbtnMode;
        private ImageList ilbtnRelay;
        private ImageList ilbtnUnits;
        private ImageList ilFigures;
        private ImageList ilSigns;
        private Label lblConnect;
        private Label lblCellInfo;
        private Label lblTime;
        private PictureBox pbZeroState;
        private PictureBox pbLinDn;
        private PictureBox pbLinUp;
        private PictureBox pbMax;
        private PictureBox pbValue;
        private PictureBox pbRelayOn;
        private Label lblRelay;
        private PictureBox pbRelayOff;

        /// <summary>
        /// InitializeComponent has to run first, because LoadButtons reads its ImageLists and
        /// CreateLabels its labels. Both timers are enabled in CreateTimers.
        /// </summary>
        public ControlPanel()
        {
            InitializeComponent();
            LoadButtons();
            CreateTimers();
            CreateLabels();
        }

        #region Properties

	    private bool m_connect;
	    /// <summary>
	    /// Plain storage with no change notification, as are the other properties below.
	    /// UpdateTimer_Tick polls them every 100 ms, so a new value shows within one tick; Connect
	    /// also drives the blink.
	    /// </summary>
	    public bool Connect
	    {
		    get { return m_connect; }
		    set { m_connect = value; }
	    }

	    private int m_time;
	    /// <summary>
	    /// Elapsed time in milliseconds, as the tick divides it by 1000 before splitting it into
	    /// hours, minutes and seconds.
	    /// </summary>
	    public int Time
	    {
		    get { return m_time; }
		    set { m_time = value; }
	    }

	    private float m_value;
	    /// <summary>
	    /// Reading shown in the large readout while IsMax is false.
	    /// </summary>
	    public float Value
	    {
		    get { return m_value; }
		    set { m_value = value; }
	    }

        private float m_max;
        public float Max
        {
            get { return m_max; }
            set { m_max = value; }
        }

	    private bool m_ismax;
	    /// <summary>
	    /// When true, the readout shows Max instead of Value, the max picture appears and the cell
	    /// info label is hidden.
	    /// </summary>
	    public bool IsMax
	    {
		    get { return m_ismax; }
		    set { m_ismax = value; }
	    }

	    private int m_cellnum;
	    public int CellNum
	    {
		    get { return m_cellnum; }
		    set { m_cellnum = value; }
	    }

        private int m_scale;
        /// <summary>
        /// Chooses the decimal places of the readout: 1000 or more gives 1, 100 to 999 gives 2, 10
        /// to 99 gives 3, 1 to 9 gives 4. Zero or less shows a rounded whole number. It is also
        /// passed to Protocol.GetFormat2 for the relay label.
        /// </summary>
        public int Scale
	    {
		    get { return m_scale; }
		    set { m_scale = value; }
	    }

	    private int m_celltype;
	    public int CellType
	    {
		    get { return m_celltype; }
		    set { m_celltype = value; }
	    }

	    private int m_cellunit;
	    /// <summary>
	    /// Picks the unit glyph drawn after a scaled reading and the unit text in the cell info
	    /// label.
	    /// </summary>
	    public int CellUnit
	    {
		    get { return m_cellunit; }
		    set { m_cellunit = value; }
	    }

        private int m_zerostate;
	    /// <summary>
	    /// Only Protocol.ZERO_STATE_DIS and ZERO_STATE_EN change the zero picture; any other value
	    /// leaves it as it was.
	    /// </summary>
	    public int ZeroState
	    {
		    get { return m_zerostate; }
		    set { m_zerostate = value; }
	    }

        private int m_linstate;
	    /// <summary>
	    /// Only the three Protocol LIN_STATE values change the lin pictures; any other value leaves
	    /// them as they were.
	    /// </summary>
	    public int LinState
	    {
		    get { return m_linstate; }
		    set { m_linstate = value; }
	    }

	    private bool m_sound;
	    /// <summary>
	    /// When true, each raised button event is followed by an 880 Hz tone of 100 ms.
	    /// </summary>
	    public bool Sound
	    {
		    get { return m_sound; }
		    set { m_sound = value; }
	    }

	    private bool m_canrelay;
        /// <summary>
        /// Gates the whole relay group. IsRelay picks the on or off picture, and RelayValue fills
        /// the label beside it.
        /// </summary>
        public bool CanRelay
	    {
		    get { return m_canrelay; }
		    set { m_canrelay = value; }
	    }

	    private bool m_isrelay;
        public bool IsRelay
	    {
		    get { return m_isrelay; }
		    set { m_isrelay = value; }
	    }

	    private float m_relayvalue;
        public float RelayValue
	    {
		    get { return m_relayvalue; }
		    set { m_relayvalue = value; }
	    }

        #endregion

        #region Events

        /// <summary>
        /// Each is raised from the mouse-down handler with a null sender and empty EventArgs, so a
        /// handler cannot tell controls apart by sender.
        /// </summary>
        public event EventHandler EBtnMenuClick;
        public event EventHandler EBtnRelayClick;
        public event EventHandler EBtnUnitsClick;
        public event EventHandler EBtnLinUpClick;
        public event EventHandler EBtnLinDnClick;
        public event EventHandler EBtnModeClick;
        public event EventHandler EBtnEscClick;
        public event EventHandler EBtnMaxClick;
        public event EventHandler EBtn0Click;

        #endregion

        /// <summary>
        /// Pairs each button's three state images with the client position where they are drawn.
        /// These coordinates are separate from the mask that finds the button, so moving a button
        /// means changing both.
        /// </summary>
        private void LoadButtons()
        {
            buttonImages = new ButtonImage[buttonsCount];
            buttonImages[idxMenu] = new ButtonImage(395, 112, ilbtnMenu.Images[IMG_DOWN], ilbtnMenu.Images[IMG_NORM], ilbtnMenu.Images[IMG_UP]);
            buttonImages[idxLinUp] = new ButtonImage(389, 67, ilbtnLinUp.Images[IMG_DOWN], ilbtnLinUp.Images[IMG_NORM], ilbtnLinUp.Images[IMG_UP]);
            buttonImages[idxLinDn] = new ButtonImage(389, 164, ilbtnLinDn.Images[IMG_DOWN], ilbtnLinDn.Images[IMG_NORM], ilbtnLinDn.Images[IMG_UP]);
            buttonImages[idxRelay] = new ButtonImage(348, 107, ilbtnRelay.Images[IMG_DOWN], ilbtnRelay.Images[IMG_NORM], ilbtnRelay.Images[IMG_UP]);
            buttonImages[idxUnits] = new ButtonImage(445, 108, ilbtnUnits.Images[IMG_DOWN], ilbtnUnits.Images[IMG_NORM], ilbtnUnits.Images[IMG_UP]);
            buttonImages[idxMode] = new ButtonImage(428, 54, ilbtnMode.Images[IMG_DOWN], ilbtnMode.Images[IMG_NORM], ilbtnMode.Images[IMG_UP]);
            buttonImages[idxEsc] = new ButtonImage(492, 99, ilbtnEsc.Images[IMG_DOWN], ilbtnEsc.Images[IMG_NORM], ilbtnEsc.Images[IMG_UP]);
            buttonImages[idxMax] = new ButtonImage(491, 143, ilbtnMax.Images[IMG_DOWN], ilbtnMax.Images[IMG_NORM], ilbtnMax.Images[IMG_UP]);
            buttonImages[idx0] = new ButtonImage(423, 186, ilbtn0.Images[IMG_DOWN], ilbtn0.Images[IMG_NORM], ilbtn0.Images[IMG_UP]);
            // Nothing is hovered at start.
            currentButton = idxNone;

            // A single Graphics from CreateGraphics is kept for the life of the control and
            // released with it. Button
            // states are painted straight onto the surface and are not repeated in OnPaint, so any
            // repaint of the background erases a highlight until the mouse moves to another
            // button.
            G = this.CreateGraphics();
        }

        /// <summary>
        /// The three draw helpers paint one button's image at its stored position on G without
        /// clearing first, so each state image covers the previous one only where it has pixels.
        /// </summary>
        private void DrawNormal(int index)
        {
            G.DrawImage(buttonImages[index].Normal, buttonImages[index].X, buttonImages[index].Y);
        }

        private void DrawHover(int index)
        {
            G.DrawImage(buttonImages[index].Up, buttonImages[index].X, buttonImages[index].Y);
        }

        private void DrawClick(int index)
        {
            G.DrawImage(buttonImages[index].Down, buttonImages[index].X, buttonImages[index].Y);
        }

        /// <summary>
        /// Maps a mask pixel to a button slot. Alpha is dropped with the 0x00ffffff mask, so an
        /// opaque 0xFF0000FF pixel gives 0x0000FF and idxRelay. Black and any colour not listed
        /// give idxNone, as does a missing Mask resource.
        /// </summary>
        private int Color2Index(Color color)
        {
            if (Properties.Resources.Mask != null)
            {
                int rgb = color.ToArgb() & 0x00ffffff;
                switch (rgb)
                {
                    case mask0:
                        return idx0;
                    case maskEsc:
                        return idxEsc;
                    case maskLinDn:
                        return idxLinDn;
                    case maskLinUp:
                        return idxLinUp;
                    case maskMax:
                        return idxMax;
                    case maskMenu:
                        return idxMenu;
                    case maskMode:
                        return idxMode;
                    case maskRelay:
                        return idxRelay;
                    case maskUnits:
                        return idxUnits;
                }
            }
            return idxNone;
        }

        /// <summary>
        /// Release only restores the Up (hover) image; the event has already fired on press.
        /// </summary>
        private void ControlPanel_MouseUp(object sender, MouseEventArgs e)
        {
            if (currentButton != idxNone)
            {
                DrawHover(currentButton);
            }
        }

        /// <summary>
        /// Acts on press rather than release. Only the left button counts: the Down image is drawn
        /// and the event fires at once, so moving off before releasing does not cancel it.
        /// </summary>
        private void ControlPanel_MouseDown(object sender, MouseEventArgs e)
        {
            if ((currentButton != idxNone) && (e.Button == MouseButtons.Left))
            {
                DrawClick(currentButton);
                Action(currentButton);
            }
        }

        /// <summary>
        /// Also called from MouseMove when a drag that holds the mouse leaves the client area.
        /// </summary>
        private void ControlPanel_MouseLeave(object sender, EventArgs e)
        {
            if (currentButton != idxNone)
            {
                DrawNormal(currentButton);
                currentButton = idxNone;
            }
        }

        private void ControlPanel_MouseMove(object sender, MouseEventArgs e)
        {
            // Buttons are found by the colour of the mask bitmap under the cursor, not by
            // rectangles. Redraw happens only when the index changes, so the old button returns to
            // Normal before the new one takes Up. A drag that leaves the panel while it holds the
            // mouse is off every button.
            if (!ClientRectangle.Contains(e.Location))
            {
                ControlPanel_MouseLeave(sender, e);
                return;
            }
            // Color2Index runs twice here, once to detect a change and once to store the new
            // index; both calls read the same pixel.
            if (currentButton != Color2Index(Properties.Resources.Mask.GetPixel(e.X, e.Y)))
            {
                if (currentButton != idxNone)
                {
                    DrawNormal(currentButton);
                }
                currentButton = Color2Index(Properties.Resources.Mask.GetPixel(e.X, e.Y));
                if (currentButton != idxNone)
                {
                    DrawHover(currentButton);
                }
            }
        }

        /// <summary>
        /// Dispatches a slot to its raise method. An unknown index returns before the beep, so only
        /// real buttons make a sound.
        /// </summary>
        private void Action(int index)
        {
            switch (index)
            {
                case idx0:
                    OnBtn0();
                    break;
                case idxEsc:
                    OnBtnEsc();
                    break;
                case idxLinDn:
                    OnBtnLinDn();
                    break;
                case idxLinUp:
                    OnBtnLinUp();
                    break;
                case idxMax:
                    OnBtnMax();
                    break;
                case idxMenu:
                    OnBtnMenu();
                    break;
                case idxMode:
                    OnBtnMode();
                    break;
                case idxRelay:
                    OnBtnRelay();
                    break;
                case idxUnits:
                    OnBtnUnits();
                    break;
                default:
                    return;
            }

            if (m_sound)
            {
                Beep(880, 100);
            }
        }

        /// <summary>
        /// Each OnBtn method raises its event only when something is subscribed; with no handler, a
        /// press just redraws and may beep.
        /// </summary>
        private void OnBtnMenu()
        {
            if (EBtnMenuClick != null)
            {
                EBtnMenuClick(null, new EventArgs());
            }
        }

        private void OnBtnRelay()
        {
            if (EBtnRelayClick != null)
            {
                EBtnRelayClick(null, new EventArgs());
            }
        }

        private void OnBtnUnits()
        {
            if (EBtnUnitsClick != null)
            {
                EBtnUnitsClick(null, new EventArgs());
            }
        }

        private void OnBtnLinUp()
        {
            if (EBtnLinUpClick != null)
            {
                EBtnLinUpClick(null, new EventArgs());
            }
        }

        private void OnBtnLinDn()
        {
            if (EBtnLinDnClick != null)
            {
                EBtnLinDnClick(null, new EventArgs());
            }
        }

        private void OnBtnMode()
        {
            if (EBtnModeClick != null)
            {
                EBtnModeClick(null, new EventArgs());
            }
        }

        private void OnBtnEsc()
        {
            if (EBtnEscClick != null)
            {
                EBtnEscClick(null, new EventArgs());
            }
        }

        private void OnBtnMax()
        {
            if (EBtnMaxClick != null)
            {
                EBtnMaxClick(null, new EventArgs());
            }
        }

        private void OnBtn0()
        {
            if (EBtn0Click != null)
            {
                EBtn0Click(null, new EventArgs());
            }
        }

        /// <summary>
        /// Win32 Beep takes a frequency in hertz and a duration in milliseconds; its return value
        /// is ignored here.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "Beep")]
        private static extern bool Beep(int dwFreq, int dwDuration);

        /// <summary>
        /// Both are Windows Forms timers, so ticks run on the UI thread and may touch controls
        /// directly. They are not added to components, which is why Dispose releases them by hand.
        /// </summary>
        private void CreateTimers()
        {
            UpdateTimer = new Timer();
            UpdateTimer.Interval = 100;
            UpdateTimer.Tick += new EventHandler(UpdateTimer_Tick);
            UpdateTimer.Enabled = true;

            BlinkTimer = new Timer();
            BlinkTimer.Interval = 500;
            BlinkTimer.Tick += new EventHandler(BlinkTimer_Tick);
            BlinkTimer.Enabled = true;
        }

        /// <summary>
        /// Overrides the designer colours: the connect and time labels get light text on the dark
        /// colour, and the cell info label gets dark text on the light one. The cell info and time
        /// labels stay blank until the first tick fills them.
        /// </summary>
        private void CreateLabels()
        {
            lblConnect.Text = "R";
            lblConnect.BackColor = foreColor;
            lblConnect.ForeColor = backColor;

            lblCellInfo.Text = "";
            lblCellInfo.BackColor = backColor;
            lblCellInfo.ForeColor = foreColor;

            lblTime.Text = "";
            lblTime.BackColor = foreColor;
            lblTime.ForeColor = backColor;
        }

        private string Value2String(double f, int ex)
        {
            Char[] chars = new Char[8];
            int n;
            double val;
            int cnt = 6;
            for (int i = cnt; i > 0; i--)
            {
                if (i < cnt - ex)
                {
                    val = f * Math.Pow(10, i - cnt + ex + 1);
                    n = Math.Abs((int)val) % 10;
                    chars[i] = Convert.ToChar(n.ToString());
                }
                else if (i == cnt - ex)
                {
                    chars[i] = ',';
                }
                else if (i > cnt - ex)
                {
                    val = f * Math.Pow(10, i - cnt + ex);
                    n = Math.Abs((int)val) % 10;
                    chars[i] = Convert.ToChar(n.ToString());
                }
            }
            if (f < 0)
            {
                chars[0] = '-';
            }
            else
            {
                chars[0] = ' ';
            }
            return new string(chars);
        }

        #region Overrides

        protected override void WndProc(ref Message m)
        {
            int x;
            int y;
            Point p;
            Color c;
            switch (m.Msg)
            {
                case WM_NCHITTEST:
                    {
                        // LParam carries screen coordinates packed as low word X and high word Y,
                        // each a signed 16-bit value: a monitor left of or above the primary one
                        // gives negative ones.
                        x = (short)(m.LParam.ToInt64() & 0xffff);
                        y = (short)((m.LParam.ToInt64() >> 0x10) & 0xffff);
                        // The screen point is converted to client coordinates so it can index the
                        // mask bitmap directly.
                        p = PointToClient(new Point(x, y));
                        if (Properties.Resources.Mask != null)
                        {
                            c = Properties.Resources.Mask.GetPixel(p.X, p.Y);
                            // Black mask pixels answer HTTRANSPARENT and skip base.WndProc, so the
                            // mouse goes to the window beneath. The hover is dropped here because
                            // this control gets no mouse messages for that point; every other
                            // colour falls through to base handling.
                            if ((c.ToArgb() & 0x00ffffff) == maskBack)
                            {
                                m.Result = (IntPtr)HTTRANSPARENT;
                                if (currentButton != idxNone)
                                {
                                    DrawNormal(currentButton);
                                    currentButton = idxNone;
                                }
                                return;
                            }
                        }
                        break;
                    }                
            }            
            base.WndProc(ref m);
        }
        #endregion        

        #region Event Handlers

        /// <summary>
        /// The designer starts the readout and three labels hidden; they appear only once the
        /// control loads.
        /// </summary>
        private void ControlPanel_Load(object sender, EventArgs e)
        {
            pbValue.Visible = true;
            lblConnect.Visible = true;
            lblCellInfo.Visible = true;
            lblTime.Visible = true;
        }

        /// <summary>
        /// Rebuilds every display element from the current properties in a fixed order: cell info,
        /// time, readout, zero, lin and relay.
        /// </summary>
        private void UpdateTimer_Tick(object sender, EventArgs e)
        {
            // Number
            if (CellNum != 0)
            {
                // The formatted number, type, scale and unit text appears only for a nonzero cell
                // of type C or P with a nonzero Scale. Every other case shows "ADC Decimal" while
                // connected and nothing while not.
                if ((CellType == Protocol.CELL_TYPE_C) || (CellType == Protocol.CELL_TYPE_P))
                {
                    if (Scale != 0)
                    {
                        lblCellInfo.Text = string.Format("{0}.{1} - {2} " + Protocol.UnitToStr(CellUnit), CellNum, Protocol.TypeToStrShort(CellType), Scale);
                    }
                    else
                    {
                        if (Connect)
                        {
                            lblCellInfo.Text = "ADC Decimal";
                        }
                        else
                        {
                            lblCellInfo.Text = "";
                        }
                    }
                }
                else
                {
                    if (Connect)
                    {
                        lblCellInfo.Text = "ADC Decimal";
                    }
                    else
                    {
                        lblCellInfo.Text = "";
                    }
                }
            }
            else
            {
                if (Connect)
                {
                    lblCellInfo.Text = "ADC Decimal";
                }
                else
                {
                    lblCellInfo.Text = "";
                }
            }

            // Time
            int h = 0;
            int m = 0;
            int s = 0;
            // Example: Time 3,725,000 ms gives s 3725 and m 62, then s 5, h 1 and m 2, shown as
            // 01:02:05. Hours never wrap, so 100 hours or more show three digits.
            s = Time / 1000;
            m = s / 60;
            s -= m * 60;
            h = m / 60;
            m -= h * 60;
            lblTime.Text = string.Format("{0:d2}:{1:d2}:{2:d2}", h, m, s); 

            // Value
            float f;
            // A new bitmap and Graphics are made every tick; the Graphics and the bitmap that the
            // new one replaces are released once it is shown.
            Bitmap Num = new Bitmap(pbValue.Width, pbValue.Height);
            NumberG = Graphics.FromImage(Num);
            // In max mode pbMax sits inside the cell info area, so the label is hidden to keep
            // them from overlapping.
            if (!m_ismax)
            {
                pbMax.Visible = false;
                f = Value;
                lblCellInfo.Visible = true;
            }
            else
            {
                pbMax.Visible = true;
                f = Max;
                lblCellInfo.Visible = false;
            }
            // Glyphs are laid out right to left: xpos starts at the bitmap's right edge and moves
            // left by one glyph width before each draw.
            int xpos;
            xpos = Num.Width;
            bool bMinus = f < 0F;
            int ex;
            if (Scale > 0)
            {
                if (Scale >= 1000)
                {
                    ex = 1;
                }
                else if (Scale >= 100)
                {
                    ex = 2;
                }
                else if (Scale >= 10)
                {
                    ex = 3;
                }
                else if (Scale >= 1)
                {
                    ex = 4;
                }
                else
                {
                    ex = 0;
                }

                if (ilFigures.Images.Count > 0)
                {
                    // Shifting by ex decimal places and then truncating keeps exactly ex
                    // fractional digits. Example: Scale 100 gives ex 2, so 12.345 becomes 1234.5
                    // and nv 1234. That is drawn as unit, 4, 3, dot, 2, 1 and reads 12.34 with the
                    // unit glyph; the fraction is cut, not rounded.
                    for (int l = 0; l < ex; l++)
                        f *= 10;
                    int nv = (int)Math.Abs(f);
                    xpos -= ilFigures.ImageSize.Width;
                    // The unit glyph goes rightmost; any unit other than N, KG or T falls back to
                    // the KN glyph.
                    if (m_cellunit == Protocol.CELL_UNIT_N)
                    {
                        NumberG.DrawImage(ilFigures.Images[FIG_N], xpos, 0);
                    }
                    else if (m_cellunit == Protocol.CELL_UNIT_KG)
                    {
                        NumberG.DrawImage(ilFigures.Images[FIG_KG], xpos, 0);
                    }
                    else if (m_cellunit == Protocol.CELL_UNIT_T)
                    {
                        NumberG.DrawImage(ilFigures.Images[FIG_T], xpos, 0);
                    }
                    else
                    {
                        NumberG.DrawImage(ilFigures.Images[FIG_KN], xpos, 0);
                    }
                    for (int l = 0; l < ex; l++)
                    {
                        // kv is a single digit from 0 to 9, which is also its index in ilFigures.
                        int kv = nv % 10;
                        nv /= 10;
                        xpos -= ilFigures.ImageSize.Width;
                        NumberG.DrawImage(ilFigures.Images[kv], xpos, 0);
                    }
                    // The decimal point comes from ilSigns, so its width may differ from a
                    // digit's.
                    xpos -= ilSigns.ImageSize.Width;
                    NumberG.DrawImage(ilSigns.Images[SGN_DOT], xpos, 0);

                    // A zero integer part draws a single 0; a negative value such as -0.5 gets its
                    // minus sign in either case.
                    if (nv == 0)
                    {
                        xpos -= ilFigures.ImageSize.Width;
                        NumberG.DrawImage(ilFigures.Images[FIG_00], xpos, 0);
                    }
                    else
                    {
                        while (nv != 0)                        
                        {
                            int kv = nv % 10;
                            nv /= 10;
                            xpos -= ilFigures.ImageSize.Width;
                            NumberG.DrawImage(ilFigures.Images[kv], xpos, 0);
                        }
                    }
                    if (bMinus)
                    {
                        xpos -= ilFigures.ImageSize.Width;
                        NumberG.DrawImage(ilFigures.Images[FIG_MN], xpos, 0);
                    }
                }
            }
            else
            {
                if (ilFigures.Images.Count > 0)
                {
                    // With no positive Scale, the reading is rounded to a whole number and no unit
                    // glyph is drawn. Math.Round rounds halves to even, so 2.5 shows 2 and 3.5
                    // shows 4. A small negative such as -0.3 rounds to 0 but still gets the minus
                    // sign.
                    int nv = (int)Math.Abs(Math.Round(f));
                    if (nv == 0)
                    {
                        xpos -= ilFigures.ImageSize.Width;
                        NumberG.DrawImage(ilFigures.Images[FIG_00], xpos, 0);
                    }
                    while (nv != 0)
                    {
                        int kv = nv % 10;
                        nv /= 10;
                        xpos -= ilFigures.ImageSize.Width;
                        NumberG.DrawImage(ilFigures.Images[kv], xpos, 0);
                    }
                    if (bMinus)
                    {
                        xpos -= ilFigures.ImageSize.Width;
                        NumberG.DrawImage(ilFigures.Images[FIG_MN], xpos, 0);
                    }
                }
            }
            // clear
            using (SolidBrush back = new SolidBrush(backColor))
                NumberG.FillRectangle(back, 0, 0, xpos, pbValue.Height);
            // The fill covers only 0 to xpos, the strip left of the leftmost glyph. If ilFigures
            // is empty, xpos is still the full width and the whole bitmap is filled.
            NumberG.Dispose();
            Image old = pbValue.Image;
            pbValue.Image = Num;
            if (old != null) old.Dispose();

            //Zero
            switch (ZeroState)
            {
                case Protocol.ZERO_STATE_DIS:
                    pbZeroState.Visible = false;
                    break;
                case Protocol.ZERO_STATE_EN:
                    pbZeroState.Visible = true;
                    break;
            }

            //Lin
            switch (LinState)
            {
                // pbLinUp and pbLinDn share one location and size, so switching between them shows
                // the other only by bringing it to the front. DIS is the one case that hides both.
                case Protocol.LIN_STATE_DIS:
                    pbLinUp.Visible = false;
                    pbLinDn.Visible = false;
                    break;

                case Protocol.LIN_STATE_UP:
                    pbLinUp.Visible = true;
                    pbLinUp.BringToFront();
                    break;

                case Protocol.LIN_STATE_DN:
                    pbLinDn.Visible = true;
                    pbLinDn.BringToFront();
                    break;
            }

            //Relay
            if (m_canrelay)
            {
                // The on and off pictures also share a location, but here the unused one is hidden
                // outright.
                if (m_isrelay)
                {
                    pbRelayOn.Visible = true;
                    pbRelayOn.BringToFront();
                    pbRelayOff.Visible = false;
                }
                else
                {
                    pbRelayOff.Visible = true;
                    pbRelayOff.BringToFront();
                    pbRelayOn.Visible = false;
                }
                lblRelay.Visible = true;
                // The relay threshold is formatted with the pattern Protocol.GetFormat2 returns
                // for the current Scale.
                lblRelay.Text = m_relayvalue.ToString(Protocol.GetFormat2(m_scale));
            }
            else
            {
                pbRelayOn.Visible = false;
                pbRelayOff.Visible = false;
                lblRelay.Visible = false;
            }
        }

        /// <summary>
        /// While connected, the label's background alternates on each 500 ms tick, a full blink
        /// every second. Its text colour is backColor from CreateLabels, so whenever the background
        /// is backColor the R vanishes. When not connected it stays that way.
        /// </summary>
        private void BlinkTimer_Tick(object sender, EventArgs e)
        {
            if (Connect)
            {
                if (BlinkShow)
                {
                    lblConnect.BackColor = backColor;
                }
                else
                {
                    lblConnect.BackColor = foreColor;
                }
                BlinkShow = !BlinkShow;
            }
            else
            {
                lblConnect.BackColor = backColor;
            }
        }

        #endregion
        
        #region InitializeComponent

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The timers and G are created in code outside components, so they are disposed here;
            // components then releases the designer's ImageLists.
            if (disposing)
            {
                UpdateTimer.Dispose();
                BlinkTimer.Dispose();
                G.Dispose();
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlPanel));
            this.ilbtn0 = new System.Windows.Forms.ImageList(this.components);
            this.ilbtnEsc = new System.Windows.Forms.ImageList(this.components);
            this.ilbtnLinDn = new System.Windows.Forms.ImageList(this.components);
            this.ilbtnLinUp = new System.Windows.Forms.ImageList(this.components);
            this.ilbtnMax = new System.Windows.Forms.ImageList(this.components);
            this.ilbtnMenu = new System.Windows.Forms.ImageList(this.components);
            this.ilbtnMode = new System.Windows.Forms.ImageList(this.components);
            this.ilbtnRelay = new System.Windows.Forms.ImageList(this.components);
            this.ilbtnUnits = new System.Windows.Forms.ImageList(this.components);
            this.ilFigures = new System.Windows.Forms.ImageList(this.components);
            this.ilSigns = new System.Windows.Forms.ImageList(this.components);
            this.lblConnect = new System.Windows.Forms.Label();
            this.lblCellInfo = new System.Windows.Forms.Label();
            this.lblTime = new System.Windows.Forms.Label();
            this.pbZeroState = new System.Windows.Forms.PictureBox();
            this.pbLinDn = new System.Windows.Forms.PictureBox();
            this.pbLinUp = new System.Windows.Forms.PictureBox();
            this.pbMax = new System.Windows.Forms.PictureBox();
            this.pbValue = new System.Windows.Forms.PictureBox();
            this.pbRelayOn = new System.Windows.Forms.PictureBox();
            this.lblRelay = new System.Windows.Forms.Label();
            this.pbRelayOff = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pbZeroState)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbLinDn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbLinUp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbMax)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbValue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbRelayOn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbRelayOff)).BeginInit();
            this.SuspendLayout();
            // 
            // ilbtn0
            // 
            this.ilbtn0.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilbtn0.ImageStream")));
            this.ilbtn0.TransparentColor = System.Drawing.Color.Transparent;
            this.ilbtn0.Images.SetKeyName(0, "btn0Dn.gif");
            this.ilbtn0.Images.SetKeyName(1, "btn0Norm.gif");
            this.ilbtn0.Images.SetKeyName(2, "btn0Up.gif");
            // 
            // ilbtnEsc
            // 
            this.ilbtnEsc.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilbtnEsc.ImageStream")));
            this.ilbtnEsc.TransparentColor = System.Drawing.Color.Transparent;
            this.ilbtnEsc.Images.SetKeyName(0, "btnEscDn.gif");
            this.ilbtnEsc.Images.SetKeyName(1, "btnEscNorm.gif");
            this.ilbtnEsc.Images.SetKeyName(2, "btnEscUp.gif");
            // 
            // ilbtnLinDn
            // 
            this.ilbtnLinDn.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilbtnLinDn.ImageStream")));
            this.ilbtnLinDn.TransparentColor = System.Drawing.Color.Transparent;
            this.ilbtnLinDn.Images.SetKeyName(0, "btnLinDnDn.gif");
            this.ilbtnLinDn.Images.SetKeyName(1, "btnLinDnNorm.gif");
            this.ilbtnLinDn.Images.SetKeyName(2, "btnLinDnUp.gif");
            // 
            // ilbtnLinUp
            // 
            this.ilbtnLinUp.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilbtnLinUp.ImageStream")));
            this.ilbtnLinUp.TransparentColor = System.Drawing.Color.Transparent;
            this.ilbtnLinUp.Images.SetKeyName(0, "btnLinUpDn.gif");
            this.ilbtnLinUp.Images.SetKeyName(1, "btnLinUpNorm.gif");
            this.ilbtnLinUp.Images.SetKeyName(2, "btnLinUpUp.gif");
            // 
            // ilbtnMax
            // 
            this.ilbtnMax.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilbtnMax.ImageStream")));
            this.ilbtnMax.TransparentColor = System.Drawing.Color.Transparent;
            this.ilbtnMax.Images.SetKeyName(0, "btnMaxDn.gif");
            this.ilbtnMax.Images.SetKeyName(1, "btnMaxNorm.gif");
            this.ilbtnMax.Images.SetKeyName(2, "btnMaxUp.gif");
            // 
            // ilbtnMenu
            // 
            this.ilbtnMenu.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilbtnMenu.ImageStream")));
            this.ilbtnMenu.TransparentColor = System.Drawing.Color.Transparent;
            this.ilbtnMenu.Images.SetKeyName(0, "btnMenuDn.gif");
            this.ilbtnMenu.Images.SetKeyName(1, "btnMenuNorm.gif");
            this.ilbtnMenu.Images.SetKeyName(2, "btnMenuUp.gif");
            // 
            // ilbtnMode
            // 
            this.ilbtnMode.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilbtnMode.ImageStream")));
            this.ilbtnMode.TransparentColor = System.Drawing.Color.Transparent;
            this.ilbtnMode.Images.SetKeyName(0, "btnModeDn.gif");
            this.ilbtnMode.Images.SetKeyName(1, "btnModeNorm.gif");
            this.ilbtnMode.Images.SetKeyName(2, "btnModeUp.gif");
            // 
            // ilbtnRelay
            // 
            this.ilbtnRelay.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilbtnRelay.ImageStream")));
            this.ilbtnRelay.TransparentColor = System.Drawing.Color.Transparent;
            this.ilbtnRelay.Images.SetKeyName(0, "btnRelayDn.gif");
            this.ilbtnRelay.Images.SetKeyName(1, "btnRelayNorm.gif");
            this.ilbtnRelay.Images.SetKeyName(2, "btnRelayUp.gif");
            // 
            // ilbtnUnits
            // 
            this.ilbtnUnits.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilbtnUnits.ImageStream")));
            this.ilbtnUnits.TransparentColor = System.Drawing.Color.Transparent;
            this.ilbtnUnits.Images.SetKeyName(0, "btnUnitsDn.gif");
            this.ilbtnUnits.Images.SetKeyName(1, "btnUnitsNorm.gif");
            this.ilbtnUnits.Images.SetKeyName(2, "btnUnitsUp.gif");
            // 
            // ilFigures
            // 
            this.ilFigures.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilFigures.ImageStream")));
            this.ilFigures.TransparentColor = System.Drawing.Color.Transparent;
            this.ilFigures.Images.SetKeyName(0, "f00.gif");
            this.ilFigures.Images.SetKeyName(1, "f01.gif");
            this.ilFigures.Images.SetKeyName(2, "f02.gif");
            this.ilFigures.Images.SetKeyName(3, "f03.gif");
            this.ilFigures.Images.SetKeyName(4, "f04.gif");
            this.ilFigures.Images.SetKeyName(5, "f05.gif");
            this.ilFigures.Images.SetKeyName(6, "f06.gif");
            this.ilFigures.Images.SetKeyName(7, "f07.gif");
            this.ilFigures.Images.SetKeyName(8, "f08.gif");
            this.ilFigures.Images.SetKeyName(9, "f09.gif");
            this.ilFigures.Images.SetKeyName(10, "f10.gif");
            this.ilFigures.Images.SetKeyName(11, "f11.gif");
            this.ilFigures.Images.SetKeyName(12, "f12.gif");
            this.ilFigures.Images.SetKeyName(13, "f13.gif");
            this.ilFigures.Images.SetKeyName(14, "f14.gif");
            this.ilFigures.Images.SetKeyName(15, "f15.gif");
            this.ilFigures.Images.SetKeyName(16, "fMinus.gif");
            this.ilFigures.Images.SetKeyName(17, "fPlus.gif");
            this.ilFigures.Images.SetKeyName(18, "fN.gif");
            this.ilFigures.Images.SetKeyName(19, "fKN.gif");
            this.ilFigures.Images.SetKeyName(20, "fKG.gif");
            this.ilFigures.Images.SetKeyName(21, "fT.gif");
            // 
            // ilSigns
            // 
            this.ilSigns.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilSigns.ImageStream")));
            this.ilSigns.TransparentColor = System.Drawing.Color.Transparent;
            this.ilSigns.Images.SetKeyName(0, "fSpace.gif");
            this.ilSigns.Images.SetKeyName(1, "fDot.gif");
            this.ilSigns.Images.SetKeyName(2, "fDblDot.gif");
            // 
            // lblConnect
            // 
            this.lblConnect.BackColor = System.Drawing.Color.Black;
            this.lblConnect.Font = new System.Drawing.Font("Franklin Gothic Medium", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblConnect.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.lblConnect.Location = new System.Drawing.Point(88, 80);
            this.lblConnect.Margin = new System.Windows.Forms.Padding(0);
            this.lblConnect.Name = "lblConnect";
            this.lblConnect.Size = new System.Drawing.Size(16, 22);
            this.lblConnect.TabIndex = 0;
            this.lblConnect.Text = "R";
            this.lblConnect.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblConnect.UseCompatibleTextRendering = true;
            this.lblConnect.Visible = false;
            // 
            // lblCellInfo
            // 
            this.lblCellInfo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.lblCellInfo.Font = new System.Drawing.Font("Franklin Gothic Medium", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblCellInfo.Location = new System.Drawing.Point(109, 80);
            this.lblCellInfo.Margin = new System.Windows.Forms.Padding(0);
            this.lblCellInfo.Name = "lblCellInfo";
            this.lblCellInfo.Size = new System.Drawing.Size(128, 22);
            this.lblCellInfo.TabIndex = 1;
            this.lblCellInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblCellInfo.UseCompatibleTextRendering = true;
            this.lblCellInfo.Visible = false;
            // 
            // lblTime
            // 
            this.lblTime.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.lblTime.Font = new System.Drawing.Font("Franklin Gothic Medium", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblTime.Location = new System.Drawing.Point(237, 80);
            this.lblTime.Margin = new System.Windows.Forms.Padding(0);
            this.lblTime.Name = "lblTime";
            this.lblTime.Size = new System.Drawing.Size(87, 22);
            this.lblTime.TabIndex = 2;
            this.lblTime.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblTime.UseCompatibleTextRendering = true;
            this.lblTime.Visible = false;
            // 
            // pbZeroState
            // 
            this.pbZeroState.Image = global::Briberen.Properties.Resources.fNull;
            this.pbZeroState.Location = new System.Drawing.Point(92, 175);
            this.pbZeroState.Margin = new System.Windows.Forms.Padding(0);
            this.pbZeroState.Name = "pbZeroState";
            this.pbZeroState.Size = new System.Drawing.Size(42, 22);
            this.pbZeroState.TabIndex = 3;
            this.pbZeroState.TabStop = false;
            this.pbZeroState.Visible = false;
            // 
            // pbLinDn
            // 
            this.pbLinDn.Image = global::Briberen.Properties.Resources.fLinDn;
            this.pbLinDn.Location = new System.Drawing.Point(140, 175);
            this.pbLinDn.Name = "pbLinDn";
            this.pbLinDn.Size = new System.Drawing.Size(78, 22);
            this.pbLinDn.TabIndex = 4;
            this.pbLinDn.TabStop = false;
            this.pbLinDn.Visible = false;
            // 
            // pbLinUp
            // 
            this.pbLinUp.Image = global::Briberen.Properties.Resources.fLinUp;
            this.pbLinUp.Location = new System.Drawing.Point(140, 175);
            this.pbLinUp.Margin = new System.Windows.Forms.Padding(0);
            this.pbLinUp.Name = "pbLinUp";
            this.pbLinUp.Size = new System.Drawing.Size(78, 22);
            this.pbLinUp.TabIndex = 5;
            this.pbLinUp.TabStop = false;
            this.pbLinUp.Visible = false;
            // 
            // pbMax
            // 
            this.pbMax.Image = global::Briberen.Properties.Resources.fMax;
            this.pbMax.Location = new System.Drawing.Point(140, 80);
            this.pbMax.Name = "pbMax";
            this.pbMax.Size = new System.Drawing.Size(55, 22);
            this.pbMax.TabIndex = 6;
            this.pbMax.TabStop = false;
            this.pbMax.Visible = false;
            // 
            // pbValue
            // 
            this.pbValue.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.pbValue.Location = new System.Drawing.Point(92, 120);
            this.pbValue.Name = "pbValue";
            this.pbValue.Size = new System.Drawing.Size(224, 44);
            this.pbValue.TabIndex = 7;
            this.pbValue.TabStop = false;
            this.pbValue.Visible = false;
            // 
            // pbRelayOn
            // 
            this.pbRelayOn.Image = global::Briberen.Properties.Resources.fRelayOn;
            this.pbRelayOn.Location = new System.Drawing.Point(224, 175);
            this.pbRelayOn.Name = "pbRelayOn";
            this.pbRelayOn.Size = new System.Drawing.Size(36, 22);
            this.pbRelayOn.TabIndex = 8;
            this.pbRelayOn.TabStop = false;
            this.pbRelayOn.Visible = false;
            // 
            // lblRelay
            // 
            this.lblRelay.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.lblRelay.Font = new System.Drawing.Font("Franklin Gothic Medium", 14.25F);
            this.lblRelay.Location = new System.Drawing.Point(263, 175);
            this.lblRelay.Margin = new System.Windows.Forms.Padding(0);
            this.lblRelay.Name = "lblRelay";
            this.lblRelay.Size = new System.Drawing.Size(61, 22);
            this.lblRelay.TabIndex = 9;
            this.lblRelay.Text = "000.0";
            this.lblRelay.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.lblRelay.UseCompatibleTextRendering = true;
            this.lblRelay.Visible = false;
            // 
            // pbRelayOff
            // 
            this.pbRelayOff.Image = global::Briberen.Properties.Resources.fRelayOff;
            this.pbRelayOff.Location = new System.Drawing.Point(224, 175);
            this.pbRelayOff.Margin = new System.Windows.Forms.Padding(0);
            this.pbRelayOff.Name = "pbRelayOff";
            this.pbRelayOff.Size = new System.Drawing.Size(42, 22);
            this.pbRelayOff.TabIndex = 10;
            this.pbRelayOff.TabStop = false;
            this.pbRelayOff.Visible = false;
            // 
            // ControlPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::Briberen.Properties.Resources.BumpFace;
            this.Controls.Add(this.pbRelayOff);
            this.Controls.Add(this.pbRelayOn);
            this.Controls.Add(this.lblTime);
            this.Controls.Add(this.pbValue);
            this.Controls.Add(this.pbMax);
            this.Controls.Add(this.pbZeroState);
            this.Controls.Add(this.lblCellInfo);
            this.Controls.Add(this.lblConnect);
            this.Controls.Add(this.pbLinUp);
            this.Controls.Add(this.pbLinDn);
            this.Controls.Add(this.lblRelay);
            this.Name = "ControlPanel";
            this.Size = new System.Drawing.Size(558, 268);
            this.Load += new System.EventHandler(this.ControlPanel_Load);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ControlPanel_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ControlPanel_MouseMove);
            this.MouseLeave += new System.EventHandler(this.ControlPanel_MouseLeave);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlPanel_MouseUp);
            ((System.ComponentModel.ISupportInitialize)(this.pbZeroState)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbLinDn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbLinUp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbMax)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbValue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbRelayOn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbRelayOff)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
