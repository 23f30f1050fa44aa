/*
 * Edits two device options through drop-down lists whose selected indices the caller reads on
 * Save. Each time the form is shown, hidden or closed it writes its position into Source, so the
 * caller can reopen it at the same place.
 */
using System;
using System.Windows.Forms;

namespace Briberen
{
    /// <summary>
    /// Other settings: the filter and the backlight. ASTMDyna fills the controls and handles Save
    /// and Close.
    /// </summary>
    public class FormMenu : Form
    {
        public ComboBox cbFilter;
        public ComboBox cbLight;
        public Button btnSave;
        public Button btnClose;
        private Label lblFilter;
        private Label lblLight;

        public FormMenu()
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
        private void FormMenu_FormClosing(object sender, FormClosingEventArgs e)
        {
            Source.Left = this.Left;
            Source.Top = this.Top;
        }

        private void FormMenu_VisibleChanged(object sender, EventArgs e)
        {
            Source.Left = this.Left;
            Source.Top = this.Top;
        }

        private void InitializeComponent()
        {
            this.lblFilter = new System.Windows.Forms.Label();
            this.cbFilter = new System.Windows.Forms.ComboBox();
            this.lblLight = new System.Windows.Forms.Label();
            this.cbLight = new System.Windows.Forms.ComboBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblFilter
            // 
            this.lblFilter.Location = new System.Drawing.Point(12, 15);
            this.lblFilter.Name = "lblFilter";
            this.lblFilter.Size = new System.Drawing.Size(100, 20);
            this.lblFilter.Text = "Фильтр";
            // 
            // cbFilter
            // 
            this.cbFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFilter.Items.AddRange(new object[] { "Выключен", "Включен" });
            this.cbFilter.Location = new System.Drawing.Point(118, 12);
            this.cbFilter.Name = "cbFilter";
            this.cbFilter.Size = new System.Drawing.Size(100, 21);
            this.cbFilter.TabIndex = 0;
            // 
            // lblLight
            // 
            this.lblLight.Location = new System.Drawing.Point(12, 42);
            this.lblLight.Name = "lblLight";
            this.lblLight.Size = new System.Drawing.Size(100, 20);
            this.lblLight.Text = "Подсветка";
            // 
            // cbLight
            // 
            this.cbLight.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLight.Items.AddRange(new object[] { "Выключена", "1 мин", "2 мин", "Всегда" });
            this.cbLight.Location = new System.Drawing.Point(118, 39);
            this.cbLight.Name = "cbLight";
            this.cbLight.Size = new System.Drawing.Size(100, 21);
            this.cbLight.TabIndex = 1;
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(12, 72);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(100, 23);
            this.btnSave.TabIndex = 2;
            this.btnSave.Text = "Сохранить";
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(118, 72);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(100, 23);
            this.btnClose.TabIndex = 3;
            this.btnClose.Text = "Закрыть";
            // 
            // FormMenu
            // 
            this.ClientSize = new System.Drawing.Size(230, 107);
            this.Controls.Add(this.lblFilter);
            this.Controls.Add(this.cbFilter);
            this.Controls.Add(this.lblLight);
            this.Controls.Add(this.cbLight);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormMenu";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Прочие настройки";
            this.VisibleChanged += new System.EventHandler(this.FormMenu_VisibleChanged);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMenu_FormClosing);
            this.ResumeLayout(false);
        }
    }
}
