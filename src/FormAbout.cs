/*
 * Reads the name and version from the assembly that holds this form and shows them in a fixed
 * dialog, which OK closes with DialogResult.OK.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace Briberen
{
    /// <summary>
    /// About box: the program's name and version and an OK button.
    /// </summary>
    public class FormAbout : Form
    {
        private Label lblName;
        private Button btnOK;

        public FormAbout()
        {
            InitializeComponent();
            AssemblyName program = typeof(FormAbout).Assembly.GetName();
            lblName.Text = program.Name + Environment.NewLine + "Версия " + program.Version;
        }

        private void InitializeComponent()
        {
            this.lblName = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblName
            // 
            this.lblName.Location = new System.Drawing.Point(12, 12);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(206, 40);
            this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(75, 62);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 23);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            // 
            // FormAbout
            // 
            this.AcceptButton = this.btnOK;
            this.ClientSize = new System.Drawing.Size(230, 97);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormAbout";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "О программе";
            this.ResumeLayout(false);
        }
    }
}
