/*
 * Offers a cell's scale, type and unit as three fixed drop-down lists filled from Protocol by the
 * constructor. OK or Cancel sets DialogResult, which the caller checks before it reads the public
 * boxes.
 */
using System;
using System.Windows.Forms;

namespace Briberen
{
    /// <summary>
    /// Dialog for one cell's scale, type and unit. FormCells reads the three boxes after OK.
    /// </summary>
    public class FormCellSettings : Form
    {
        public ComboBox cbScales;
        public ComboBox cbTypes;
        public ComboBox cbUnits;
        private Button btnOK;
        private Button btnCancel;
        private Label lblScales;
        private Label lblTypes;
        private Label lblUnits;

        public FormCellSettings()
        {
            InitializeComponent();
            // The scale field of a cell is 16 bits wide; every non-zero value is offered, so a
            // stored scale set through Text always finds its item.
            object[] scales = new object[0xFFFF];
            for (int i = 0; i < scales.Length; i++)
                scales[i] = i + 1;
            cbScales.Items.AddRange(scales);
            // Only the two cell types are offered, in this order, so index 0 is CELL_TYPE_P.
            cbTypes.Items.AddRange(new object[] {
                Protocol.TypeToStrLong(Protocol.CELL_TYPE_P), Protocol.TypeToStrLong(Protocol.CELL_TYPE_C) });
            // The loop takes the unit codes as contiguous from CELL_UNIT_N to CELL_UNIT_T, so an
            // item's index is its code minus CELL_UNIT_N.
            for (int u = Protocol.CELL_UNIT_N; u <= Protocol.CELL_UNIT_T; u++)
                cbUnits.Items.Add(Protocol.UnitToStr(u));
        }

        private void InitializeComponent()
        {
            this.lblScales = new System.Windows.Forms.Label();
            this.cbScales = new System.Windows.Forms.ComboBox();
            this.lblTypes = new System.Windows.Forms.Label();
            this.cbTypes = new System.Windows.Forms.ComboBox();
            this.lblUnits = new System.Windows.Forms.Label();
            this.cbUnits = new System.Windows.Forms.ComboBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblScales
            // 
            this.lblScales.Location = new System.Drawing.Point(12, 15);
            this.lblScales.Name = "lblScales";
            this.lblScales.Size = new System.Drawing.Size(80, 20);
            this.lblScales.Text = "Шкала";
            // 
            // cbScales
            // 
            this.cbScales.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbScales.Location = new System.Drawing.Point(98, 12);
            this.cbScales.Name = "cbScales";
            this.cbScales.Size = new System.Drawing.Size(100, 21);
            this.cbScales.TabIndex = 0;
            // 
            // lblTypes
            // 
            this.lblTypes.Location = new System.Drawing.Point(12, 42);
            this.lblTypes.Name = "lblTypes";
            this.lblTypes.Size = new System.Drawing.Size(80, 20);
            this.lblTypes.Text = "Тип";
            // 
            // cbTypes
            // 
            this.cbTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTypes.Location = new System.Drawing.Point(98, 39);
            this.cbTypes.Name = "cbTypes";
            this.cbTypes.Size = new System.Drawing.Size(100, 21);
            this.cbTypes.TabIndex = 1;
            // 
            // lblUnits
            // 
            this.lblUnits.Location = new System.Drawing.Point(12, 69);
            this.lblUnits.Name = "lblUnits";
            this.lblUnits.Size = new System.Drawing.Size(80, 20);
            this.lblUnits.Text = "Единицы";
            // 
            // cbUnits
            // 
            this.cbUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbUnits.Location = new System.Drawing.Point(98, 66);
            this.cbUnits.Name = "cbUnits";
            this.cbUnits.Size = new System.Drawing.Size(100, 21);
            this.cbUnits.TabIndex = 2;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(12, 99);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(90, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(108, 99);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(90, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Отмена";
            // 
            // FormCellSettings
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(210, 134);
            this.Controls.Add(this.lblScales);
            this.Controls.Add(this.cbScales);
            this.Controls.Add(this.lblTypes);
            this.Controls.Add(this.cbTypes);
            this.Controls.Add(this.lblUnits);
            this.Controls.Add(this.cbUnits);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormCellSettings";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Параметры шкалы";
            this.ResumeLayout(false);
        }
    }
}
