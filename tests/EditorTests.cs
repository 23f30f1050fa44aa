/*
 * Opens each settings editor by pressing a panel key and fetches the window from ASTMDyna by field
 * name. It then edits the controls and clicks buttons, and checks the requests in c.Device.Log and
 * what the panel shows afterwards. Helpers.WithDialogs answers message boxes raised during a click
 * and returns their texts in order, so a test can assert which checks fired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NUnit.Framework;

namespace Briberen.Tests
{
    /// <summary>
    /// The settings editors, opened from the panel's keys, against the stand-in device.
    /// </summary>
    [TestFixture]
    public class EditorTests : ConnectedTests
    {

        /// <summary>
        /// Fails unless ASTMDyna's field holds a visible form, that is, unless the key press really
        /// opened the editor.
        /// </summary>
        T Editor<T>(string field) where T : Form
        {
            T form = Helpers.Field<T>(c.Dyna, field);
            Assert.IsNotNull(form, field + " opened");
            Assert.IsTrue(form.Visible, field + " shown");
            return form;
        }

        [Test]
        public void RelayEditorSavesAValidThresholdAndRefusesOthers()
        {
            Keys.Press(c.Panel, Keys.Relay);
            FormRelay relay = Editor<FormRelay>("formRelay");
            // The threshold opens as 250.0: the raw 209715 at scale 500, shown with one decimal.
            Assert.AreEqual("250.0", relay.tbValue.Text);
            Assert.IsTrue(relay.chbActivity.Checked);

            List<string> errors = Helpers.WithDialogs(() =>
            {
                relay.tbValue.Text = "abc";
                relay.btnSave.PerformClick();
                relay.tbValue.Text = "10";
                relay.btnSave.PerformClick();
            }, (dialog, text) => Helpers.Press(dialog, "OK"));
            // Each bad input is refused with one message: first the non-numeric text, then 10,
            // which is under 10 % of the 500 scale (below 50).
            Assert.AreEqual(2, errors.Count);
            StringAssert.Contains("недопустимые символы", errors[0]);
            StringAssert.Contains("меньше 10%", errors[1]);
            // Neither refused value may have sent a relay write (request 31).
            StringAssert.DoesNotContain("request 31 ", c.Device.Log);

            relay.tbValue.Text = "300";
            relay.btnSave.PerformClick();
            // 300 is written raw as 300 × 419430 / 500 = 251658.
            StringAssert.Contains("request 31 param4 251658 param1 1", c.Device.Log);
            Assert.IsTrue(Helpers.Pump(() => c.Panel.RelayValue == 300f, 2000), "relay " + c.Panel.RelayValue);
        }

        [Test]
        public void OtherSettingsAreSavedAndShownWhenReopened()
        {
            Keys.Press(c.Panel, Keys.Menu);
            FormMenu menu = Editor<FormMenu>("formMenu");
            Assert.AreEqual(0, menu.cbFilter.SelectedIndex);
            Assert.AreEqual(0, menu.cbLight.SelectedIndex);
            menu.cbFilter.SelectedIndex = 1;
            menu.cbLight.SelectedIndex = 2;
            menu.btnSave.PerformClick();
            // Request 62 carries the filter index and request 63 the light index, each as param4.
            StringAssert.Contains("request 62 param4 1 ", c.Device.Log);
            StringAssert.Contains("request 63 param4 2 ", c.Device.Log);
            menu.btnClose.PerformClick();

            Keys.Press(c.Panel, Keys.Menu);
            menu = Editor<FormMenu>("formMenu");
            Assert.AreEqual(1, menu.cbFilter.SelectedIndex);
            Assert.AreEqual(2, menu.cbLight.SelectedIndex);
        }

        static void Select(DataGridView grid, int row)
        {
            grid.CurrentCell = grid.Rows[row].Cells[1];
            Assert.AreEqual(row, grid.SelectedRows[0].Index);
        }

        [Test]
        public void CellsEditorMakesACellCurrentSetsUpAFreeCellAndDeletesIt()
        {
            Keys.Press(c.Panel, Keys.Units);
            FormCells cells = Editor<FormCells>("formCells");
            DataGridView grid = Helpers.Field<DataGridView>(cells, "dvgCells");
            Button set = Helpers.Field<Button>(cells, "btnCellSetCurrent");

            Select(grid, 1);
            set.PerformClick();
            // Making row 1 current sends request 14 with the zero-based cell index 1; the panel
            // then shows cell 2 at scale 1000.
            StringAssert.Contains("request 14 param4 1 ", c.Device.Log);
            Assert.IsTrue(Helpers.Pump(() => c.Panel.CellNum == 2 && c.Panel.Scale == 1000, 3000));
            Assert.AreEqual(Protocol.CELL_UNIT_KG, c.Panel.CellUnit);
            Assert.AreEqual(Protocol.CELL_TYPE_C, c.Panel.CellType);

            // The cell settings dialog is given scale 200, the first type (P) and the first unit;
            // any other box gets Yes if it has that button, otherwise OK.
            Action<Form, string> newCell = (dialog, text) =>
            {
                FormCellSettings settings = dialog as FormCellSettings;
                if (settings == null) { Helpers.Press(dialog, dialog.Controls.OfType<Button>().Any(b => b.Text == "Yes") ? "Yes" : "OK"); return; }
                settings.cbScales.SelectedItem = 200;
                settings.cbTypes.SelectedIndex = 0;
                settings.cbUnits.SelectedIndex = 0;
                Helpers.Field<Button>(settings, "btnOK").PerformClick();
            };
            Select(grid, 2);
            List<string> asked = Helpers.WithDialogs(() => set.PerformClick(), newCell);
            // Row 2 is a free cell, so making it current raises a message box and the settings
            // dialog.
            Assert.AreEqual(2, asked.Count, string.Join("|", asked));
            // The cell word holds type 112 in the upper 16 bits and scale 200 in the lower: 112 <<
            // 16 | 200 = 7340232, written to cell index 2.
            StringAssert.Contains("request 12 param4 " + (112 << 16 | 200) + " param1 2", c.Device.Log);

            // The same scale, type and unit as cell 3: refused, nothing written.
            Select(grid, 3);
            // Cell writes are counted before the attempt, so the check below proves that none was
            // added.
            int writes = c.Device.Log.Split('\n').Count(l => l.Contains("request 12 "));
            asked = Helpers.WithDialogs(() => set.PerformClick(), newCell);
            StringAssert.Contains("уже существует", asked.Last());
            Assert.AreEqual(writes, c.Device.Log.Split('\n').Count(l => l.Contains("request 12 ")));

            Select(grid, 2);
            asked = Helpers.WithDialogs(() => Helpers.Field<Button>(cells, "btnCellClear").PerformClick(),
                (dialog, text) => Helpers.Press(dialog, "Yes"));
            // Clearing writes 0 as the whole cell word for index 2, once Yes confirms it.
            StringAssert.Contains("request 12 param4 0 param1 2", c.Device.Log);
        }
    
        [Test]
        public void CalibrationFixesTypedLoadsAndSavesThePoints()
        {
            Keys.Press(c.Panel, Keys.Units);
            FormCells cells = Editor<FormCells>("formCells");
            DataGridView points = Helpers.Field<DataGridView>(cells, "dvgPoints");
            Helpers.Field<Button>(cells, "btnCellCalibrate").PerformClick();
            // Calibration starts from the first nominal, 10 % of scale 500.
            Assert.AreEqual("50.00", points.Rows[0].Cells[0].Value);

            // The nine loads are 10, 20, 50, 80 and 100 % of 500 and back down, which is the
            // nine-point nominal series.
            float[] loads = { 50, 100, 250, 400, 500, 400, 250, 100, 50 };
            foreach (float load in loads)
            {
                c.Device.Load(load.ToString());
                Assert.IsTrue(Helpers.Pump(() => c.Panel.Value == load, 3000), "load " + load);
                Helpers.Field<Button>(cells, "btnFixPoint").PerformClick();
            }
            Assert.AreEqual("400.00", points.Rows[5].Cells[1].Value);
            Helpers.Field<Button>(cells, "btnSavePoints").PerformClick();
            for (int i = 0; i < loads.Length; i++)
                StringAssert.Contains("request 22 param4 " + (int)Math.Round(loads[i] * 419430 / 500) + " param1 " + i + "\n",
                    c.Device.Log.Replace("\r", ""));

            // A value typed in the grid gives its deviation, a deviation gives its value.
            Parse(points, 1, 1, "102");
            // The deviation is a percentage of the nominal: 102 against 100 is +2.
            Assert.AreEqual("102.00", points.Rows[1].Cells[1].Value);
            Assert.AreEqual("2.00", points.Rows[1].Cells[2].Value);
            Parse(points, 2, 2, "-4");
            // Deviation −4 against nominal 250 gives 250 × (1 − 4/100) = 240.
            Assert.AreEqual("240.00", points.Rows[2].Cells[1].Value);
            Assert.AreEqual("-4.00", points.Rows[2].Cells[2].Value);

            // A falling run that rises: the mirroring question; No keeps the points unsaved.
            Parse(points, 6, 1, "450");
            // Row 6, the falling 250 point, now reads 450, above row 5's 400; writes are counted
            // first, so the check below proves that No sends none.
            int writes = c.Device.Log.Split('\n').Count(l => l.Contains("request 22 "));
            List<string> asked = Helpers.WithDialogs(() => Helpers.Field<Button>(cells, "btnSavePoints").PerformClick(),
                (dialog, text) => Helpers.Press(dialog, "No"));
            Assert.AreEqual(1, asked.Count);
            StringAssert.Contains("обратного хода", asked[0]);
            Assert.AreEqual(writes, c.Device.Log.Split('\n').Count(l => l.Contains("request 22 ")));
        }

        /// <summary>
        /// Text entered into a cell, as the grid parses it when the edit ends.
        /// </summary>
        static void Parse(DataGridView grid, int row, int column, string text)
        {
            // Builds the same event args the grid creates when an edit ends; e.Value starts as the
            // raw text.
            DataGridViewCellParsingEventArgs e = new DataGridViewCellParsingEventArgs(row, column, text,
                typeof(object), grid.Rows[row].Cells[column].InheritedStyle);
            // OnCellParsing is protected, so it is called by reflection; it raises CellParsing,
            // whose handlers in the form may replace e.Value.
            typeof(DataGridView).GetMethod("OnCellParsing", System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.NonPublic).Invoke(grid, new object[] { e });
            // Stores whatever the handlers left in e.Value, or the raw text if none of them
            // changed it.
            grid.Rows[row].Cells[column].Value = e.Value;
        }
    }
}
