using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace Briberen
{
	partial class FormCells
	{
		private IContainer components;
		private DataGridView dvgCells;
		private Panel pnlCells;
		private Panel pnlPoints;
		private DataGridView dvgPoints;
		private Button btnFixPoint;
		private Button btnBackToCells;
		private Button btnSavePoints;
		private Button btnDelPoint;
		private Button btnCellClear;
		private Button btnCellCalibrate;
		private Button btnCellSetCurrent;
		private DataGridViewTextBoxColumn Column1;
		private DataGridViewTextBoxColumn Column2;
		private DataGridViewTextBoxColumn Column3;
		private DataGridViewTextBoxColumn Column4;
		private DataGridViewTextBoxColumn Column5;
		private DataGridViewTextBoxColumn Column6;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle9 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle10 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle11 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle12 = new System.Windows.Forms.DataGridViewCellStyle();
			this.dvgCells = new System.Windows.Forms.DataGridView();
			this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.pnlCells = new System.Windows.Forms.Panel();
			this.btnCellClear = new System.Windows.Forms.Button();
			this.btnCellCalibrate = new System.Windows.Forms.Button();
			this.btnCellSetCurrent = new System.Windows.Forms.Button();
			this.pnlPoints = new System.Windows.Forms.Panel();
			this.btnBackToCells = new System.Windows.Forms.Button();
			this.btnSavePoints = new System.Windows.Forms.Button();
			this.btnDelPoint = new System.Windows.Forms.Button();
			this.btnFixPoint = new System.Windows.Forms.Button();
			this.dvgPoints = new System.Windows.Forms.DataGridView();
			this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			((System.ComponentModel.ISupportInitialize)(this.dvgCells)).BeginInit();
			this.pnlCells.SuspendLayout();
			this.pnlPoints.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dvgPoints)).BeginInit();
			this.SuspendLayout();
			// 
			// dvgCells
			// 
			this.dvgCells.AllowUserToAddRows = false;
			this.dvgCells.AllowUserToDeleteRows = false;
			this.dvgCells.AllowUserToResizeColumns = false;
			this.dvgCells.AllowUserToResizeRows = false;
			this.dvgCells.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.dvgCells.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
			this.dvgCells.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dvgCells.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3});
			dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.Transparent;
			dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.dvgCells.DefaultCellStyle = dataGridViewCellStyle2;
			this.dvgCells.Location = new System.Drawing.Point(0, 0);
			this.dvgCells.Margin = new System.Windows.Forms.Padding(0);
			this.dvgCells.MultiSelect = false;
			this.dvgCells.Name = "dvgCells";
			dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.dvgCells.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
			this.dvgCells.RowHeadersVisible = false;
			this.dvgCells.RowTemplate.Height = 18;
			this.dvgCells.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dvgCells.ShowEditingIcon = false;
			this.dvgCells.Size = new System.Drawing.Size(216, 203);
			this.dvgCells.TabIndex = 0;
			this.dvgCells.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dvgCells_CellDoubleClick);
			this.dvgCells.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dvgCells_CellPainting);
			this.dvgCells.SelectionChanged += new System.EventHandler(this.dvgCells_SelectionChanged);
			// 
			// Column1
			// 
			this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
			this.Column1.DefaultCellStyle = dataGridViewCellStyle4;
			this.Column1.FillWeight = 80F;
			this.Column1.HeaderText = "Номер";
			this.Column1.Name = "Column1";
			this.Column1.ReadOnly = true;
			// 
			// Column2
			// 
			this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
			this.Column2.DefaultCellStyle = dataGridViewCellStyle5;
			this.Column2.FillWeight = 110F;
			this.Column2.HeaderText = "Шкала";
			this.Column2.Name = "Column2";
			this.Column2.ReadOnly = true;
			// 
			// Column3
			// 
			this.Column3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			this.Column3.DefaultCellStyle = dataGridViewCellStyle6;
			this.Column3.HeaderText = "Тип";
			this.Column3.Name = "Column3";
			this.Column3.ReadOnly = true;
			// 
			// pnlCells
			// 
			this.pnlCells.BackColor = System.Drawing.SystemColors.Control;
			this.pnlCells.Controls.Add(this.btnCellClear);
			this.pnlCells.Controls.Add(this.btnCellCalibrate);
			this.pnlCells.Controls.Add(this.btnCellSetCurrent);
			this.pnlCells.Controls.Add(this.dvgCells);
			this.pnlCells.Location = new System.Drawing.Point(12, 12);
			this.pnlCells.Name = "pnlCells";
			this.pnlCells.Size = new System.Drawing.Size(311, 203);
			this.pnlCells.TabIndex = 1;
			// 
			// btnCellClear
			// 
			this.btnCellClear.Location = new System.Drawing.Point(219, 49);
			this.btnCellClear.Name = "btnCellClear";
			this.btnCellClear.Size = new System.Drawing.Size(87, 23);
			this.btnCellClear.TabIndex = 10;
			this.btnCellClear.Text = "Удалить";
			this.btnCellClear.UseVisualStyleBackColor = true;
			this.btnCellClear.Click += new System.EventHandler(this.btnCellClear_Click);
			// 
			// btnCellCalibrate
			// 
			this.btnCellCalibrate.Location = new System.Drawing.Point(219, 177);
			this.btnCellCalibrate.Name = "btnCellCalibrate";
			this.btnCellCalibrate.Size = new System.Drawing.Size(87, 23);
			this.btnCellCalibrate.TabIndex = 9;
			this.btnCellCalibrate.Text = "Калибровать";
			this.btnCellCalibrate.UseVisualStyleBackColor = true;
			this.btnCellCalibrate.Click += new System.EventHandler(this.btnCellCalibrate_Click);
			// 
			// btnCellSetCurrent
			// 
			this.btnCellSetCurrent.Location = new System.Drawing.Point(219, 3);
			this.btnCellSetCurrent.Name = "btnCellSetCurrent";
			this.btnCellSetCurrent.Size = new System.Drawing.Size(87, 40);
			this.btnCellSetCurrent.TabIndex = 8;
			this.btnCellSetCurrent.Text = "Сделать текущей";
			this.btnCellSetCurrent.UseVisualStyleBackColor = true;
			this.btnCellSetCurrent.Click += new System.EventHandler(this.btnCellSetCurrent_Click);
			// 
			// pnlPoints
			// 
			this.pnlPoints.BackColor = System.Drawing.SystemColors.Control;
			this.pnlPoints.Controls.Add(this.btnBackToCells);
			this.pnlPoints.Controls.Add(this.btnSavePoints);
			this.pnlPoints.Controls.Add(this.btnDelPoint);
			this.pnlPoints.Controls.Add(this.btnFixPoint);
			this.pnlPoints.Controls.Add(this.dvgPoints);
			this.pnlPoints.Location = new System.Drawing.Point(12, 12);
			this.pnlPoints.Name = "pnlPoints";
			this.pnlPoints.Size = new System.Drawing.Size(311, 203);
			this.pnlPoints.TabIndex = 2;
			// 
			// btnBackToCells
			// 
			this.btnBackToCells.Location = new System.Drawing.Point(219, 177);
			this.btnBackToCells.Name = "btnBackToCells";
			this.btnBackToCells.Size = new System.Drawing.Size(87, 23);
			this.btnBackToCells.TabIndex = 6;
			this.btnBackToCells.Text = "Назад";
			this.btnBackToCells.UseVisualStyleBackColor = true;
			this.btnBackToCells.Click += new System.EventHandler(this.btnBackToCells_Click);
			// 
			// btnSavePoints
			// 
			this.btnSavePoints.Location = new System.Drawing.Point(219, 61);
			this.btnSavePoints.Name = "btnSavePoints";
			this.btnSavePoints.Size = new System.Drawing.Size(87, 23);
			this.btnSavePoints.TabIndex = 5;
			this.btnSavePoints.Text = "Сохранить";
			this.btnSavePoints.UseVisualStyleBackColor = true;
			this.btnSavePoints.Click += new System.EventHandler(this.btnSavePoints_Click);
			// 
			// btnDelPoint
			// 
			this.btnDelPoint.Location = new System.Drawing.Point(219, 32);
			this.btnDelPoint.Name = "btnDelPoint";
			this.btnDelPoint.Size = new System.Drawing.Size(87, 23);
			this.btnDelPoint.TabIndex = 4;
			this.btnDelPoint.Text = "Удалить";
			this.btnDelPoint.UseVisualStyleBackColor = true;
			this.btnDelPoint.Click += new System.EventHandler(this.btnDelPoint_Click);
			// 
			// btnFixPoint
			// 
			this.btnFixPoint.Location = new System.Drawing.Point(219, 3);
			this.btnFixPoint.Name = "btnFixPoint";
			this.btnFixPoint.Size = new System.Drawing.Size(87, 23);
			this.btnFixPoint.TabIndex = 3;
			this.btnFixPoint.Text = "Фиксировать";
			this.btnFixPoint.UseVisualStyleBackColor = true;
			this.btnFixPoint.Click += new System.EventHandler(this.btnFixPoint_Click);
			// 
			// dvgPoints
			// 
			this.dvgPoints.AllowUserToAddRows = false;
			this.dvgPoints.AllowUserToDeleteRows = false;
			this.dvgPoints.AllowUserToResizeColumns = false;
			this.dvgPoints.AllowUserToResizeRows = false;
			this.dvgPoints.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			dataGridViewCellStyle7.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			dataGridViewCellStyle7.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle7.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle7.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle7.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.dvgPoints.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle7;
			this.dvgPoints.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dvgPoints.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column4,
            this.Column5,
            this.Column6});
			dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle8.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			dataGridViewCellStyle8.ForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle8.SelectionBackColor = System.Drawing.Color.Transparent;
			dataGridViewCellStyle8.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle8.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.dvgPoints.DefaultCellStyle = dataGridViewCellStyle8;
			this.dvgPoints.Location = new System.Drawing.Point(0, 0);
			this.dvgPoints.Margin = new System.Windows.Forms.Padding(0);
			this.dvgPoints.MultiSelect = false;
			this.dvgPoints.Name = "dvgPoints";
			dataGridViewCellStyle9.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle9.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			dataGridViewCellStyle9.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle9.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle9.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle9.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.dvgPoints.RowHeadersDefaultCellStyle = dataGridViewCellStyle9;
			this.dvgPoints.RowHeadersVisible = false;
			this.dvgPoints.RowTemplate.Height = 18;
			this.dvgPoints.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dvgPoints.ShowEditingIcon = false;
			this.dvgPoints.Size = new System.Drawing.Size(216, 203);
			this.dvgPoints.TabIndex = 1;
			this.dvgPoints.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dvgPoints_CellPainting);
			this.dvgPoints.CellParsing += new System.Windows.Forms.DataGridViewCellParsingEventHandler(this.dvgPoints_CellParsing);
			this.dvgPoints.SelectionChanged += new System.EventHandler(this.dvgPoints_SelectionChanged);
			// 
			// Column4
			// 
			this.Column4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			dataGridViewCellStyle10.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
			this.Column4.DefaultCellStyle = dataGridViewCellStyle10;
			this.Column4.HeaderText = "Номинал";
			this.Column4.Name = "Column4";
			this.Column4.ReadOnly = true;
			// 
			// Column5
			// 
			this.Column5.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			dataGridViewCellStyle11.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
			this.Column5.DefaultCellStyle = dataGridViewCellStyle11;
			this.Column5.HeaderText = "Значение";
			this.Column5.Name = "Column5";
			// 
			// Column6
			// 
			this.Column6.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			dataGridViewCellStyle12.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
			this.Column6.DefaultCellStyle = dataGridViewCellStyle12;
			this.Column6.HeaderText = "Отклонение";
			this.Column6.Name = "Column6";
			// 
			// FormCells
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(334, 226);
			this.Controls.Add(this.pnlCells);
			this.Controls.Add(this.pnlPoints);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormCells";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Редактор шкал";
			this.VisibleChanged += new System.EventHandler(this.FormCells_VisibleChanged);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormCells_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.dvgCells)).EndInit();
			this.pnlCells.ResumeLayout(false);
			this.pnlPoints.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dvgPoints)).EndInit();
			this.ResumeLayout(false);

		}
	}
}
