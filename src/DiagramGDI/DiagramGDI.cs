/*
 * Plots a growing series of points as a connected line inside a Windows Forms control, with a
 * labelled grid, mouse zoom and pan, and a separate path for printing. Points added through
 * AddPoint or AddSeries go into a shared buffer, and each one widens worldRect, the data-space
 * window, so the point stays in view. A timer invalidates the control every 30 ms; OnPaint then
 * draws the grid and the line by mapping worldRect onto localRect, the inner 80% of the control,
 * which Resize recomputes. Mouse handlers change worldRect directly, so the next repaint shows the
 * new view. Print reuses the same buffer and worldRect with fixed print colours and a caller-given
 * area.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DiagramGDI {
    public class DiagramGDI : UserControl {
        /// <summary>
        /// Factors of height / 1000 that scale pen widths and font sizes. For example, a height of
        /// 500 gives 0.5, a pen width of ceil(1) = 1 and a tick font of ceil(11) = 11. Resize sets
        /// localScale and Print sets printScale.
        /// </summary>
        float localScale = 1f, printScale = 1f;


        /// <summary>
        /// Current capacity of the points buffer. It starts at 20, Add doubles it, and ClearBuf
        /// sets it back to 20.
        /// </summary>
        int MaxCount = 20; //Макс. размер блока данных

        /// <summary>
        /// Created at the start of DrawPoints or PrintPoints and disposed at the end, so it only
        /// lives for one drawing pass.
        /// </summary>
        Pen diagramPen;
        Pen gridPen;
        /// <summary>
        /// Screen brushes. The colour property setters replace them, and the constructor sets every
        /// colour, so they are non-null after construction.
        /// </summary>
        SolidBrush backgroundBrush;
        SolidBrush axesBrush;
        SolidBrush gridBrush;
        SolidBrush diagramBrush;

        /// <summary>
        /// Print brushes are fixed in the constructor, and Print uses them whatever the screen
        /// colours are.
        /// </summary>
        SolidBrush printBackBrush;
        SolidBrush printAxesBrush;
        SolidBrush printGridBrush;
        SolidBrush printDiagramBrush;

        Graphics mainG, backG;
        Bitmap backBmp; //Контейнер для двойной буферизации
        /// <summary>
        /// Invalidates the control on every tick, so new points appear without an explicit refresh.
        /// </summary>
        System.Windows.Forms.Timer drawTimer;
        /// <summary>
        /// Number of valid entries at the start of points. Entries at or past Count are ignored
        /// when drawing and autosizing.
        /// </summary>
        int Count; //Число точек

        /// <summary>
        /// Data-space window with Y growing upward. Y is its lowest value and Bottom (Y + Height)
        /// its highest, which GlobalToLocal maps to the top pixel row.
        /// </summary>
        RectangleF worldRect; //Глобальный регион, определенный пользователем
        /// <summary>
        /// Pixel area of the plot inside the control, recomputed on Resize. The 10% margins around
        /// it hold the tick labels and captions.
        /// </summary>
        Rectangle localRect; //Локальный регион для перевода глобальных координат в локальные

        /// <summary>
        /// Pixel plot area for printing, set by Print before PrintGrid and PrintPoints run.
        /// </summary>
        Rectangle printLocalRect;

        /// <summary>
        /// Array of length MaxCount, of which only the first Count entries hold points, in the
        /// order they were added.
        /// </summary>
        PointF[] points; //Буфер точек

        Color m_background;
        Color m_axescolor;
        Color m_gridcolor;
        Color m_diagramcolor;
        /// <summary>
        /// Axis captions. XText is drawn below the plot's right corner and YText above its left
        /// corner.
        /// </summary>
        string m_xtext;
        string m_ytext;
        /// <summary>
        /// These four flags select which sides of the on-screen plot get tick labels. PrintGrid
        /// ignores them and always labels the bottom and left sides.
        /// </summary>
        bool m_allowleft;
        bool m_allowright;
        bool m_allowtop;
        bool m_allowbottom;
        /// <summary>
        /// When false, MouseMove returns at once, so neither zoom nor pan happens.
        /// </summary>
        bool canscalemove;

        /// <summary>
        /// A value of 0 is stored as 100. Setting Scale also resets worldRect to (0, 0, 100,
        /// Scale), which discards any growth, zoom or pan. DrawGrid and PrintGrid also use Scale to
        /// choose the Y label decimals.
        /// </summary>
        public int Scale { get { return m_scale; } set { if (value == 0) { m_scale = 100; } else { m_scale = value; } worldRect = new RectangleF(0, 0, 100, Scale); } }

        /// <summary>
        /// Each colour setter disposes the previous brush before making a new one, so repeated sets
        /// leave no brush behind.
        /// </summary>
        [CategoryAttribute("Colors")]
        public Color BackGround { get { return m_background; } set { m_background = value; if (backgroundBrush != null) backgroundBrush.Dispose(); backgroundBrush = new SolidBrush(m_background); } }
        [CategoryAttribute("Colors")]
        public Color AxesColor { get { return m_axescolor; } set { m_axescolor = value; if (axesBrush != null) axesBrush.Dispose(); axesBrush = new SolidBrush(m_axescolor); } }
        [CategoryAttribute("Colors")]
        public Color GridColor { get { return m_gridcolor; } set { m_gridcolor = value; if (gridBrush != null) gridBrush.Dispose(); gridBrush = new SolidBrush(m_gridcolor); } }
        [CategoryAttribute("Colors")]
        public Color DiagramColor { get { return m_diagramcolor; } set { m_diagramcolor = value; if (diagramBrush != null) diagramBrush.Dispose(); diagramBrush = new SolidBrush(m_diagramcolor); } }

        /// <summary>
        /// XText and YText are passed to MeasureString and DrawString on every paint.
        /// </summary>
        [CategoryAttribute("Captions")]
        public string XText { get { return m_xtext; } set { m_xtext = value; } }
        [CategoryAttribute("Captions")]
        public string YText { get { return m_ytext; } set { m_ytext = value; } }
        [CategoryAttribute("Captions")]
        public bool AllowLeft { get { return m_allowleft; } set { m_allowleft = value; } }
        [CategoryAttribute("Captions")]
        public bool AllowRight { get { return m_allowright; } set { m_allowright = value; } }
        [CategoryAttribute("Captions")]
        public bool AllowTop { get { return m_allowtop; } set { m_allowtop = value; } }
        [CategoryAttribute("Captions")]
        public bool AllowBottom { get { return m_allowbottom; } set { m_allowbottom = value; } }

        /// <summary>
        /// Old holds the last mouse position seen. Each MouseMove takes its delta from Old and then
        /// moves Old forward, so deltas are per event rather than from the press point.
        /// </summary>
        Point Old, New; //Точки начала и конца автомасштабирования 
        /// <summary>
        /// Set by MouseDown and cleared by MouseUp. While it is None, MouseMove only tracks the
        /// position.
        /// </summary>
        MouseAction mouseAction;
        /// <summary>
        /// Switching this off also stops Old from updating, so the first move after switching it
        /// back on is measured from the last position stored before that.
        /// </summary>
        public bool CanScaleMove { get { return canscalemove; } set { canscalemove = value; } }

        /// <summary>
        /// Stays 0 until the constructor assigns Scale, and the getter returns it unchanged.
        /// </summary>
        int m_scale;

        /// <summary>
        /// Действие мыши
        /// </summary>
        private enum MouseAction { None, Scale, Move };

        /// <summary>
        /// Same as ClearBuf: it empties the points and restores the default window.
        /// </summary>
        public void Reset() {
            ClearBuf();
        }

        /// <summary>
        /// Перераспределить буфер
        /// </summary>
        /// <param name="NewSize"></param>
        private void ReallocBuf(int NewSize) {

            // Copies the first min(old, new) points into a new array. Growing from 20 to 40 copies
            // all 20 points; shrinking from 40 to 10 keeps points 0–9. Equal sizes return without
            // allocating, and any exception leaves the old buffer in place.
            try {

                //Проверка на совпадение размера
                if (NewSize == points.Length) {
                    return;
                }

                //Создаем новый буфер
                PointF[] NP = new PointF[NewSize];

                //Перераспределяем

                //Наращивание
                if (NewSize > points.Length) {
                    // When growing, every old point fits, and the new tail stays at default (0,0)
                    // entries until Add fills them.
                    for (int i = 0; i < points.Length; i++) {
                        NP[i] = points[i];
                    }
                }

                //Уменьшение, начиная с индекса 0
                if (NewSize < points.Length) {
                    // When shrinking, points beyond NewSize are dropped.
                    for (int i = 0; i < NewSize; i++) {
                        NP[i] = points[i];
                    }
                }

                //Подключаем новый буфер
                points = NP;

            } catch (Exception) {
                return;
            }
        }

        /// <summary>
        /// Очистить весь буфер
        /// </summary>
        public void ClearBuf() {

            // Puts the buffer back to an empty 20-entry array and resets worldRect to (0, 0, 100,
            // Scale), which also drops any zoom or pan.
            try {

                //Устанавливаем стартовый размер
                MaxCount = 20;

                //Создаем буфер
                points = new PointF[MaxCount];

                //Обнуляем число точек
                Count = 0;

                //Переводим мировой регион на значения по умолчанию
                worldRect = new RectangleF(0, 0, 100, Scale);

            } catch (Exception) {
                return;
            }
        }

        /// <summary>
        /// Добавить точку в буфер
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        private void Add(float x, float y) {

            // Convenience overload that wraps the coordinates in a PointF.
            Add(new PointF(x, y));
        }

        /// <summary>
        /// Добавить точку в буфер
        /// </summary>
        /// <param name="p"></param>
        private void Add(PointF p) {

            //Корректируем глобальный регион по максимальным значениям

            //По Х
            if (p.X < worldRect.X) {
                worldRect.X = p.X;
            }
            // A point right of the window widens it so that Right equals p.X exactly, with no
            // margin. For example, X = 0, Width = 100 and p.X = 150 give Width = 150.
            if (p.X > worldRect.X + worldRect.Width) {
                worldRect.Width = p.X - worldRect.X;
            }

            //По Y
            if (p.Y < worldRect.Y + (worldRect.Height * 0.05)) {

                // Runs when the point falls in or below the bottom 5% band. The new point becomes
                // the lower anchor, and the current 95% level becomes the upper anchor.
                float yb = p.Y;
                float yt = (float)(worldRect.Y + (worldRect.Height * 0.95));
                // a is 5/90 of the anchor span, so the anchors end up at 5% and 95% of the new
                // height. For example, Y = 0, Height = 100 and p.Y = -8 give yt = 95, a ≈ 5.72, Y
                // ≈ -13.72 and Height ≈ 114.44.
                float a = ((yt - yb) / 90) * 5;
                worldRect.Y = yb - a;
                // The new height is the span plus 2a, which is 10/9 of the span. This leaves a 5%
                // margin above and below.
                worldRect.Height = yt - worldRect.Y + a;
            }
            // Mirrors the check above: a point in the top 5% of the height raises the top edge.
            if (p.Y > worldRect.Y + (worldRect.Height * 0.95)) {

                // Same rescaling as above with the roles swapped. The current 5% level stays
                // fixed, and the new point becomes the upper anchor. This test sees the window the
                // first check may already have changed.
                float yb = (float)(worldRect.Y + (worldRect.Height * 0.05));
                float yt = p.Y;
                float a = ((yt - yb) / 90) * 5;
                worldRect.Y = yb - a;
                worldRect.Height = yt - worldRect.Y + a;
            }

            //Проверяем заполненность буфера
            if (Count > 0.75 * MaxCount) {

                //Увеличиваем страницу
                MaxCount *= 2;

                //Перераспределяем память
                ReallocBuf(MaxCount);
            }

            //Добавляем в буфер точки
            try {
                // The capacity doubles once Count is above 75% of MaxCount. With 20 slots, adding
                // the 17th point (Count = 16 > 15) grows the buffer to 40. If this store throws,
                // the point is dropped and Count does not advance, although worldRect has already
                // been widened for it.
                points[Count] = p;
            } catch (Exception) {
                return;
            }

            //Возрастаем счетчик
            Count++;
        }


        /// <summary>
        /// Public entry points. Both end in Add, so they share its window growth and buffer growth.
        /// </summary>
        public void AddPoint(float x, float y) {
            AddPoint(new PointF(x, y));
        }

        public void AddPoint(PointF p) {
            Add(p);
        }



        /// <summary>
        /// Points are added in array order. The drawn line joins them in that order, not sorted by
        /// X.
        /// </summary>
        public void AddSeries(PointF[] points) {
            foreach (PointF p in points) {
                AddPoint(p);
            }
        }

        /// <summary>
        /// The loop length comes from Xpoints. Ypoints must be at least as long, or an
        /// IndexOutOfRangeException is thrown after the earlier pairs have already been added.
        /// </summary>
        public void AddSeries(float[] Xpoints, float[] Ypoints) {
            for (int i = 0; i < Xpoints.Length; i++) {
                AddPoint(Xpoints[i], Ypoints[i]);
            }
        }

        /// <summary>
        /// Linear map from worldRect to pixels, with Y flipped. For example, world (0, 0, 100, 100)
        /// and local (50, 40, 400, 320) map (25, 75) to X = 50 + 4 × 25 = 150 and Y = 40 + 3.2 ×
        /// (100 − 75) = 120. The results are truncated to int.
        /// </summary>
        Point GlobalToLocal(RectangleF globalClip, Rectangle localClip, PointF globalP) {
            Point localP = new Point {
                X = (int)(localClip.Left + (localClip.Width / globalClip.Width) * (globalP.X - globalClip.X)),
                Y = (int)(localClip.Top + (localClip.Height / globalClip.Height) * (globalClip.Bottom - globalP.Y))
            };
            return localP;
        }

        /// <summary>
        /// Does not subtract localClip's Left or Top, so it scales raw pixel offsets. MouseMove
        /// passes a pixel delta and then subtracts Left and Bottom, which leaves dx × W /
        /// localWidth and −dy × H / localHeight. Y is negated because screen Y grows downward.
        /// </summary>
        PointF LocalToGlobal(RectangleF globalClip, Rectangle localClip, Point localP) {
            PointF globalP = new PointF {
                X = globalClip.Left + (localP.X * (globalClip.Width / localClip.Width)),
                Y = globalClip.Bottom - (localP.Y * (globalClip.Height / localClip.Height))
            };
            return globalP;
        }

        /// <summary>
        /// Allocates the buffer, starts the repaint timer, enables double-buffered user painting,
        /// then sets the print brushes, the screen colours and Scale, in that order.
        /// </summary>
        public DiagramGDI() {
            InitializeComponent();

            //Выделяем первую порцию памяти
            try {
                // First buffer of MaxCount (20) points, matching what ClearBuf creates.
                points = new PointF[MaxCount];
            } catch (Exception) {
            }

            //Первичная установка глобального региона
            worldRect = new RectangleF(0, 0, 110, (float)(Scale * 1.1));

            //Точки изменения масштаба
            Old = new Point();
            New = new Point();


            //Таймер перерисовывает экран
            drawTimer = new System.Windows.Forms.Timer();
            // A 30 ms interval gives about 33 repaints per second whether or not data changed.
            drawTimer.Interval = 30; //мсек
            drawTimer.Tick += new EventHandler(drawTimer_Tick);
            drawTimer.Enabled = true;

            //Включаем буферизацию
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            // With UserPaint and AllPaintingInWmPaint, all drawing happens in OnPaint on an
            // off-screen buffer. Opaque skips background erasing, which is why DrawGrid starts
            // with Clear.
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.Opaque, true);

            // Mouse zoom and pan are on by default.
            CanScaleMove = true;

            //**************
            printBackBrush = new SolidBrush(Color.FromArgb(255, 255, 255));
            // Fixed print palette: white background, black axes and grid, dark grey line.
            printAxesBrush = new SolidBrush(Color.FromArgb(0, 0, 0));
            printGridBrush = new SolidBrush(Color.FromArgb(0, 0, 0));
            printDiagramBrush = new SolidBrush(Color.FromArgb(68, 68, 68));

            // The screen colours start as the print ones, so a chart made in code paints before
            // any colour is set.
            BackGround = Color.White;
            AxesColor = Color.Black;
            GridColor = Color.Black;
            DiagramColor = Color.FromArgb(68, 68, 68);

            // Until this line m_scale is 0, so the window set earlier had a height of 0 × 1.1 = 0.
            // Running the Scale setter here replaces it with (0, 0, 100, 100).
            Scale = 100;
        }

        private void drawTimer_Tick(object sender, EventArgs e) {
            // Forces a repaint on every tick, so OnPaint runs continuously.
            Invalidate();
        }

        protected override void Dispose(bool disposing) {
            // components is only created by designer code, so it may be null here.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            // Stopping the timer afterwards ends the periodic Invalidate calls on the disposed
            // control.
            base.Dispose(disposing);

            //Отключаем таймер
            drawTimer.Enabled = false;
        }

        #region Component Designer generated code
        /// <summary>
        /// Designer container. It stays null here, so Dispose skips it.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.Name = "DiagramGDI";
            this.Click += new EventHandler(DiagramGDI_Click);
            this.Resize += new EventHandler(DiagramGDI_Resize);
            this.Load += new EventHandler(DiagramGDI_Load);
            this.MouseUp += new MouseEventHandler(DiagramGDI_MouseUp);
            this.MouseMove += new MouseEventHandler(DiagramGDI_MouseMove);
            this.MouseDown += new MouseEventHandler(DiagramGDI_MouseDown);
        }
        #endregion

        private void DrawPoints(Graphics G) {

            // The line width scales with height. A height of 300 gives localScale 0.3 and a width
            // of ceil(0.6) = 1.
            diagramPen = new Pen(diagramBrush, (int)Math.Ceiling(localScale * 2));
            // The clip makes segments outside worldRect stop at the plot frame instead of drawing
            // over the labels.
            G.SetClip(localRect); //Устанавливаем область отображения
            G.SmoothingMode = SmoothingMode.AntiAlias;
            G.PixelOffsetMode = PixelOffsetMode.HighQuality;

            //Точки в пикселях
            int i;
            // One pixel point per stored point, converted from the current worldRect on each
            // paint. Zoom and pan therefore apply to all points without touching the buffer.
            Point[] LP = new Point[Count];

            //Для меньше двух точек не рисуем
            if (Count > 1) {
                //Переводим буфер глобальных точек в локальные
                for (i = 0; i < Count; i++) {
                    try {
                        LP[i] = GlobalToLocal(worldRect, localRect, points[i]);
                    } catch (Exception) {
                        continue;
                    }
                }
                // DrawLines needs at least two points, hence the Count > 1 guard. It joins the
                // points in buffer order.
                G.DrawLines(diagramPen, LP);
            }
            G.ResetClip(); //Отключаем область отображения
            diagramPen.Dispose();
        }

        /// <summary>
        /// Paints background, frame, grid lines, tick labels and captions in that order. Clear must
        /// come first because the control is opaque and nothing else erases the previous frame.
        /// </summary>
        private void DrawGrid(Graphics G) {
            //Фоновый цвет
            G.Clear(BackGround);

            float xmaingridstepdelta, ymaingridstepdelta;
            float log, t, p;

            // The frame around the plot uses the grid colour.
            Pen PenAxes = new Pen(gridBrush);
            G.DrawRectangle(PenAxes, localRect);
            PenAxes.Dispose();

            string xFormat, yFormat;

            //По Х
            int xDecimals = -1 * ((int)Math.Ceiling(Math.Log10(worldRect.Width / 5f)) - 1);
            // Decimals come from the range: the X decimal count is 1 − ceil(log10(W / 5)). W = 100
            // gives −1, so "{0:g}" is used; W = 0.5 gives 2, so "{0:f2}" is used.
            if (xDecimals > 0) {
                xFormat = "{0:f" + xDecimals.ToString() + "}";
            } else {
                xFormat = "{0:g}";
            }

            // Whatever the branch above chose, X labels are always formatted with two decimals.
            xFormat = "{0:f2}";

            //По Y, на случай автомасштабирования
            int yDecimals = -1 * ((int)(Math.Ceiling(Math.Log10(worldRect.Height / 5f))) - 1);
            // Same rule for Y. Height 0.5 gives 2 decimals, and height 100 falls back to "{0:g}".
            if (yDecimals > 0) {
                yFormat = "{0:f" + yDecimals.ToString() + "}";

            } else {
                yFormat = "{0:g}";
            }


            // While the window is less than three times Scale tall, Scale alone picks the Y
            // decimals. Scale 100 gives f2, and Scale 5 gives f4. Negative Scale matches no branch
            // and keeps the range-based format.
            if (worldRect.Height < Scale * 3) {
                if (Scale >= 1000) {
                    yFormat = "{0:f1}";
                } else if (Scale >= 100) {
                    yFormat = "{0:f2}";
                } else if (Scale >= 10) {
                    yFormat = "{0:f3}";
                } else if (Scale > 0 && Scale < 10) {
                    yFormat = "{0:f4}";
                }
            }


            // Grid steps are "nice" numbers. Let p = floor(log10 W) and the mantissa ck = W /
            // 10^p. The step is 2, 5 or 10 times 10^(p−1) for ck below 2, 5 or 10. W = 100 gives
            // step 20; W = 350 gives 50; W = 800 gives 100. That yields roughly 5–10 lines.
            log = worldRect.Width; 
            t = (float)Math.Log10(log);
            p = (float)Math.Floor(t);
            float ck = (float)(log / Math.Pow(10, p));
            float nxInt = 0;
            if (ck < 2) nxInt = 2;
            else if (ck < 5) nxInt = 5;
            else if (ck < 10) nxInt = 10;
            xmaingridstepdelta = (float)(nxInt * Math.Pow(10, p - 1));

            // Same step rule applied to the height.
            log = worldRect.Height;
            t = (float)Math.Log10(log);
            p = (float)Math.Floor(t);
            ck = (float)(log / Math.Pow(10, p));
            float nyInt = 0;
            if (ck < 2) nyInt = 2;
            else if (ck < 5) nyInt = 5;
            else if (ck < 10) nyInt = 10;
            ymaingridstepdelta = (float)(nyInt * Math.Pow(10, p - 1));

            
            int xaxisstart, xaxisstop;
            // Reused for every line and label position below.
            Point p1 = new Point();
            Point p2 = new Point();

            //Отрисовка сетки по X: основные линии
            xaxisstart = (int)Math.Ceiling(worldRect.Left / xmaingridstepdelta);
            // Indices run from ceil(Left / step) up to but not including ceil(Right / step). With
            // Left = 0, Right = 100 and step 20, lines are drawn at 0–80. The one at 100 would
            // coincide with the frame.
            xaxisstop = (int)Math.Ceiling(worldRect.Right / xmaingridstepdelta);

            for (int i = xaxisstart; i < xaxisstop; i++) {
                // Grid lines are always grey and ignore GridColor. Index 0 is the world zero line,
                // drawn solid and 2 px wide; all others are 1 px dotted.
                Pen pn = new Pen(Color.Gray);
                //X=0 - более другая линия
                if (i != 0) {
                    pn.Width = 1;
                    pn.DashStyle = DashStyle.Dot;

                } else {
                    pn.Width = 2;
                    pn.DashStyle = DashStyle.Solid;
                }

                //Рисуем в localRect
                p1 = GlobalToLocal(worldRect, localRect, new PointF(i * xmaingridstepdelta, worldRect.Top));
                // Only the X pixel of the mapping matters here. The Y ends are pinned to the frame
                // just below.
                p2 = GlobalToLocal(worldRect, localRect, new PointF(i * xmaingridstepdelta, worldRect.Bottom));
                // Pinning the ends to the frame makes each line span the full plot height.
                p1.Y = localRect.Top;
                p2.Y = localRect.Bottom;

                G.DrawLine(pn, p1, p2);
                pn.Dispose();
            }


            //Отрисовка сетки по Y: основные линии
            xaxisstart = (int)Math.Ceiling(worldRect.Top / ymaingridstepdelta);
            // For Y, Top is the lowest world value and Bottom the highest, so the same index rule
            // runs from low Y to high Y.
            xaxisstop = (int)Math.Ceiling(worldRect.Bottom / ymaingridstepdelta);

            // Same pen rule as for X: world Y = 0 is solid and 2 px wide.
            for (int i = xaxisstart; i < xaxisstop; i++) {
                Pen pn = new Pen(Color.Gray);
                //Y=0 - более другая линия
                if (i != 0) {
                    pn.Width = 1;
                    pn.DashStyle = DashStyle.Dot;
                } else {
                    pn.Width = 2;
                    pn.DashStyle = DashStyle.Solid;
                }

                p1 = GlobalToLocal(worldRect, localRect, new PointF(worldRect.Left, i * ymaingridstepdelta));
                p2 = GlobalToLocal(worldRect, localRect, new PointF(worldRect.Right, i * ymaingridstepdelta));
                // Pinning the X ends makes each horizontal line span the full plot width.
                p1.X = localRect.Left;
                p2.X = localRect.Right;

                G.DrawLine(pn, p1, p2);
                pn.Dispose();
            }



            //Отрисовка вспомогательных меток по Х

            xaxisstart = (int)Math.Ceiling(worldRect.Left / xmaingridstepdelta);
            // The labels use the same index range as the grid lines, so each label sits on a drawn
            // line.
            xaxisstop = (int)Math.Ceiling(worldRect.Right / xmaingridstepdelta);

            string label;
            // The tick font scales with height. A height of 500 gives size ceil(11) = 11.
            Font f = new Font("Courier", (float)Math.Ceiling(localScale * 22));
            SizeF s;
            for (int i = xaxisstart; i < xaxisstop; i++) {

                // Label values are index × step, so they show round multiples of the step.
                label = String.Format(xFormat, i * xmaingridstepdelta);

                // The measured size is used to centre each label and to keep it clear of the
                // frame.
                s = G.MeasureString(label, f);

                //В обычное состояние
                p1 = GlobalToLocal(worldRect, localRect, new PointF(i * xmaingridstepdelta, worldRect.Top));
                // Only the X of the mapped points is kept. Their Y is replaced by frame-relative
                // offsets below.
                p2 = GlobalToLocal(worldRect, localRect, new PointF(i * xmaingridstepdelta, worldRect.Bottom));
                // The top label ends up 1.5 text heights above the frame, because the next lines
                // also subtract one height. Its bottom edge then sits half a height clear of the
                // frame. The bottom label starts half a height below the frame.
                p1.Y = localRect.Top - (int)(s.Height*0.5);
                p2.Y = localRect.Bottom + (int)(s.Height * 0.5);
                p1.X -= (int)(s.Width / 2);
                // DrawString positions by the top-left corner, so subtracting the width and height
                // turns the anchor into a centred point above the line.
                p1.Y -= (int)s.Height;
                p2.X -= (int)(s.Width / 2);

                // Each side is drawn only when its flag is set, and both can be on at once.
                if (AllowTop) {
                    G.DrawString(label, f, gridBrush, p1);
                }

                if (AllowBottom) {
                    G.DrawString(label, f, gridBrush, p2);
                }
            }

            //Отрисовка вспомогательных меток по Y
            xaxisstart = (int)Math.Ceiling(worldRect.Top / ymaingridstepdelta);
            // Y labels use the same index range as the horizontal grid lines.
            xaxisstop = (int)Math.Ceiling(worldRect.Bottom / ymaingridstepdelta);
            
            for (int i = xaxisstart; i < xaxisstop; i++) {
                // Y labels use yFormat, chosen earlier from the range or from Scale.
                label = String.Format(yFormat, i * ymaingridstepdelta);

                s = G.MeasureString(label, f);

                // Only the Y of the mapped points is kept; the X comes from the frame edges below.
                p1 = GlobalToLocal(worldRect, localRect, new PointF(worldRect.Left, i * ymaingridstepdelta));
                p2 = GlobalToLocal(worldRect, localRect, new PointF(worldRect.Right, i * ymaingridstepdelta));
                // Labels are pushed half a text height away from the frame on either side. The
                // text height also serves as the horizontal gap.
                p1.X = localRect.Left - (int)(s.Height) / 2;
                p2.X = localRect.Right + (int)(s.Height) / 2;
                // Shifting by half the height centres each label vertically on its line.
                // Subtracting the width right-aligns left-side labels against the gap.
                p1.Y -= (int)(s.Height/2);
                p1.X -= (int)s.Width;
                p2.Y -= (int)(s.Height / 2);

                // Left and right labels follow their own flags, independent of the top and bottom
                // ones.
                if (AllowLeft) {
                    G.DrawString(label, f, gridBrush, p1);
                }

                if (AllowRight) {
                    G.DrawString(label, f, gridBrush, p2);
                }
            }



            //Рисуем подписи к координатным осям

            //Подпись сверху
            f.Dispose();
            // The tick font is released above, and captions use a larger bold font of size ceil(24
            // × localScale).
            f = new Font("Courier", (float)Math.Ceiling(localScale * 24), FontStyle.Bold);
            s = G.MeasureString(XText, f);
            // XText is centred on the frame's right edge, 1.3 text heights below the frame, so it
            // sits under the bottom tick labels.
            G.DrawString(XText, f, gridBrush, (float)(localRect.Right - ((int)s.Width / 2)), (float)(localRect.Bottom + s.Height * 1.3));

            //Подпись слева
            s = G.MeasureString(YText, f);
            // YText is centred on the frame's left edge, two text heights above the frame, clear
            // of the top tick labels.
            G.DrawString(YText, f, gridBrush, (float)(localRect.Left - ((int)s.Width / 2)), (float)localRect.Top - (s.Height * 2));
            // Disposing the caption font here closes out the font created in this pass.
            f.Dispose();
        }

        private void DrawDiagram(Graphics G) {
            
            // The grid goes first because it clears the surface. The line is then drawn on top.
            DrawGrid(G);
            DrawPoints(G);
        }

        /// <summary>
        /// Mirrors DrawPoints but uses printLocalRect, printScale and the print line colour. It
        /// uses the same worldRect, so a print shows the current zoom and pan.
        /// </summary>
        private void PrintPoints(Graphics G, int x, int y, int w, int h) {
            
            // The pen width scales with the printed height.
            diagramPen = new Pen(printDiagramBrush, (int)Math.Ceiling(printScale * 2));
            // Clips the line to the printed plot area.
            G.SetClip(printLocalRect); //Устанавливаем область отображения
            G.SmoothingMode = SmoothingMode.AntiAlias;
            G.PixelOffsetMode = PixelOffsetMode.HighQuality;

            //Точки в пикселях
            int i;
            // Points are converted against the print area, and as on screen at least two are
            // needed before anything is drawn.
            Point[] LP = new Point[Count];

            //Для меньше двух точек не рисуем
            if (Count > 1) {
                //Переводим буфер глобальных точек в локальные
                for (i = 0; i < Count; i++) {
                    try {
                        LP[i] = GlobalToLocal(worldRect, printLocalRect, points[i]);
                    } catch (Exception) {
                        continue;
                    }
                }
                G.DrawLines(diagramPen, LP);
            }
            G.ResetClip(); //Отключаем область отображения
            diagramPen.Dispose();        
        }

        /// <summary>
        /// Mirrors DrawGrid with print colours, with these differences: nothing clears the page,
        /// grid lines use the print grid colour instead of grey, and labels are drawn only below
        /// and to the left, flush against the frame.
        /// </summary>
        private void PrintGrid(Graphics G, int x, int y, int w, int h) {
            
            // Holds the two grid steps, computed below by the same nice-number rule as on screen.
            float xmaingridstepdelta, ymaingridstepdelta;
            float log, t, p;

            // The frame uses the print grid colour.
            Pen PenAxes = new Pen(printGridBrush);
            G.DrawRectangle(PenAxes, printLocalRect);

            string xFormat, yFormat;

            //По Х
            int xDecimals = -1 * ((int)Math.Ceiling(Math.Log10(worldRect.Width / 5f)) - 1);
            // Decimal selection works exactly as in DrawGrid.
            if (xDecimals > 0) {
                xFormat = "{0:f" + xDecimals.ToString() + "}";
            } else {
                xFormat = "{0:g}";
            }

            //По Y
            int yDecimals = -1 * ((int)Math.Ceiling(Math.Log10(worldRect.Height / 5f)) - 1);
            if (yDecimals > 0) {
                yFormat = "{0:f" + yDecimals.ToString() + "}";
            } else {
                yFormat = "{0:g}";
            }

            // X labels always print with two decimals, as on screen.
            xFormat = "{0:f2}";

            // The same Scale-based override of the Y decimals as on screen.
            if (worldRect.Height < Scale * 3) {
                if (Scale >= 1000) {
                    yFormat = "{0:f1}";
                } else if (Scale >= 100) {
                    yFormat = "{0:f2}";
                } else if (Scale >= 10) {
                    yFormat = "{0:f3}";
                } else if (Scale > 0 && Scale < 10) {
                    yFormat = "{0:f4}";
                }
            }


            // The same 2-5-10 step rule as DrawGrid, so screen and print show the same grid
            // spacing for the same worldRect.
            log = worldRect.Width;
            t = (float)Math.Log10(log);
            p = (float)Math.Floor(t);
            float ck = (float)(log / Math.Pow(10, p));
            float nxInt = 0;
            if (ck < 2) nxInt = 2;
            else if (ck < 5) nxInt = 5;
            else if (ck < 10) nxInt = 10;
            // X step from the width; the Y step follows from the height the same way.
            xmaingridstepdelta = (float)(nxInt * Math.Pow(10, p - 1));
            log = worldRect.Height;
            t = (float)Math.Log10(log);
            p = (float)Math.Floor(t);
            ck = (float)(log / Math.Pow(10, p));
            float nyInt = 0;
            if (ck < 2) nyInt = 2;
            else if (ck < 5) nyInt = 5;
            else if (ck < 10) nyInt = 10;
            ymaingridstepdelta = (float)(nyInt * Math.Pow(10, p - 1));


            // These temporaries hold the line and label positions for the print pass.
            int xaxisstart, xaxisstop;
            Point p1 = new Point();
            Point p2 = new Point();

            //Отрисовка сетки: основные линии
            xaxisstart = (int)Math.Ceiling(worldRect.Left / xmaingridstepdelta);
            // The same index range rule: no line is drawn at the right edge itself.
            xaxisstop = (int)Math.Ceiling(worldRect.Right / xmaingridstepdelta);

            // One vertical print line per index in the range.
            for (int i = xaxisstart; i < xaxisstop; i++)
            {
                // Line colour comes from the print grid brush. Index 0 again marks the world zero
                // line.
                Pen pn = new Pen(printGridBrush.Color);
                if (i != 0)
                {
                    pn.Width = 1;
                    pn.DashStyle = DashStyle.Dot;

                }
                else
                {
                    pn.Width = 2;
                    pn.DashStyle = DashStyle.Solid;
                }

                //Рисуем в printLocalRect
                p1 = GlobalToLocal(worldRect, printLocalRect, new PointF(i * xmaingridstepdelta, worldRect.Top));
                p2 = GlobalToLocal(worldRect, printLocalRect, new PointF(i * xmaingridstepdelta, worldRect.Bottom));
                // Pinning the ends makes the printed lines span the full area height.
                p1.Y = printLocalRect.Top;
                p2.Y = printLocalRect.Bottom;

                G.DrawLine(pn, p1, p2);
            }

            xaxisstart = (int)Math.Ceiling(worldRect.Top / ymaingridstepdelta);
            // The horizontal print lines run over the same Y index range as on screen.
            xaxisstop = (int)Math.Ceiling(worldRect.Bottom / ymaingridstepdelta);

            for (int i = xaxisstart; i < xaxisstop; i++)
            {
                Pen pn = new Pen(printGridBrush.Color);
                if (i != 0)
                {
                    pn.Width = 1;
                    pn.DashStyle = DashStyle.Dot;
                }
                else
                {
                    pn.Width = 2;
                    pn.DashStyle = DashStyle.Solid;
                }

                p1 = GlobalToLocal(worldRect, printLocalRect, new PointF(worldRect.Left, i * ymaingridstepdelta));
                p2 = GlobalToLocal(worldRect, printLocalRect, new PointF(worldRect.Right, i * ymaingridstepdelta));
                p1.X = printLocalRect.Left;
                p2.X = printLocalRect.Right;

                G.DrawLine(pn, p1, p2);
            }



            //Отрисовка вспомогательных меток по Х
            xaxisstart = (int)Math.Ceiling(worldRect.Left / xmaingridstepdelta);
            // X labels use the same index range as the vertical lines.
            xaxisstop = (int)Math.Ceiling(worldRect.Right / xmaingridstepdelta);

            string label;
            // The print tick font scales with the height passed to Print.
            Font f = new Font("Courier", (float)Math.Ceiling(printScale * 22));
            SizeF s;
            for (int i = xaxisstart; i < xaxisstop; i++)
            {
                // Both ends are still computed, but only the bottom one (p2) is drawn below.
                p1 = GlobalToLocal(worldRect, printLocalRect, new PointF(i * xmaingridstepdelta, worldRect.Top));
                p2 = GlobalToLocal(worldRect, printLocalRect, new PointF(i * xmaingridstepdelta, worldRect.Bottom));
                p1.Y = printLocalRect.Top;
                p2.Y = printLocalRect.Bottom;

                label = String.Format(xFormat, i * xmaingridstepdelta);
                s = G.MeasureString(label, f);

                p1.X -= (int)(s.Width / 2);
                p1.Y -= (int)(s.Height);
                p2.X -= (int)(s.Width / 2);

                // The X label is centred on its line, with its top edge on the frame's bottom.
                G.DrawString(label, f, printGridBrush, p2);
            }
            
            //Отрисовка вспомогательных меток по Y
            xaxisstart = (int)Math.Ceiling(worldRect.Top / ymaingridstepdelta);
            // Y labels use the same index range as the horizontal lines.
            xaxisstop = (int)Math.Ceiling(worldRect.Bottom / ymaingridstepdelta);
            for (int i = xaxisstart; i < xaxisstop; i++)
            {
                p1 = GlobalToLocal(worldRect, printLocalRect, new PointF(worldRect.Left, i * ymaingridstepdelta));
                p2 = GlobalToLocal(worldRect, printLocalRect, new PointF(worldRect.Right, i * ymaingridstepdelta));
                p1.X = printLocalRect.Left;
                p2.X = printLocalRect.Right;

                label = String.Format(yFormat, i * ymaingridstepdelta);
                s = G.MeasureString(label, f);

                p1.Y -= (int)(s.Height / 2);
                p1.X -= (int)(s.Width);
                p2.Y -= (int)(s.Height / 2);

                // The Y label is right-aligned to the frame's left edge and centred vertically on
                // its line.
                G.DrawString(label, f, printGridBrush, p1);
            }

            //Рисуем подписи к координатным осям

            //Подпись сверху
            f = new Font("Courier", (float)Math.Ceiling(24 * printScale), FontStyle.Bold);
            // Captions are placed as on screen, measured with the print font.
            s = G.MeasureString(XText, f);
            // XText goes below the printed plot, centred on its right edge.
            G.DrawString(XText, f, printGridBrush, (float)(printLocalRect.Right - ((int)s.Width / 2)), (float)(printLocalRect.Bottom + s.Height * 1.3));

            //Подпись слева
            s = G.MeasureString(YText, f);
            G.DrawString(YText, f, printGridBrush, (float)(printLocalRect.Left - ((int)s.Width / 2)), (float)printLocalRect.Top - (s.Height * 2));

        }



   
     

        /// <summary>
        /// Печать деаграммы
        /// </summary>
        /// <param name="G"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="w"></param>
        /// <param name="h"></param>
        public void Print(Graphics G, int x, int y, int w, int h) {

            //Области отображения частей деаграммы
            printLocalRect = new Rectangle((int)(x + w * 0.1), (int)(y + h * 0.1), (int)(w * 0.8), (int)(h * 0.8));

            //Коэффициент изменения масштаба задан фиксированным!
            printScale = h / 1000f;
            
            // printLocalRect is the inner 80% of the given area. For example, x = 0, y = 0, w =
            // 1000, h = 800 give (100, 80, 800, 640), and printScale = 0.8, so the tick font is
            // ceil(17.6) = 18 and the pen width is ceil(1.6) = 2. Both of these must be set before
            // the two calls, which read them.
            PrintGrid(G, x, y, w, h);
            PrintPoints(G, x, y, w, h);
        }


        /// <summary>
        /// Событие перерисовки экрана
        /// </summary>
        /// <param name="pe"></param>
        protected override void OnPaint(PaintEventArgs pe) {
            // The diagram is drawn before base.OnPaint, so any Paint event handlers draw on top of
            // it.
            DrawDiagram(pe.Graphics);
            base.OnPaint(pe);
        }

        private void DiagramGDI_Resize(object sender, EventArgs e) {

            // Leaves 10% margins on every side for labels. A 600 × 400 control gives (60, 40, 480,
            // 320) and localScale 0.4.
            localRect = new Rectangle((int)(Width * 0.1), (int)(Height * 0.1), (int)(Width * 0.8), (int)(Height * 0.8));
            localScale = Height / 1000f;
        }

        private void DiagramGDI_MouseDown(object sender, MouseEventArgs e) {
            // The left button selects zoom and the right button selects pan. Other buttons leave
            // the previous action in place.
            if (e.Button == MouseButtons.Left) {
                this.mouseAction = MouseAction.Scale;
            }

            if (e.Button == MouseButtons.Right) {
                this.mouseAction = MouseAction.Move;
            }

            //Запоминаем точки 
            Old.X = e.X;
            // Storing the press point makes the first move's delta start from where the button
            // went down.
            Old.Y = e.Y;
        }
        
        /// <summary>
        /// Runs on every mouse move, with or without a button held, so Old keeps tracking the
        /// cursor.
        /// </summary>
        private void DiagramGDI_MouseMove(object sender, MouseEventArgs e) {
            //Есть ли низкоуровневый выключатель?
            if (!CanScaleMove) {
                return;
            }
               
            //Запоминаем точки 
            New.X = e.X;
            // The delta below is from the previous event, not from the press point.
            New.Y = e.Y;

            //Обновляем
            int dx = New.X - Old.X;
            // Screen Y grows downward, so dy > 0 means the cursor moved down.
            int dy = New.Y - Old.Y;

            //Чтобы просчитать смещение до следующей итерации
            Old.X = New.X;
            // Advancing Old now makes each event apply only its own increment.
            Old.Y = New.Y;

            //Переводим в мировые координаты
            // Converts the mouse delta in pixels to a world delta. Example: 100 world units over
            // 500 px makes dx=10 equal 2 units.
            PointF tPoint = LocalToGlobal(worldRect, localRect, new Point(dx, dy));
            // Removing the window origin leaves the world-space delta. The Y component has the
            // opposite sign of dy.
            tPoint.X -= worldRect.Left;
            tPoint.Y -= worldRect.Bottom;

            //Проверка - левая кнопка = масштабирование, правая кнопка = перемещение
            switch (mouseAction) {
                case MouseAction.Move:
                    // Subtracting the world delta makes the content follow the cursor. Dragging
                    // right or down moves the window left or up.
                    worldRect.X -= tPoint.X;
                    worldRect.Y -= tPoint.Y;
                    break;
                // Zoom is symmetric about the window centre. Dragging right 10 px with Width 100
                // gives sx = 2, moving X by +2 and shrinking Width by 4, so the view zooms in.
                // Dragging left zooms out.
                case MouseAction.Scale:
                    
                    //Масштабирование по всем осям
                   
                    //!Создавалось некоторое "сопротивление" левой кнопки при масштабировании (*0.002), где этот коэффициент устанавливает порог уменьшения масштаба по принятой дистанции
                    
                    double sx = worldRect.Width * dx * 0.002;
                    // Vertically, dragging down (dy > 0) makes the height grow, so the view zooms
                    // out, while dragging up zooms in.
                    double sy = worldRect.Height * dy * 0.002;

                    //Достигается радиус 0.1 у обеих осей, дальше увеличение масштаба глобальной системы не происходит
                    if (tPoint.X > 0 && Math.Abs(worldRect.Width) <= 0.1) {
                    } else {
                        // This step is skipped only when zooming in (tPoint.X > 0) while the width
                        // is already within 0.1.
                        worldRect.X += (float)sx;
                        worldRect.Width -= (float)(sx * 2);
                    }

                    if (tPoint.Y > 0 && Math.Abs(worldRect.Height) <= 0.1) {
                    } else {
                        // Dragging up gives tPoint.Y > 0, which shrinks the height, so the same
                        // 0.1 limit stops further vertical zoom-in.
                        worldRect.Y -= (float)sy;
                        worldRect.Height += (float)(sy * 2);
                    }
                    
                    break;
            }
        }

        private void DiagramGDI_MouseUp(object sender, MouseEventArgs e) {
            // After release, moves only track the position until the next press.
            mouseAction = MouseAction.None;
        }

        /// <summary>
        /// Sets the repaint timer running. It is already enabled by the constructor, so this only
        /// has an effect if it was stopped.
        /// </summary>
        private void DiagramGDI_Click(object sender, EventArgs e) {
            
            //Возобновление (обновление) деаграммы
            drawTimer.Enabled = true;
        }

        /// <summary>
        /// Автоматическое масштабирование по оси Y
        /// </summary>
        public void AutoSize() {

            // With no points the window is left unchanged.
            if (Count == 0) {
                return;
            }

            // Scans only the first Count points for the Y minimum and maximum.
            float tymin = points[0].Y;
            float tymax = points[0].Y;
            int i;
            for (i = 0; i < Count; i++) {

                if (points[i].Y < tymin) {
                    tymin = points[i].Y;
                }

                if (points[i].Y > tymax) {
                    tymax = points[i].Y;
                }
            }

            // The X range runs from the first stored point to the last, taking buffer order as X
            // order. If the last X is smaller, Width comes out negative.
            worldRect.X = points[0].X;

            worldRect.Width = points[Count - 1].X - worldRect.X;

            // Y gets a 5% margin of the range on each side. Y values from 10 to 30 give Height 20,
            // TH 1, Y 9 and Height 22.
            worldRect.Height = tymax - tymin;
            float TH = worldRect.Height * 0.05f;
            worldRect.Y = tymin - TH;
            worldRect.Height += TH * 2;
        }

        private void DiagramGDI_Load(object sender, EventArgs e) {
                   
        }
    }
}
