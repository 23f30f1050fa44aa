/*
 * Edits relay 1's threshold as free text with an enable box; the caller parses and checks the text
 * on Save. Each time the form is shown, hidden or closed it writes its position into Source, so it
 * can reopen at the same place.
 */
using System;
using System.Windows.Forms;

namespace Briberen
{
    /// <summary>
    /// Relay editor: threshold 1 in display units and its enable box. ASTMDyna fills the controls
    /// and handles Save and Close.
    /// </summary>
    public class FormRelay : Form
    {
        public TextBox tbValue;
        public CheckBox chbActivity;
        public Button btnSave;
        public Button btnClose;
        private Label lblValue;

        public FormRelay()
        {
            InitializeComponent();
        }

        private ISource m_source;
        public ISource Source
        {
            get { return m_source; }
            set { m_source = value; }
        }

        /// <summary>
        /// This handler and the next one dereference Source, so Source must be assigned before the
        /// form is first shown.
        /// </summary>
        private void FormRelay_FormClosing(object sender, FormClosingEventArgs e)
        {
            Source.Left = this.Left;
            Source.Top = this.Top;
        }

        private void FormRelay_VisibleChanged(object sender, EventArgs e)
        {
            Source.Left = this.Left;
            Source.Top = this.Top;
        }

        private void InitializeComponent()
        {
            this.lblValue = new System.Windows.Forms.Label();
            this.tbValue = new System.Windows.Forms.TextBox();
            this.chbActivity = new System.Windows.Forms.CheckBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblValue
            // 
            this.lblValue.Location = new System.Drawing.Point(12, 15);
            this.lblValue.Name = "lblValue";
            this.lblValue.Size = new System.Drawing.Size(100, 20);
            this.lblValue.Text = "Порог реле 1";
            // 
            // tbValue
            // 
            this.tbValue.Location = new System.Drawing.Point(118, 12);
            this.tbValue.Name = "tbValue";
            this.tbValue.Size = new System.Drawing.Size(100, 20);
            this.tbValue.TabIndex = 0;
            // 
            // chbActivity
            // 
            this.chbActivity.Location = new System.Drawing.Point(118, 38);
            this.chbActivity.Name = "chbActivity";
            this.chbActivity.Size = new System.Drawing.Size(100, 20);
            this.chbActivity.TabIndex = 1;
            this.chbActivity.Text = "Включено";
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(12, 68);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(100, 23);
            this.btnSave.TabIndex = 2;
            this.btnSave.Text = "Сохранить";
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(118, 68);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(100, 23);
            this.btnClose.TabIndex = 3;
            this.btnClose.Text = "Закрыть";
            // 
            // FormRelay
            // 
            this.ClientSize = new System.Drawing.Size(230, 103);
            this.Controls.Add(this.lblValue);
            this.Controls.Add(this.tbValue);
            this.Controls.Add(this.chbActivity);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormRelay";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Реле";
            this.VisibleChanged += new System.EventHandler(this.FormRelay_VisibleChanged);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormRelay_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
