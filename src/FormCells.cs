/*
 * Form with two stacked panels of the same place and size: a grid of the device's cell slots
 * (scales) and a grid of calibration points for the current scale, one brought to the front at a
 * time. Assigning deviceState fills both grids from its arrays. Choosing a cell row sets CellState
 * through SelectionChanged, and the buttons then act by that state, editing the DeviceState arrays
 * in place and raising ESaveCell. On the points panel the live reading from Source is fixed into
 * rows or values are typed in, each value kept paired with its percent deviation from the nominal.
 * Saving converts the points to ADC units, checks their order and raises ESaveLin, and the form
 * writes its position back to Source when it closes or its visibility changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Briberen
{
	public partial class FormCells : Form
	{
		/// <summary>
		/// Selected row versus current cell: Curr means the selected row is deviceState.CellNum,
		/// NoCurr that it is another slot; Free means that slot's scale reads zero, as decided in
		/// dvgCells_SelectionChanged.
		/// </summary>
		public enum CellStates { stCurrCell, stCurrCellFree, stNoCurrCell, stNoCurrCellFree }
		public CellStates CellState = CellStates.stNoCurrCell;

		public FormCells()
		{
			InitializeComponent();
			// A default DeviceState is created without filling the grids; they are filled only
			// when deviceState is assigned.
			m_devicestate = new DeviceState();
		}

		private bool isCells = true;
		/// <summary>
		/// Index of the points row that Fix and Delete act on; reset to 0 whenever the points grid
		/// is refilled or the calibration panel is opened or left.
		/// </summary>
		private int CurrPoint;

		private DeviceState m_devicestate;
		public DeviceState deviceState
		{
			get { return m_devicestate; }
			// Assigning a state refills both grids at once, so the new object must already hold
			// matching counts and arrays, with CellNum below CellCount.
			set
			{
				m_devicestate = value;
				FillControls();
			}
		}
		private bool NeedBack
		{
			get { return true; }
		}

		private float m_value;
		/// <summary>
		/// Live reading taken from Source at each access; btnFixPoint_Click writes it into the
		/// current point row, so Source must be set first.
		/// </summary>
		public float Value
		{
			get { return Source.Value; }
		}

		private ISource m_source;
		public ISource Source
		{
			get { return m_source; }
			set { m_source = value; }
		}

		public event EventHandler ESaveCell;
		public event EventHandler ESaveLin;
		/// <summary>
		/// Both events pass a null sender and empty EventArgs, so handlers must read the changed
		/// data from deviceState themselves.
		/// </summary>
		private void OnSaveCell()
		{
			if (ESaveCell != null)
				ESaveCell(null, new System.EventArgs());
		}
		private void OnSaveLin()
		{
			if (ESaveLin != null)
				ESaveLin(null, new System.EventArgs());
		}

		private void FillControls()
		{
			FillCells();
			FillPoints();
		}
		/// <summary>
		/// Builds one row per cell slot; a slot whose scale is not above zero shows only its
		/// number, the others also show the scale with its unit and the long type name.
		/// </summary>
		private void FillCells()
		{
			dvgCells.Columns.Clear();
			dvgCells.Columns.AddRange(Column1, Column2, Column3);

			dvgCells.Rows.Clear();
			for (int C = 0; C < deviceState.CellCount; C++)
			{
				dvgCells.Rows.Add();
				dvgCells.Rows[C].Cells[0].Value = C + 1;
				if (deviceState.CellScales[C] > 0)
				{
					dvgCells.Rows[C].Cells[1].Value = deviceState.CellScales[C].ToString() + " " + Protocol.UnitToStr(deviceState.CellUnits[C]);
					dvgCells.Rows[C].Cells[2].Value = Protocol.TypeToStrLong(deviceState.CellTypes[C]);
				}
			}
			// Selecting the CellNum row raises SelectionChanged, which sets CellState and the
			// buttons for the current cell; CellNum must index an existing row.
			dvgCells.CurrentCell = dvgCells.Rows[deviceState.CellNum].Cells[1];
		}
		private void FillPoints()
		{
			CurrPoint = 0;
			dvgPoints.Columns.Clear();
			dvgPoints.Columns.AddRange(Column4, Column5, Column6);

			dvgPoints.Rows.Clear();
			for (int I = 0; I < deviceState.LinCount; I++)
			{
				dvgPoints.Rows.Add();
				// Nominals are percents of CurrScale: nominal 20 on scale 500 shows 100.
				float Nom = deviceState.Nominals[I] * deviceState.CurrScale / 100f;
				dvgPoints.Rows[I].Cells[0].Value = Nom.ToString(Protocol.GetFormat(deviceState.CurrScale));

				// A LinPoints entry of zero counts as not calibrated and shows the nominal itself,
				// giving deviation 0.00; any other entry is converted from ADC units to the real
				// value.
				if (deviceState.LinPoints[I] != 0)
					Nom = deviceState.AdcToReal(deviceState.LinPoints[I]);
				else
					Nom = (float)deviceState.Nominals[I] * deviceState.CurrScale / 100f;
				dvgPoints.Rows[I].Cells[1].Value = Nom.ToString(Protocol.GetFormat(deviceState.CurrScale));

				// Deviation in percent of the nominal: real 101 on scale 500 is 20.2 % against
				// nominal 20, so (20.2 - 20) * 100 / 20 gives 1.00.
				Nom = (Nom * 100f / deviceState.CurrScale - deviceState.Nominals[I]) * 100 / deviceState.Nominals[I];
				dvgPoints.Rows[I].Cells[2].Value = Nom.ToString("f2");
			}
		}
		/// <summary>
		/// Only stCurrCell, the current cell with a scale, enables Calibrate and Delete; the Set
		/// button reads as edit-parameters for the current cell and as make-current for any other
		/// row.
		/// </summary>
		public void ChangeState(CellStates cellState)
		{
			CellState = cellState;
			switch (CellState)
			{
				case CellStates.stCurrCell:
					btnCellSetCurrent.Text = "Изменить параметры";
					btnCellSetCurrent.Enabled = true;
					btnCellCalibrate.Enabled = true;
					btnCellClear.Enabled = true;
					break;
				case CellStates.stCurrCellFree:
					btnCellSetCurrent.Text = "Изменить параметры";
					btnCellSetCurrent.Enabled = true;
					btnCellCalibrate.Enabled = false;
					btnCellClear.Enabled = false;
					break;
				case CellStates.stNoCurrCell:
					btnCellSetCurrent.Text = "Сделать текущей";
					btnCellSetCurrent.Enabled = true;
					btnCellCalibrate.Enabled = false;
					btnCellClear.Enabled = false;
					break;
				case CellStates.stNoCurrCellFree:
					btnCellSetCurrent.Text = "Сделать текущей";
					btnCellSetCurrent.Enabled = true;
					btnCellCalibrate.Enabled = false;
					btnCellClear.Enabled = false;
					break;
				default:
					break;
			}
		} //Состояние режима Шкал
		/// <summary>
		/// Writes a real value and its deviation into row Index by the same formula as FillPoints;
		/// the value 0 written by btnDelPoint_Click shows as -100.00.
		/// </summary>
		private void ChangePoint(int Index, float Value)
		{
			float error = (Value * 100 / deviceState.CurrScale - deviceState.Nominals[Index]) * 100 / deviceState.Nominals[Index];
			dvgPoints.Rows[Index].Cells[1].Value = Value.ToString(Protocol.GetFormat(deviceState.CurrScale));
			dvgPoints.Rows[Index].Cells[2].Value = error.ToString("f2");
		} //Изменить точку в диапазоне "Шкала"
		/// <summary>
		/// Inverse of ChangePoint: nominal 20 with deviation 1 on scale 500 gives 20 * 101 / 10000
		/// * 500 = 101.
		/// </summary>
		private void ChangeError(int Index, float Error)
		{
			float value = deviceState.Nominals[Index] * (100 + Error) / 10000 * deviceState.CurrScale;
			dvgPoints.Rows[Index].Cells[1].Value = value.ToString(Protocol.GetFormat(deviceState.CurrScale));
			dvgPoints.Rows[Index].Cells[2].Value = Error.ToString("f2");
		} //Изменить точку в диапазоне "Шкала" c отклонением
		/// <summary>
		/// True only if the points up to index LinCount / 2 strictly rise and the points from
		/// LinCount / 2 onward strictly fall. Both halves share the middle index, so it must top the
		/// rise and start the fall.
		/// </summary>
		private bool IsCalibrate()
		{
			bool res = true;
			for (int I = 1; I <= deviceState.LinCount / 2; I++)
				if (deviceState.LinPoints[I] <= deviceState.LinPoints[I - 1]) res = false;
			if (res)
				for (int I = deviceState.LinCount / 2; I < deviceState.LinCount - 1; I++)
					if (deviceState.LinPoints[I] <= deviceState.LinPoints[I + 1]) res = false;
			return res;
		}
		/// <summary>
		/// Counts slots whose scale is above zero; btnCellClear_Click uses it to spot the last
		/// filled scale.
		/// </summary>
		private int FilledCount()
		{
			int c = 0;

			for (int i = 0; i < deviceState.CellCount; i++)
			{
				if (deviceState.CellScales[i] > 0) c++;
			}

			return c;
		}

		private void dvgCells_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			if (e.RowIndex >= 0)
			{
				// Filled slots are turquoise and empty ones white; the current cell then overrides
				// both with DeepSkyBlue for normal and selected colour alike, so selecting it does
				// not change its look.
				if (deviceState.CellScales[e.RowIndex] > 0)
				{
					e.CellStyle.BackColor = System.Drawing.Color.PaleTurquoise;
					e.CellStyle.SelectionBackColor = System.Drawing.Color.MediumTurquoise;
				}
				else
				{
					e.CellStyle.BackColor = System.Drawing.Color.White;
					e.CellStyle.SelectionBackColor = System.Drawing.Color.LightGray;
				};
				if (e.RowIndex == deviceState.CellNum)
				{
					e.CellStyle.BackColor = System.Drawing.Color.DeepSkyBlue;
					e.CellStyle.SelectionBackColor = System.Drawing.Color.DeepSkyBlue;
				}
			}
		}
		private void dvgCells_SelectionChanged(object sender, EventArgs e)
		{
			int tmp = 0;
			if (dvgCells.SelectedRows.Count > 0)
			{
				// An index past the end of CellScales is caught and leaves tmp at 0, so that row
				// counts as free.
				try { tmp = deviceState.CellScales[dvgCells.SelectedRows[0].Index]; }
				catch (Exception) { }

				if (dvgCells.SelectedRows[0].Index == deviceState.CellNum)
				{
					if (tmp != 0)
						ChangeState(CellStates.stCurrCell);
					else
						ChangeState(CellStates.stCurrCellFree);
				}
				else
				{
					if (tmp != 0)
						ChangeState(CellStates.stNoCurrCell);
					else
						ChangeState(CellStates.stNoCurrCellFree);
				}
			}
		}
		private void dvgCells_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			// Double-clicking any cell acts like the Set button for the selected row.
			btnCellSetCurrent_Click(null, new System.EventArgs());
		}

		private void dvgPoints_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			if (e.RowIndex >= 0)
			{
				// Rows up to LinCount / 2 form the rising run, middle included, and are green; the
				// falling run after it is turquoise, the same split IsCalibrate and
				// btnSavePoints_Click use.
				if (e.RowIndex <= deviceState.LinCount / 2)
				{
					e.CellStyle.BackColor = System.Drawing.Color.LightGreen;
					e.CellStyle.SelectionBackColor = System.Drawing.Color.LimeGreen;
				}
				else
				{
					e.CellStyle.BackColor = System.Drawing.Color.PaleTurquoise;
					e.CellStyle.SelectionBackColor = System.Drawing.Color.MediumTurquoise;
				}
			}
		}
		private void dvgPoints_CellParsing(object sender, DataGridViewCellParsingEventArgs e)
		{
			// Editing the value column recomputes the deviation, and editing the deviation column
			// recomputes the value; e.Value then takes the text the helper wrote, so the grid
			// keeps that formatted text instead of the raw input. Text that does not parse as a
			// float in the current culture leaves the cell at its previous value.
			if (e.ColumnIndex == 1)
			{
				float temp = 0;
				try
				{
					temp = Convert.ToSingle(e.Value.ToString());
					ChangePoint(e.RowIndex, temp);
					e.Value = dvgPoints.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
					e.ParsingApplied = true;
				}
				catch
				{
					e.Value = dvgPoints.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
					e.ParsingApplied = true;
				}
			}
			else
				if (e.ColumnIndex == 2)
				{
					float temp = 0;
					try
					{
						temp = Convert.ToSingle(e.Value.ToString());
						ChangeError(e.RowIndex, temp);
						e.Value = dvgPoints.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
						e.ParsingApplied = true;
					}
					catch
					{
						e.Value = dvgPoints.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
						e.ParsingApplied = true;
					}
				}
	
		}
		bool skipSelectionChanged = false;
		private void dvgPoints_SelectionChanged(object sender, EventArgs e)
		{
			// Fix and Delete set skipSelectionChanged before they move CurrentCell, so the
			// SelectionChanged that move raises does not overwrite the CurrPoint they have just set.
			if (skipSelectionChanged) { skipSelectionChanged = false; return; }
			// Mono's grid also raises SelectionChanged while it clears its current cell on showing.
			if (dvgPoints.CurrentCell != null)
				CurrPoint = dvgPoints.CurrentCell.RowIndex;
		}

		private void btnCellSetCurrent_Click(object sender, EventArgs e)
		{
			// Needs a selected row; the branch taken follows CellState as last set by selection.
			int Index = dvgCells.SelectedRows[0].Index;
			string text;
			switch (CellState)
			{
				case CellStates.stCurrCell:
					// Editing the current scale warns only when its stored points pass the
					// IsCalibrate order check; answering No leaves everything unchanged.
					if (IsCalibrate())
					{
						text = "Шкала содержит данные о калибровке, которые удалятся при изменении парметров!" + Environment.NewLine + "Вы действительно хотите изменить параметры шкалы?";
						if (MessageBox.Show(text, "Прежупреждение",
											MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
							return;
					}

					FormCellSettings formCell = new FormCellSettings();
					formCell.cbScales.Text = deviceState.CellScales[Index].ToString();

					// Type CELL_TYPE_C maps to the second entry of the type box, and every other
					// stored type to the first; saving maps them back to CELL_TYPE_P and CELL_TYPE_C.
					if (deviceState.CellTypes[Index] == Protocol.CELL_TYPE_C)
						formCell.cbTypes.SelectedIndex = 1;
					else
						formCell.cbTypes.SelectedIndex = 0;

					// The unit box index doubles as the unit code: one of the four listed codes
					// selects the item at that index, any other code selects item 0, and saving
					// stores the chosen index back as the code.
					if (deviceState.CellUnits[Index] == Protocol.CELL_UNIT_KG ||
						 deviceState.CellUnits[Index] == Protocol.CELL_UNIT_KN ||
						 deviceState.CellUnits[Index] == Protocol.CELL_UNIT_N ||
						 deviceState.CellUnits[Index] == Protocol.CELL_UNIT_T)
						formCell.cbUnits.SelectedIndex = deviceState.CellUnits[Index];
					else
						formCell.cbUnits.SelectedIndex = 0;

					if (formCell.ShowDialog() == DialogResult.OK)
					{
						int tScales = 0;
						int tType = 0;
						int tUnits = 0;

						tScales = Convert.ToInt32(formCell.cbScales.SelectedItem);
						tUnits = formCell.cbUnits.SelectedIndex;
						if (formCell.cbTypes.SelectedIndex == 0)
							tType = Protocol.CELL_TYPE_P;
						else
							tType = Protocol.CELL_TYPE_C;

						// Another slot with the same scale, type and unit rejects the change with
						// a message, leaving deviceState untouched.
						for (int I = 0; I < deviceState.CellCount; I++)
						{
							if ((I != Index) && (tScales == deviceState.CellScales[I]) && (tType == deviceState.CellTypes[I]) && (tUnits == deviceState.CellUnits[I]))
							{
								MessageBox.Show("Ячейка с такими параметрами уже существует!", "Предупреждение", MessageBoxButtons.OK, MessageBoxIcon.Error);
								return;
							}
						}


						// New parameters go into the slot in place; the slot's SetCells flag and
						// every GetLinPoints flag are cleared before ESaveCell is raised.
						deviceState.CellScales[Index] = tScales;
						deviceState.CellTypes[Index] = tType;
						deviceState.CellUnits[Index] = tUnits;
						deviceState.SetCells[Index] = false;
						for (int I = 0; I < deviceState.LinCount; I++)
							deviceState.GetLinPoints[I] = false;
						OnSaveCell();
					}
					break;

				case CellStates.stCurrCellFree:
					// The selected row is the current cell but empty, so the dialog starts from
					// the first item of each list and the rest follows the same path as editing.
					FormCellSettings frm = new FormCellSettings();
					frm.cbScales.SelectedIndex = 0;
					frm.cbTypes.SelectedIndex = 0;
					frm.cbUnits.SelectedIndex = 0;

					if (frm.ShowDialog() == DialogResult.OK)
					{
						int tScales = 0;
						int tType = 0;
						int tUnits = 0;

						tScales = Convert.ToInt32(frm.cbScales.SelectedItem);
						tUnits = frm.cbUnits.SelectedIndex;
						if (frm.cbTypes.SelectedIndex == 0)
							tType = Protocol.CELL_TYPE_P;
						else
							tType = Protocol.CELL_TYPE_C;

						for (int I = 0; I < deviceState.CellCount; I++)
						{
							if ((I != Index) && (tScales == deviceState.CellScales[I]) && (tType == deviceState.CellTypes[I]) && (tUnits == deviceState.CellUnits[I]))
							{
								MessageBox.Show("Ячейка с такими параметрами уже существует!", "Предупреждение", MessageBoxButtons.OK, MessageBoxIcon.Error);
								return;
							}
						}


						deviceState.CellScales[Index] = tScales;
						deviceState.CellTypes[Index] = tType;
						deviceState.CellUnits[Index] = tUnits;
						deviceState.SetCells[Index] = false;
						for (int I = 0; I < deviceState.LinCount; I++)
							deviceState.GetLinPoints[I] = false;

						OnSaveCell();
					}
					break;
				case CellStates.stNoCurrCell:
					// Selecting a filled slot only moves CellNum to it, clearing SetCellNum and
					// the GetLinPoints flags; its parameters stay as they are.
					deviceState.CellNum = (byte)(Index);
					deviceState.SetCellNum = false;
					for (int I = 0; I < deviceState.LinCount; I++) deviceState.GetLinPoints[I] = false;
					OnSaveCell();
					break;

				case CellStates.stNoCurrCellFree:
					text = "Хотите задать новую шкалу?";
					if (MessageBox.Show(text, "Предупреждение",
										MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
					{
						// An empty slot that is not current gets its parameters and becomes
						// current together, after a Yes and the same duplicate check; the
						// GetLinPoints flags are not touched in this branch.
						FormCellSettings forCell = new FormCellSettings();
						forCell.cbScales.SelectedIndex = 0;
						forCell.cbTypes.SelectedIndex = 0;
						forCell.cbUnits.SelectedIndex = 0;
						if (forCell.ShowDialog() == DialogResult.OK)
						{
							int tScales = 0;
							int tType = 0;
							int tUnits = 0;

							tScales = Convert.ToInt32(forCell.cbScales.SelectedItem);
							tUnits = forCell.cbUnits.SelectedIndex;
							if (forCell.cbTypes.SelectedIndex == 0)
								tType = Protocol.CELL_TYPE_P;
							else
								tType = Protocol.CELL_TYPE_C;

							for (int I = 0; I < deviceState.CellCount; I++)
							{
								if ((I != Index) && (tScales == deviceState.CellScales[I]) && (tType == deviceState.CellTypes[I]) && (tUnits == deviceState.CellUnits[I]))
								{
									MessageBox.Show("Ячейка с такими параметрами уже существует!", "Предупреждение", MessageBoxButtons.OK, MessageBoxIcon.Error);
									return;
								}
							}

							deviceState.CellNum = (byte)(Index); deviceState.SetCellNum = false;
							deviceState.CellScales[Index] = tScales;
							deviceState.CellTypes[Index] = tType;
							deviceState.CellUnits[Index] = tUnits;
							deviceState.SetCells[Index] = false;
							OnSaveCell();
						}
					}
					break;
				default:
					break;
			}
		}
		private void btnCellClear_Click(object sender, EventArgs e)
		{
			int Index = dvgCells.SelectedRows[0].Index;
			string text;
			// The order check runs before anything is changed, so it reflects the points as they
			// stand.
			bool isCalibrate = IsCalibrate();

			// When this is the only filled slot it is not deleted; Yes runs the Set action on the
			// selected row instead.
			if (FilledCount() == 1)
			{
				text = "Вы собираетесь удалить последнюю шкалу, что приведёт к потере функциональности блока" + Environment.NewLine + "Хотите изменить параметры шкалы?";
				if (MessageBox.Show(text, "Предупреждение", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
					btnCellSetCurrent_Click(null, new System.EventArgs());
				else
					return;
			}
			else
			{
				text = "Вы уверены что хотите удалить шкалу №" + (Index + 1).ToString() + "?";
				if (MessageBox.Show(text, "Предупреждение", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					if (isCalibrate)
					{
						text = "Шкала содержит данные о калибровке, которые также будут удалены!" + Environment.NewLine +
								" Вы действительно хотите удалить шкалу  №" + (Index + 1).ToString() + " и данные о калибровке?";
						if (MessageBox.Show(text, "Предупреждение", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes) return;
					}

					// The slot is emptied by zeroing scale, type and unit, then CellNum moves to
					// the nearest filled slot below it: with slots 0, 2 and 3 filled, deleting 2
					// selects 0.
					deviceState.CellScales[Index] = 0;
					deviceState.CellTypes[Index] = 0;
					deviceState.CellUnits[Index] = 0;
					deviceState.SetCells[Index] = false;
					for (int I = Index - 1; I >= 0; I--)
						if (deviceState.CellScales[I] > 0)
						{
							deviceState.CellNum = (byte)(I);
							deviceState.SetCellNum = false;
							break;
						}
					// The upward search runs only while SetCellNum is still true; a hit in the
					// downward search has just cleared it.
					if (deviceState.SetCellNum)
						for (int I = Index + 1; I < deviceState.CellCount; I++)
							if (deviceState.CellScales[I] > 0)
							{
								deviceState.CellNum = (byte)(I);
								deviceState.SetCellNum = false;
								break;
							}
					OnSaveCell();
				}
			}
		}
		private void btnCellCalibrate_Click(object sender, EventArgs e)
		{
			isCells = false;
			CurrPoint = 0;
			// Both panels share one place and size, so bringing the points panel forward swaps
			// views; the grid still shows the points filled when deviceState was last assigned or
			// Back was last pressed.
			pnlPoints.BringToFront();
			this.Text = "Калибровка шкалы";
		} //Кнопка - начать настройку/калибровку выбраной шкалы

		private void btnFixPoint_Click(object sender, EventArgs e)
		{
			// Stores the live reading in the current row and moves to the next row; on the last
			// row it stays put, so a further Fix overwrites that row.
			ChangePoint(CurrPoint, Value);
			if (CurrPoint < deviceState.LinPoints.Length - 1)
			{
				skipSelectionChanged = true;
				CurrPoint++;
				dvgPoints.CurrentCell = dvgPoints.Rows[CurrPoint].Cells[1];
			}
		} //Закрепить точку
		private void btnDelPoint_Click(object sender, EventArgs e)
		{
			// Clears the current row to 0 and steps back one row, stopping at row 0.
			ChangePoint(CurrPoint, 0);
			if (CurrPoint > 0)
			{
				skipSelectionChanged = true;
				CurrPoint--;
				dvgPoints.CurrentCell = dvgPoints.Rows[CurrPoint].Cells[1];
			}
		} //Стереть точку
		private void btnSavePoints_Click(object sender, EventArgs e)
		{
			//Создадим массив типа int, по размеру равный кол-ву точек.
			float temp;
			int[] points = new int[deviceState.LinCount];

			//Преобразуем данные из таблицы во внутренние данные.
			for (int I = 0; I < deviceState.LinCount; I++)
			{
				// Column 1 holds formatted text, read back with the current culture and turned
				// into ADC units.
				temp = Convert.ToSingle(dvgPoints.Rows[I].Cells[1].Value);
				points[I] = deviceState.RealToAdc(temp);
			}
			//Проверка на возрастание (убывание) каждой из точек.
			//Если что не так, то выводим сообщение об ошибке.
			for (int I = 1; I <= deviceState.LinCount / 2; I++)
			{
				if (points[I] <= points[I - 1])
				{
					MessageBox.Show("Точки прямого хода должны возрастать", "Ошибка ввода", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
			}
			// With 10 points the rising check covers indices 0 to 5 and this falling check 5 to 9,
			// so index 5 must top both; after mirroring the loop stops, as the mirrored half
			// repeats the checked rising run in reverse.
			for (int I = deviceState.LinCount / 2 + 1; I < deviceState.LinPoints.Length; I++)
			{
				if (points[I] >= points[I - 1])
				{
					if (MessageBox.Show("Точки обратного хода должны уменьшаться." + Environment.NewLine +
											"Желаете сохранить только точки прямого хода?", "Ошибка ввода",
											MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
					{
						// Mirrors the rising points into the falling half: with 10 points, index 9
						// gets point 0 and index 6 gets point 3, so the return path repeats the
						// forward one; the middle point, the top of the rising run, stays.
						for (int J = 0; J < (deviceState.LinCount - 1) / 2; J++) points[deviceState.LinCount - 1 - J] = points[J];
						break;
					}
					else return;
				}
			}
			// Only after both checks pass are the points copied into LinPoints, each SetLinPoints
			// flag cleared and ESaveLin raised.
			for (int I = 0; I < deviceState.LinCount; I++)
			{
				deviceState.LinPoints[I] = points[I];
				deviceState.SetLinPoints[I] = false;
			}
			OnSaveLin();
		} //Сохранить данные точек шкалы на цифровой блок
		private void btnBackToCells_Click(object sender, EventArgs e)
		{
			isCells = false;
			CurrPoint = 0;
			// Brings the cell grid forward and refills the points grid from deviceState, dropping
			// any unsaved edits made in it.
			pnlCells.BringToFront();
			FillPoints();
			this.Text = "Редактор шкал";
		}

		private void FormCells_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Keeps the form position in Source on closing and on each show or hide; Source must
			// be set before either happens.
			Source.Left = this.Left;
			Source.Top = this.Top;
		}
		private void FormCells_VisibleChanged(object sender, EventArgs e)
		{
			Source.Left = this.Left;
			Source.Top = this.Top;
		}
	}
}
