/*
 * Runs a borderless main window whose clickable shape is cut from the control panel's background
 * image. It also positions a second window, reached through astmDyna's ISource view. Load restores
 * both windows' saved geometry and sound flag from Ini, pulls them back onto the primary screen,
 * then connects astmDyna. A left-drag moves the window. A right-click opens a menu that opens
 * astmDyna dialogs, resets the layout, switches sound or closes. Geometry is written back to ini
 * whenever sound changes, the layout is reset or the form closes, so ini and astmDyna must exist
 * before any of those handlers run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Briberen
{
    public class FormMain : Form
    {
        int oldX;
        int oldY;
        bool moving = false;
        ASTMDyna astmDyna;
        Ini ini;
        
        private System.ComponentModel.IContainer components;

        #region components


        ControlPanel controlPanel1;
        private ContextMenu contextMenu1;
        private MenuItem mnuWndTest;
        private MenuItem mnuWndSetDefault;
        private MenuItem menuItem4;
        private MenuItem mnuSound;
        private MenuItem mnuSoundSystem;
        private MenuItem mnuSoundOff;
        private MenuItem mnuHelp;
        private MenuItem mnuHelpAbout;
        private MenuItem menuItem10;
        private MenuItem mnuExit;
        private MenuItem mnuSettings;
        private MenuItem mnuSettingsCells;
        private MenuItem mnuSettingsRelay;
        private MenuItem mnuSettingsOther;
        private MenuItem menuItem2;

        #endregion

        #region functions


        public FormMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Uses the top-left pixel's colour as the background and turns each row's runs of other
        /// colours into 1-pixel-high rectangles joined into the region. For example, a row reading
        /// background, background, X, X, background opens a run at j=2, closes it at j=4 and adds
        /// (2, i, 2, 1).
        /// </summary>
        Region GetRegion(Image image)
        {
            // Starts empty, so only the unioned runs become part of the window shape.
            Region r = new Region(new Rectangle(0, 0, 0, 0));

            Bitmap b;
            Color c;
            int i, j, w, h, l = -1;

            w = image.Width;
            h = image.Height;
            // Image has no GetPixel, so it is copied into a Bitmap of the same size for per-pixel
            // reads.
            b = new Bitmap(image, w, h);

            c = b.GetPixel(0, 0);

            for (i = 0; i < h; i++)
            {
                // l holds the start column of the current run, or -1 while scanning background.
                l = -1;
                for (j = 0; j < w; j++)
                {
                    if (l < 0)
                    {
                        if (b.GetPixel(j, i) != c) l = j;
                    }
                    else
                    {
                        if (b.GetPixel(j, i) == c) { r.Union(new Rectangle(l, i, j - l, 1)); l = -1; }
                    }
                }
                // Closes a run that reaches the right edge, giving it width w - l.
                if (l >= 0) r.Union(new Rectangle(l, i, w - l, 1));
            }

            b.Dispose();
            return r;
        }
        
        /// <summary>
        /// Copies both windows' current position and size into ini, then writes it out.
        /// </summary>
        void SaveIni()
        {
            ini.FormMainX = this.Left;
            ini.FormMainY = this.Top;
            ini.FormMainW = this.Width;
            ini.FormMainH = this.Height;

            ISource i = astmDyna;

            ini.FormSubX = i.Left;
            ini.FormSubY = i.Top;
            ini.FormSubW = i.Width;
            ini.FormSubH = i.Height;

            ini.Save();
        }

        /// <summary>
        /// Puts the main window at the screen origin and the second window directly beneath it at
        /// the same width and 1.5 times the height. With Height 249, the second window gets Top 249
        /// and Height 249 * 3 / 2 = 373 under integer division.
        /// </summary>
        void ResetWinPos()
        {
            this.Top = 0;
            this.Left = 0;

            ISource i = astmDyna;

            i.Left = this.Left;
            i.Top = this.Top + this.Height;
            i.Width = this.Width;
            i.Height = this.Height * 3 / 2; 
            
            astmDyna.UpdateFormsPos();

            SaveIni();
        }

        private void FormMain_Load(object sender, EventArgs e)
        {
            // размер\позиция
            controlPanel1.Location = new Point(0, 0);
            // Sizing the panel and form to the background image keeps them aligned with the region
            // built from it.
            controlPanel1.Size = controlPanel1.BackgroundImage.Size;
            this.Size = controlPanel1.BackgroundImage.Size;
            this.Region = GetRegion(controlPanel1.BackgroundImage);

            astmDyna = new ASTMDyna(controlPanel1);
            astmDyna.Owner = this;

            ini = new Ini();
            // A null result means no stored settings, so the else branch applies the default
            // layout.
            Ini stored = ini.Open();

            if (stored != null)
            {
                // Once stored values are adopted, the checks below shift a window left or up when
                // its right or bottom edge reaches the working area. A negative coordinate is
                // raised to 0 instead. For example, width 1920, X 1800 and W 485 give X 1435.
                ini = stored;

                // проверить положения окон
                if (ini.FormMainX + ini.FormMainW >= Screen.PrimaryScreen.WorkingArea.Width)
                    ini.FormMainX = Screen.PrimaryScreen.WorkingArea.Width - ini.FormMainW;
                else if (ini.FormMainX < 0) ini.FormMainX = 0;
                if (ini.FormMainY + ini.FormMainH >= Screen.PrimaryScreen.WorkingArea.Height)
                    ini.FormMainY = Screen.PrimaryScreen.WorkingArea.Height - ini.FormMainH;
                else if (ini.FormMainY < 0) ini.FormMainY = 0;

                if (ini.FormSubX + ini.FormSubW >= Screen.PrimaryScreen.WorkingArea.Width) 
                    ini.FormSubX = Screen.PrimaryScreen.WorkingArea.Width - ini.FormSubW;
                else if (ini.FormSubX < 0) ini.FormSubX = 0;
                if (ini.FormSubY + ini.FormSubH >= Screen.PrimaryScreen.WorkingArea.Height)
                    ini.FormSubY = Screen.PrimaryScreen.WorkingArea.Height - ini.FormSubH;
                else if (ini.FormSubY < 0) ini.FormSubY = 0;

                this.Left = ini.FormMainX;
                this.Top = ini.FormMainY;
                this.Width = ini.FormMainW;
                this.Height = ini.FormMainH;

                ISource i = astmDyna;

                i.Left = ini.FormSubX;
                i.Top = ini.FormSubY;
                i.Width = ini.FormSubW;
                i.Height = ini.FormSubH;

                // Reuses the menu handlers so the checkmarks and controlPanel1 match the stored
                // flag. They also call SaveIni, which saves the geometry just applied.
                if (ini.Sound)
                    mnuSoundSystem_Click(null, e);
                else
                    mnuSoundOff_Click(null, e);
            }
            else
            {
                ResetWinPos();
            }

            // подтянуть порты
            astmDyna.Connect();
        }

        /// <summary>
        /// Records the press point in client coordinates to start a drag.
        /// </summary>
        private void FormMain_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                oldX = e.X;
                oldY = e.Y;
                moving = true;
            }
        }

        private void FormMain_MouseMove(object sender, MouseEventArgs e)
        {
            if (moving)
            {
                // Each move shifts the form by the cursor's offset from the press point. Pressed
                // at (10,10) and moved to (15,12), the form goes 5 right and 2 down, which brings
                // the cursor back to (10,10) in client terms.
                this.Left = this.Left + e.X - oldX;
                this.Top = this.Top + e.Y - oldY;
            }
        }

        private void FormMain_MouseUp(object sender, MouseEventArgs e)
        {
            // Ends a drag whichever button is released.
            moving = false;
        }

        private void FormMain_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Uses the form's client coordinates as panel coordinates, which holds because
                // Load places controlPanel1 at (0,0).
                contextMenu1.Show(controlPanel1, e.Location);
            }
        }

        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Disconnects astmDyna before saving the final window geometry.
            astmDyna.Disconnect();

            SaveIni();
        }

        // menu

        private void mnuWndTest_Click(object sender, EventArgs e)
        {
            astmDyna.ShowTest();
        }

        private void mnuWndSetDefault_Click(object sender, EventArgs e)
        {
            ResetWinPos();
        }

        private void mnuSettingsCells_Click(object sender, EventArgs e)
        {
            astmDyna.ShowCellsSettings();
        }

        private void mnuSettingsRelay_Click(object sender, EventArgs e)
        {
            astmDyna.ShowRelaySettings();
        }

        private void mnuSettingsOther_Click(object sender, EventArgs e)
        {
            astmDyna.ShowMenuSettings();
        }

        private void mnuSoundSystem_Click(object sender, EventArgs e)
        {
            // RadioCheck only changes the check glyph, so the two sound items clear and set each
            // other's state by hand.
            mnuSoundOff.Checked = false;
            mnuSoundSystem.Checked = true;

            ini.Sound = true;
            controlPanel1.Sound = ini.Sound;

            SaveIni();
        }

        private void mnuSoundOff_Click(object sender, EventArgs e)
        {
            mnuSoundSystem.Checked = false;
            mnuSoundOff.Checked = true;

            ini.Sound = false;
            controlPanel1.Sound = ini.Sound;

            SaveIni();
        }

        private void mnuHelpAbout_Click(object sender, EventArgs e)
        {
            FormAbout fa = new FormAbout();
            fa.ShowDialog();
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here.
            fa.Dispose();
        }

        private void mnuExit_Click(object sender, EventArgs e)
        {
            // Close raises FormClosing, so the disconnect and save still run when exiting from the
            // menu.
            this.Close();
        }


        #endregion

        #region Windows Form Designer generated code

        // Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.mnuWndTest = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.mnuSettings = new System.Windows.Forms.MenuItem();
            this.mnuSettingsCells = new System.Windows.Forms.MenuItem();
            this.mnuSettingsRelay = new System.Windows.Forms.MenuItem();
            this.mnuSettingsOther = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.mnuWndSetDefault = new System.Windows.Forms.MenuItem();
            this.mnuSound = new System.Windows.Forms.MenuItem();
            this.mnuSoundSystem = new System.Windows.Forms.MenuItem();
            this.mnuSoundOff = new System.Windows.Forms.MenuItem();
            this.mnuHelp = new System.Windows.Forms.MenuItem();
            this.mnuHelpAbout = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.mnuExit = new System.Windows.Forms.MenuItem();
            this.controlPanel1 = new Briberen.ControlPanel();
            this.SuspendLayout();
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuWndTest,
            this.menuItem4,
            this.mnuSettings,
            this.mnuSound,
            this.mnuHelp,
            this.menuItem10,
            this.mnuExit});
            // 
            // mnuWndTest
            // 
            this.mnuWndTest.Index = 0;
            this.mnuWndTest.Text = "Диаграмма";
            this.mnuWndTest.Click += new System.EventHandler(this.mnuWndTest_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 1;
            this.menuItem4.Text = "-";
            // 
            // mnuSettings
            // 
            this.mnuSettings.Index = 2;
            this.mnuSettings.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuSettingsCells,
            this.mnuSettingsRelay,
            this.mnuSettingsOther,
            this.menuItem2,
            this.mnuWndSetDefault});
            this.mnuSettings.Text = "Настройки";
            // 
            // mnuSettingsCells
            // 
            this.mnuSettingsCells.Index = 0;
            this.mnuSettingsCells.Text = "Шкалы";
            this.mnuSettingsCells.Click += new System.EventHandler(this.mnuSettingsCells_Click);
            // 
            // mnuSettingsRelay
            // 
            this.mnuSettingsRelay.Index = 1;
            this.mnuSettingsRelay.Text = "Реле";
            this.mnuSettingsRelay.Click += new System.EventHandler(this.mnuSettingsRelay_Click);
            // 
            // mnuSettingsOther
            // 
            this.mnuSettingsOther.Index = 2;
            this.mnuSettingsOther.Text = "Прочие";
            this.mnuSettingsOther.Click += new System.EventHandler(this.mnuSettingsOther_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 3;
            this.menuItem2.Text = "-";
            // 
            // mnuWndSetDefault
            // 
            this.mnuWndSetDefault.Index = 4;
            this.mnuWndSetDefault.Text = "Позиция окон по умолчанию";
            this.mnuWndSetDefault.Click += new System.EventHandler(this.mnuWndSetDefault_Click);
            // 
            // mnuSound
            // 
            this.mnuSound.Index = 3;
            this.mnuSound.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuSoundSystem,
            this.mnuSoundOff});
            this.mnuSound.Text = "Звук";
            // 
            // mnuSoundSystem
            // 
            this.mnuSoundSystem.Index = 0;
            this.mnuSoundSystem.RadioCheck = true;
            this.mnuSoundSystem.Text = "Системный динамик";
            this.mnuSoundSystem.Click += new System.EventHandler(this.mnuSoundSystem_Click);
            // 
            // mnuSoundOff
            // 
            this.mnuSoundOff.Index = 1;
            this.mnuSoundOff.RadioCheck = true;
            this.mnuSoundOff.Text = "Выключен";
            this.mnuSoundOff.Click += new System.EventHandler(this.mnuSoundOff_Click);
            // 
            // mnuHelp
            // 
            this.mnuHelp.Index = 4;
            this.mnuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuHelpAbout});
            this.mnuHelp.Text = "Помощь";
            // 
            // mnuHelpAbout
            // 
            this.mnuHelpAbout.Index = 0;
            this.mnuHelpAbout.Text = "О программе...";
            this.mnuHelpAbout.Click += new System.EventHandler(this.mnuHelpAbout_Click);
            // 
            // menuItem10
            // 
            this.menuItem10.Index = 5;
            this.menuItem10.Text = "-";
            // 
            // mnuExit
            // 
            this.mnuExit.Index = 6;
            this.mnuExit.Text = "Выход";
            this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
            // 
            // controlPanel1
            // 
            this.controlPanel1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("controlPanel1.BackgroundImage")));
            this.controlPanel1.CanRelay = false;
            this.controlPanel1.CellNum = 0;
            this.controlPanel1.CellType = 0;
            this.controlPanel1.CellUnit = 0;
            this.controlPanel1.Connect = false;
            this.controlPanel1.Cursor = System.Windows.Forms.Cursors.Default;
            this.controlPanel1.IsMax = false;
            this.controlPanel1.IsRelay = false;
            this.controlPanel1.LinState = 0;
            this.controlPanel1.Location = new System.Drawing.Point(12, 12);
            this.controlPanel1.Max = 0F;
            this.controlPanel1.Name = "controlPanel1";
            this.controlPanel1.RelayValue = 0F;
            this.controlPanel1.Scale = 100;
            this.controlPanel1.Size = new System.Drawing.Size(485, 249);
            this.controlPanel1.Sound = false;
            this.controlPanel1.TabIndex = 0;
            this.controlPanel1.Time = 0;
            this.controlPanel1.Value = 0F;
            this.controlPanel1.ZeroState = 0;
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(553, 261);
            this.Controls.Add(this.controlPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormMain";
            this.Text = "Evredor";
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.FormMain_MouseClick);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.FormMain_MouseUp);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FormMain_MouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FormMain_MouseDown);
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
