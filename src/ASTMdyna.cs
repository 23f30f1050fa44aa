/*
 * Drives a dynamometer over a serial link and mirrors its state into a control panel and several
 * settings forms. The device sends packets, and each completed receive is decoded by
 * ProcessPackage into a shared DeviceState. PrepareAnswer then picks exactly one command to go
 * back as the reply, so every read or write takes at least one round trip. Readiness flags split
 * the work into groups (main state, Lin points, cells, Rele, info, and pending writes) that
 * PrepareAnswer works through in a fixed priority. A 100 ms timer counts down to detect a silent
 * device, refreshes the panel and alternates the counter that throttles lower-priority reads.
 * Settings forms edit values or a cloned DeviceState, clear the matching flags and wait, with a
 * timeout, until the replies report the writes done.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace Briberen
{
    /// <summary>
    /// Implements ISource, which gives the host the stored form position and size, the current
    /// value, the serial number and a one-letter cell type.
    /// </summary>
    public class ASTMDyna : ISource
    {
        /// <summary>
        /// Raised with false when Connect starts and again when the link is lost, and with true on
        /// the first packet after either.
        /// </summary>
        public delegate void ConnectDelegate(bool Connected);
        /// <summary>
        /// Raised once per received packet with the current value and Protocol.Freq, whether or not
        /// that packet carried a new reading.
        /// </summary>
        public delegate void NewPointDelegate(float Value, int Freq);
        /// <summary>
        /// The instance built here only fills the field; Connect builds the one actually used, and
        /// Disconnect sets the field to null.
        /// </summary>
        RS232 hCom = new RS232();
        /// <summary>
        /// Replaced in Connect; the timer created in the constructor is never started.
        /// </summary>
        System.Windows.Forms.Timer MainTimer;
        /// <summary>
        /// Reused for every outgoing command: BuildTxPkg fills it and the same array is handed to
        /// hCom.Answer.
        /// </summary>
        byte[] TxBuf = new byte[Protocol.TxLen];
        /// <summary>
        /// hCom_ERxComplete has a parameter with the same name, so incoming data does not pass
        /// through this field.
        /// </summary>
        byte[] RxBuf = new byte[Protocol.RxLen];
        /// <summary>
        /// Scratch structure that BuildTxPkg fills before writing it into TxBuf.
        /// </summary>
        Protocol.TFromHost TxPkg = new Protocol.TFromHost();
        /// <summary>
        /// Holds the last decoded packet; ProcessPackage switches on this field.
        /// </summary>
        Protocol.TToHost RxPkg = new Protocol.TToHost();
        /// <summary>
        /// All known device data plus the Get and Set progress flags. It is replaced whole on
        /// connect, on link loss, when a cells save swaps in the editor's copy and when a timeout
        /// restores a backup, so code holding an older reference no longer sees live data.
        /// </summary>
        DeviceState deviceState = new DeviceState();
        
        /// <summary>
        /// Read-group flags: false means PrepareAnswer still has requests to send for that group,
        /// and PrepareAnswer sets each back to true once every item of the group has been answered.
        /// Key handlers and saves clear isReadyMain to force a re-read of the main group.
        /// </summary>
        public bool isReadyMain = false;
        public bool isReadyGetLin = false;
        public bool isReadyGetCells = false;
        public bool isReadyGetRele = false;
        public bool isReadyGetInfo = false;

        /// <summary>
        /// Write-group flags start true, meaning nothing is pending. A save handler clears one, and
        /// PrepareAnswer sets it true again once every matching Set flag has been confirmed by an
        /// echo from the device.
        /// </summary>
        public bool isReadySetLin = true;
        public bool isReadySetCells = true;
        public bool isReadySetRele = true;

        /// <summary>
        /// Each form is disposed and recreated every time it is shown; these fields hold the latest
        /// instance or null.
        /// </summary>
        FormCells formCells = null;
        FormMenu formMenu = null;
        FormRelay formRelay = null;
        FormTest formTest = null;

        
        
        int LoadTimeout = 10000;    // время ожидания на получение всех данных с динамометра
        int SaveTimeout = 10000;    // время ожидания записи одного блока данных в динамометр

        
        /// <summary>
        /// Becomes the Owner of every form created by the Show methods.
        /// </summary>
        Form m_owner = null;
        ControlPanel m_panel = null;

        /// <summary>
        /// Position and size given to new forms and reapplied by UpdateFormsPos; the host reads and
        /// writes them through ISource.
        /// </summary>
        int m_left = 100;
        int m_top = 100;
        int m_width = 300;
        int m_height = 200;

        /// <summary>
        /// Assigning Panel through the property subscribes to the panel's buttons; the port and the
        /// polling only start in Connect.
        /// </summary>
        public ASTMDyna(ControlPanel panel)
        {
            Panel = panel;
            MainTimer = new System.Windows.Forms.Timer();
        }

        public Form Owner
        {
            get { return m_owner; }
            set { m_owner = value; }
        }

        /// <summary>
        /// Setting a non-null panel subscribes this object to its button events; UpdateScreen
        /// writes readings into it on every tick.
        /// </summary>
        public ControlPanel Panel
        {
            get { return m_panel; }
            set 
            {
                m_panel = value;
                if (m_panel != null)
                {
                    InitControlPanel();
                }
            }
        }

        /// <summary>
        /// Each panel button maps to a handler that queues a key code for the device and, for some
        /// buttons, also opens a settings form.
        /// </summary>
        void InitControlPanel()
        {
            m_panel.EBtn0Click += new EventHandler(m_panel_EBtn0Click);
            m_panel.EBtnEscClick += new EventHandler(m_panel_EBtnEscClick);
            m_panel.EBtnLinDnClick += new EventHandler(m_panel_EBtnLinDnClick);
            m_panel.EBtnLinUpClick += new EventHandler(m_panel_EBtnLinUpClick);
            m_panel.EBtnMaxClick += new EventHandler(m_panel_EBtnMaxClick);
            m_panel.EBtnMenuClick += new EventHandler(m_panel_EBtnMenuClick);
            m_panel.EBtnModeClick += new EventHandler(m_panel_EBtnModeClick);
            m_panel.EBtnRelayClick += new EventHandler(m_panel_EBtnRelayClick);
            m_panel.EBtnUnitsClick += new EventHandler(m_panel_EBtnUnitsClick);
        }

        /// <summary>
        /// Starts from a fresh DeviceState and cleared read flags, so the whole request sequence in
        /// PrepareAnswer runs again. EConnect(false) is raised here, and the true event waits for
        /// the first received packet.
        /// </summary>
        public void Connect()
        {
            deviceState = new DeviceState();
            hCom = new RS232(Protocol.Freq, 57600, 8, 0, 0, Protocol.RxLen, Protocol.DEV_ID, 0, true, false, true);
            // Every completed receive runs hCom_ERxComplete, which is where the reply to the
            // device is produced.
            hCom.ERxComplete += 
                new RS232.RxCompleteDelegate(hCom_ERxComplete);
            hCom.Connect();
            OnConnect(false);
            // Time0 is the zero of the panel clock until a GET_TIME answer realigns it to the
            // device's own time.
            Protocol.Time0 = Environment.TickCount;
            MainTimer = new System.Windows.Forms.Timer();
            // The disconnect countdown in MainTimer_Tick is counted in these 100 ms ticks.
            MainTimer.Interval = 100;
            MainTimer.Tick += 
                new EventHandler(MainTimer_Tick);
            MainTimer.Enabled = true;
            // Clears only the Get flags; the Set flags stay as the new DeviceState holds them.
            StartGetThreads();
        }

        /// <summary>
        /// Once the timer is stopped no more ticks run; the GET_TIME step in MainTimer_Tick also
        /// checks hCom for null, which is the state this method leaves.
        /// </summary>
        public void Disconnect()
        {
            MainTimer.Enabled = false;
            hCom.Disconnect();
            hCom = null;
        }

        public event ConnectDelegate EConnect;
        public event NewPointDelegate ENewPoint;
        /// <summary>
        /// Null-checked, so raising the event with no subscribers does nothing.
        /// </summary>
        void OnNewPoint(float Value, int Freq)
        {
            if (ENewPoint != null) 
                ENewPoint(Value, Freq);
        }

        void OnConnect(bool Connected)
        {
            if (EConnect != null)
                EConnect(Connected);
        }

        /// <summary>
        /// Marks every read item as not yet received so PrepareAnswer requests them again, group by
        /// group. The per-cell arrays and the Lin point flags are not touched here; they are
        /// rebuilt when GET_CELL_C and GET_LIN_CNT are answered, which these cleared flags cause to
        /// be requested.
        /// </summary>
        void StartGetThreads()
        {
            isReadyMain = false;
            deviceState.GetBase = false;
            deviceState.GetZeroState = false;
            deviceState.GetLinState = false;
            deviceState.GetTime = false;

            isReadyGetCells = false;
            deviceState.GetCellNum = false;
            deviceState.GetCellCount = false;

            isReadyGetLin = false;
            deviceState.GetLinCount = false;

            isReadyGetRele = false;
            deviceState.GetRele1 = false;
            deviceState.GetRele2 = false;

            isReadyGetInfo = false;
            deviceState.GetFirmWare = false;
            deviceState.GetSerialNum = false;
        }

        /// <summary>
        /// True only when all five read groups are complete; until then the settings editors refuse
        /// to open and the panel shows the device as not connected.
        /// </summary>
        public bool isGetAll
        {
            get
            {
                return isReadyMain && isReadyGetCells && 
                    isReadyGetLin && isReadyGetRele && isReadyGetInfo;
            }
        }

        /// <summary>
        /// Returns the nominal values for a Lin table, rising to 100 at the middle and falling back
        /// symmetrically. Only 5, 9 and 19 points are known; any other count gives an empty array,
        /// so Nominals then has fewer entries than LinPoints. Example: 9 gives 10, 20, 50, 80, 100,
        /// 80, 50, 20, 10.
        /// </summary>
        public int[] GetNominals(int LinCount)
        {
            int[] Result = new int[LinCount];
            switch(LinCount)
            {
                case 5:
                    Result[0] = 10;
                    Result[1] = 50;
                    Result[2] = 100;
                    Result[3] = 50;
                    Result[4] = 10;
                    break;
                case 9:
                    Result[0] = 10;
                    Result[1] = 20;
                    Result[2] = 50;
                    Result[3] = 80;
                    Result[4] = 100;
                    Result[5] = 80;
                    Result[6] = 50;
                    Result[7] = 20;
                    Result[8] = 10;
                    break;
                case 19:
                    Result[0] = 10;
                    Result[1] = 20;
                    Result[2] = 30;
                    Result[3] = 40;
                    Result[4] = 50;
                    Result[5] = 60;
                    Result[6] = 70;
                    Result[7] = 80;
                    Result[8] = 90;
                    Result[9] = 100;
                    Result[10] = 90;
                    Result[11] = 80;
                    Result[12] = 70;
                    Result[13] = 60;
                    Result[14] = 50;
                    Result[15] = 40;
                    Result[16] = 30;
                    Result[17] = 20;
                    Result[18] = 10;
                    break;
                default:
                    return new int[0];
            }
            return Result;
        }

        /// <summary>
        /// Opens the Rele1 editor. It needs every read group complete, returns early if an editor
        /// is already visible, and if a recording is running it asks first and then stops the
        /// recording before opening.
        /// </summary>
        public void ShowRelaySettings()
        {
            if (!isGetAll)
            {
                MessageBox.Show("Дождитесь завершения загрузки данных из динамометра", "Предупреждение", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // если форма уже открыта, не создаем ничего
            try
            {
                // When formRelay is null this throws, and the empty catch lets the method go on
                // and create the form.
                if (formRelay.Visible) return;
            }
            catch { }
            // если сейчас ведется запись, спросим о прекращении
            try
            {
                // A null formTest also throws here and the check is skipped; answering No returns
                // without opening anything and leaves the recording running.
                if (formTest.state == FormTest.States.sProcess)
                {
                    if (MessageBox.Show(
                        "В данный момент ведётся запись диаграммы нагружения." +
                        System.Environment.NewLine + "Загрузка редактора настроек приведёт к прекращению записи." +
                        System.Environment.NewLine + "Загрузить редактор настроек?", "Предупреждение",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No) return;
                    formTest.ChangeState(FormTest.States.sStop);
                }
            }
            catch { }

            // Only one editor is visible at a time, so the others are hidden first.
            HideForm(formCells);
            HideForm(formMenu);
            HideForm(formTest);

            // The previous instance is disposed and a new one wired up, so the Click handlers are
            // attached once per instance.
            if (formRelay != null) formRelay.Dispose();
            formRelay = new FormRelay();
            formRelay.Owner = Owner;
            formRelay.Source = this;
            formRelay.btnSave.Click += new EventHandler(formRelay_btnSave_Click);
            formRelay.btnClose.Click += new EventHandler(formRelay_btnClose_Click);
            formRelay.Left = m_left;
            formRelay.Top = m_top;
            // Rele1 is stored in raw counts; the text box shows it converted with AdcToReal and
            // formatted for the current scale.
            formRelay.tbValue.Text = deviceState.AdcToReal(deviceState.Rele1).
                ToString(Protocol.GetFormat2(deviceState.CurrScale));
            formRelay.chbActivity.Checked = deviceState.Rele1En;
            formRelay.Show();
        }

        /// <summary>
        /// Opens the filter and light editor under the same conditions as ShowRelaySettings.
        /// </summary>
        public void ShowMenuSettings()
        {
            if (!isGetAll)
            {
                MessageBox.Show("Дождитесь завершения загрузки данных из динамометра", "Предупреждение", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // если форма уже открыта, не создаем ничего
            try
            {
                if (formMenu.Visible) return;
            }
            catch { }
            // если сейчас ведется запись, спросим о прекращении
            try
            {
                if (formTest.state == FormTest.States.sProcess)
                {
                    if (MessageBox.Show(
                        "В данный момент ведётся запись диаграммы нагружения." +
                        System.Environment.NewLine + "Загрузка редактора настроек приведёт к прекращению записи." +
                        System.Environment.NewLine + "Загрузить редактор настроек?", "Предупреждение",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No) return;
                    formTest.ChangeState(FormTest.States.sStop);
                }
            }
            catch { }

            HideForm(formCells);
            HideForm(formRelay);
            HideForm(formTest);

            if (formMenu != null) formMenu.Dispose();
            formMenu = new FormMenu();
            formMenu.Owner = Owner;
            formMenu.Source = this;
            formMenu.btnSave.Click += new EventHandler(formMenu_btnSave_Click);
            formMenu.btnClose.Click += new EventHandler(formMenu_btnClose_Click);
            formMenu.Left = m_left;
            formMenu.Top = m_top;
            // cbFilter index 1 means on and 0 off; formMenu_btnSave_Click maps it back with
            // SelectedIndex > 0.
            if (deviceState.FilterState)
            {
                formMenu.cbFilter.SelectedIndex = 1;
            }
            else formMenu.cbFilter.SelectedIndex = 0;
            // LightState is used directly as the list index, so it has to be within the items of
            // cbLight.
            formMenu.cbLight.SelectedIndex = deviceState.LightState;
            formMenu.Show();
        }

        /// <summary>
        /// Opens the cell and Lin editor on a clone of the device state; m_formcells_ESaveCell or
        /// m_formcells_ESaveLin later makes that clone the live state.
        /// </summary>
        public void ShowCellsSettings()
        {
            if (!isGetAll)
            {
                MessageBox.Show("Дождитесь завершения загрузки данных из динамометра", "Предупреждение", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // если форма уже открыта, не создаем ничего
            try
            {
                if (formCells.Visible) return;
            }
            catch { }
            // если сейчас ведется запись, спросим о прекращении
            try
            {
                if (formTest.state == FormTest.States.sProcess)
                {
                    if (MessageBox.Show(
                        "В данный момент ведётся запись диаграммы нагружения." +
                        System.Environment.NewLine + "Загрузка редактора настроек приведёт к прекращению записи." +
                        System.Environment.NewLine + "Загрузить редактор настроек?", "Предупреждение",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No) return;
                    formTest.ChangeState(FormTest.States.sStop);
                }
            }
            catch { }

            HideForm(formMenu);
            HideForm(formTest);
            HideForm(formRelay);
            // слева или справа ноль, надо сбросить
            if (deviceState.LinState == Protocol.LIN_STATE_DN)
                m_panel_EBtnLinUpClick(null, new EventArgs());
            else if (deviceState.LinState == Protocol.LIN_STATE_UP)
                m_panel_EBtnLinDnClick(null, new EventArgs());

            // The Lin key queued just above only reaches the device with the next reply, so the
            // clone made below still carries the LinState read before it.
            if (formCells != null) formCells.Dispose();
            formCells = new FormCells();
            formCells.Owner = Owner;
            formCells.Source = this;
            // ESaveCell and ESaveLin drive the waiting save loops; the form itself only edits its
            // own copy.
            formCells.ESaveCell += new EventHandler(m_formcells_ESaveCell);
            formCells.ESaveLin += new EventHandler(m_formcells_ESaveLin);
            formCells.Left = m_left;
            formCells.Top = m_top;
            // A copy, so edits stay off the live state until a save.
            formCells.deviceState = deviceState.Clone();
            formCells.Show();
        }

        /// <summary>
        /// The test form needs no completed read; ProcessPackage feeds it points as soon as it
        /// exists and is not disposed.
        /// </summary>
        public void ShowTest()
        {
            // если форма уже открыта, не создаем ничего
            try
            {
                if (formTest.Visible) return;
            }
            catch { }

            HideForm(formMenu);
            HideForm(formRelay);
            HideForm(formCells);

            if (formTest != null) formTest.Dispose();
            formTest = new FormTest();
            formTest.Owner = Owner;
            formTest.Source = this;
            formTest.Left = m_left;
            formTest.Top = m_top;
            // Unlike the editors, the test form also takes the stored width and height.
            formTest.Width = m_width;
            formTest.Height = m_height;
            formTest.Show();
        }

        /// <summary>
        /// Null and disposed forms are skipped, so callers can pass the form fields without
        /// checking them.
        /// </summary>
        void HideForm(Form form)
        {
            if (form != null)
                if (!form.IsDisposed)
                    form.Hide();
        }

        /// <summary>
        /// Runs every 100 ms. Protocol.DisconnectCounter is reset to MaxForDisconnect by each
        /// received packet, and when it has counted down to zero with no packet the link is treated
        /// as lost. Example: if MaxForDisconnect were 10, the loss would be noticed about one
        /// second after the last packet.
        /// </summary>
        void MainTimer_Tick(object sender, EventArgs e)
        {
            if (Protocol.DisconnectCounter > 0)
            {
                Protocol.DisconnectCounter--;
            }
            else
            {
                // The reset runs once per loss, on the first silent tick after a connected period:
                // forms are hidden, EConnect(false) is raised and a fresh DeviceState restarts the
                // read sequence.
                if (deviceState.Connect)
                {
                    HideForm(formCells);
                    HideForm(formMenu);
                    HideForm(formRelay);
                    HideForm(formTest);
                    OnConnect(false);
                    deviceState = new DeviceState();
                    StartGetThreads();
                }
                // While the device stays silent, the value, type and scale are zeroed again on
                // every tick.
                deviceState.Connect = false;
                deviceState.Value = 0;
                deviceState.CurrType = 0;
                deviceState.CurrScale = 0;
            }

            // The panel is refreshed every tick, connected or not.
            UpdateScreen();

            // A GET_TIME request replaces the pending answer only on the tick where this counter
            // reaches exactly zero.
            Protocol.GetTimeCounter--;
            if (Protocol.GetTimeCounter == 0)
            {
                Protocol.BuildTxPkg(ref TxPkg, ref TxBuf, Protocol.GET_TIME, 0, 0);
                if (hCom != null) hCom.Answer = TxBuf;
            }

            // Cycles between 0 and 1 each tick; PrepareAnswer sends cell, Rele and info reads only
            // while it is 0.
            Protocol.GetDataCounter++;
            if (Protocol.GetDataCounter > 1) Protocol.GetDataCounter = 0;
        }

        /// <summary>
        /// Measurement fields go to the panel only while no write is pending and the main group is
        /// complete, so during a save or a re-read the panel keeps its previous reading. Time and
        /// connection status are updated on every call.
        /// </summary>
        void UpdateScreen()
        {
            if (isReadySetLin && isReadySetCells && isReadySetRele && isReadyMain)
            {
                // состояния в блоке контроля
                Panel.CellNum = deviceState.CellNum + 1;
                // The cell number given to the panel above is one more than CellNum, which indexes
                // the zero-based cell arrays.
                Panel.CellType = (int)deviceState.CurrType;
                Panel.Scale = deviceState.CurrScale;
                Panel.Value = deviceState.Value;
                Panel.CellUnit = (int)deviceState.CurrUnit;
                Panel.ZeroState = deviceState.ZeroState;
                Panel.LinState = deviceState.LinState;
                Panel.Max = deviceState.Max;
                Panel.IsMax = deviceState.IsMax;
                Panel.CanRelay = deviceState.Rele1En;
                // Rele1 is in raw counts; the relay indicator is on only when the value is
                // strictly above the converted threshold. Example: threshold 250.0 and value 250.0
                // give false.
                float Thresh = deviceState.AdcToReal(deviceState.Rele1);
                Panel.IsRelay = (deviceState.Value > Thresh);
                Panel.RelayValue = Thresh;
            }
            // Elapsed milliseconds since Time0, which a GET_TIME answer aligns to the device
            // clock.
            Panel.Time = Environment.TickCount - Protocol.Time0;
            // Shown as connected only while packets arrive and every read group is complete.
            Panel.Connect = deviceState.Connect && isGetAll;
        }

        /// <summary>
        /// Key handlers share one pattern: store the key code and set NeedKey so the next reply
        /// sends SET_KEY, and most also clear IsMax. If two keys are pressed before a reply, only
        /// the last key code is sent.
        /// </summary>
        void m_panel_EBtnUnitsClick(object sender, EventArgs e)
        {
            deviceState.KeyCode = Protocol.KEY_UNITS;
            deviceState.NeedKey = true;
            deviceState.IsMax = false;
            // The units key also opens the cells editor, or shows the wait warning if reads are
            // incomplete.
            ShowCellsSettings();
        }

        void m_panel_EBtnRelayClick(object sender, EventArgs e)
        {
            deviceState.KeyCode = Protocol.KEY_RELAY;
            deviceState.NeedKey = true;
            deviceState.IsMax = false;
            ShowRelaySettings();
        }

        void m_panel_EBtnModeClick(object sender, EventArgs e)
        {
            deviceState.KeyCode = Protocol.KEY_MODE;
            deviceState.NeedKey = true;
            deviceState.IsMax = false;
        }

        void m_panel_EBtnMenuClick(object sender, EventArgs e)
        {
            deviceState.KeyCode = Protocol.KEY_MENU;
            deviceState.NeedKey = true;
            deviceState.IsMax = false;
            ShowMenuSettings();
        }

        /// <summary>
        /// The max key leaves IsMax alone; the device reports it back through GET_MAX.
        /// </summary>
        void m_panel_EBtnMaxClick(object sender, EventArgs e)
        {
            deviceState.KeyCode = Protocol.KEY_MAX;
            deviceState.NeedKey = true;
        }

        /// <summary>
        /// Besides the key, clears GetLinState and isReadyMain so the main group re-reads the Lin
        /// state. SET_KEY still goes out before that read, because PrepareAnswer checks NeedKey
        /// before anything else.
        /// </summary>
        void m_panel_EBtnLinUpClick(object sender, EventArgs e)
        {
            deviceState.KeyCode = Protocol.KEY_LINUP;
            deviceState.NeedKey = true;
            deviceState.GetLinState = false;
            isReadyMain = false;
            deviceState.IsMax = false;
        }

        void m_panel_EBtnLinDnClick(object sender, EventArgs e)
        {
            deviceState.KeyCode = Protocol.KEY_LINDN;
            deviceState.NeedKey = true;
            deviceState.GetLinState = false;
            isReadyMain = false;
            deviceState.IsMax = false;
        }

        void m_panel_EBtnEscClick(object sender, EventArgs e)
        {
            deviceState.KeyCode = Protocol.KEY_ESC;
            deviceState.NeedKey = true;
            deviceState.IsMax = false;
        }

        /// <summary>
        /// Same pattern for the zero key, which forces a re-read of the zero state instead.
        /// </summary>
        void m_panel_EBtn0Click(object sender, EventArgs e)
        {
            deviceState.KeyCode = Protocol.KEY_NULL;
            deviceState.NeedKey = true;
            deviceState.GetZeroState = false;
            isReadyMain = false;
            deviceState.IsMax = false;
        }

        /// <summary>
        /// Called once per received packet. The packet is applied before the reply is chosen, so
        /// PrepareAnswer already sees the flags this packet set; the parameter RxBuf hides the
        /// field of the same name.
        /// </summary>
        void hCom_ERxComplete(RS232 sender, string Port, byte[] RxBuf)
        {
            Protocol.ConvertArr2Rx(ref RxBuf, ref RxPkg);
            ProcessPackage(RxPkg);
            // EConnect(true) fires only on the change from silent to receiving.
            if (!deviceState.Connect)
            {
                OnConnect(true);
            }
            deviceState.Connect = true;
            // Restarts the countdown that MainTimer_Tick uses to detect a lost link.
            Protocol.DisconnectCounter = Protocol.MaxForDisconnect;
            OnNewPoint(deviceState.Value, Protocol.Freq);
            byte Cmd;
            int Param4;
            byte Param1;
            // Exactly one command is chosen per packet, built into TxBuf and handed to
            // hCom.Answer.
            PrepareAnswer(out Cmd, out Param4, out Param1);
            Protocol.BuildTxPkg(ref TxPkg, ref TxBuf, Cmd, Param4, Param1);
            hCom.Answer = TxBuf;
        }

        /// <summary>
        /// Applies one decoded packet to deviceState according to its Cmd. Get answers store data
        /// and set the matching Get flag; Set answers are the device's echo of a write and set the
        /// matching Set flag, which PrepareAnswer and the waiting save loops look for. Commands not
        /// listed change nothing. The switch reads the field RxPkg, which holds the same package
        /// that was passed in.
        /// </summary>
        void ProcessPackage(Protocol.TToHost Pkg)
        {
            int s;
            int prec = 0;
            int ci, cj;
            switch (RxPkg.Cmd)
            {
                case Protocol.GET_VALUE:
                    // Readings are ignored until the main group is complete, and Value only
                    // changes once the active cell's parameters are known; with a stored scale of
                    // 0 the raw counts are shown unconverted.
                    if (isReadyMain)
                    {
                        if (deviceState.GetCells[deviceState.CellNum])
                        {
                            if (deviceState.CellScales[deviceState.CellNum] > 0)
                            {
                                // Raw counts are converted by AdcToReal, with the device's Base
                                // (419430 by default) equal to the full current scale. With scale
                                // 500, Param4 = 209715 gives 250.0. The value is then rounded
                                // half-up to GetPrec digits by scaling by 10^prec, adding 0.5,
                                // flooring and scaling back.
                                deviceState.Value = deviceState.AdcToReal(RxPkg.Param4);
                                prec = GetPrec(deviceState.CurrScale);
                                for (ci = 0; ci < prec; ci++ ) deviceState.Value = deviceState.Value * 10.0f;
                                deviceState.Value = deviceState.Value + 0.5f;
                                deviceState.Value = (float)Math.Floor(deviceState.Value);
                                for (ci = 0; ci < prec; ci++) deviceState.Value = deviceState.Value / 10.0f;
                            }
                            else deviceState.Value = RxPkg.Param4;
                        }
                        // Counter is copied whenever the main group is ready, even when the value
                        // itself was not updated.
                        deviceState.Counter = RxPkg.Counter;
                    }
                    break;
                case Protocol.GET_MAX:
                    if (isReadyMain)
                    {
                        // This checks the stored scale for the active cell, but the conversion
                        // below divides by CurrScale. These two must stay in step, and the
                        // GET_CELL and SET_CELL handlers keep them so.
                        if (deviceState.CellScales[deviceState.CellNum] != 0)
                        {
                            deviceState.Max = deviceState.AdcToReal(RxPkg.Param4);
                            prec = GetPrec(deviceState.CurrScale);
                            for (ci = 0; ci < prec; ci++) deviceState.Max = deviceState.Max * 10.0f;
                            deviceState.Max = deviceState.Max + 0.5f;
                            deviceState.Max = (float)Math.Floor(deviceState.Max);
                            for (ci = 0; ci < prec; ci++) deviceState.Max = deviceState.Max / 10.0f;
                        }
                        else deviceState.Max = RxPkg.Param4;
                        // Any nonzero Param1 marks the shown maximum as held.
                        deviceState.IsMax = RxPkg.Param1 != 0;
                    }
                    break;
                case Protocol.GET_BASE:
                    // A zero base is ignored, leaving GetBase false so PrepareAnswer keeps asking;
                    // nothing else in the main group is requested until a base arrives.
                    if (RxPkg.Param4 != 0)
                    {
                        deviceState.Base = RxPkg.Param4;
                        deviceState.GetBase = true;
                    }
                    break;
                case Protocol.GET_0_STATE:
                    deviceState.ZeroState = RxPkg.Param4;
                    deviceState.GetZeroState = true;
                    break;
                case Protocol.GET_LIN_STATE:
                    deviceState.LinState = RxPkg.Param4;
                    deviceState.GetLinState = true;
                    break;
                case Protocol.GET_TIME:
                    deviceState.Time = RxPkg.Param4;
                    // Time0 is set so that the panel clock continues from the device's time.
                    // Example: device time 5000 at TickCount 100000 gives Time0 95000, and 300 ms
                    // later the panel shows 5300.
                    Protocol.Time0 = Environment.TickCount - deviceState.Time;
                    deviceState.GetTime = true;
                    break;
                case Protocol.GET_CELL_C:
                    // A count of zero or less is ignored and requested again. Otherwise every
                    // per-cell array is rebuilt at that size with no cell read yet, nothing to
                    // write, and default type and unit.
                    if (RxPkg.Param4 > 0)
                    {
                        deviceState.GetCellCount = true;
                        deviceState.CellCount = RxPkg.Param4;
                        deviceState.CellScales = new int[deviceState.CellCount];
                        deviceState.CellTypes = new int[deviceState.CellCount];
                        deviceState.CellUnits = new int[deviceState.CellCount];
                        deviceState.GetCells = new bool[deviceState.CellCount];
                        deviceState.SetCells = new bool[deviceState.CellCount];
                        for (s = 0; s < deviceState.CellCount; s++)
                        {
                            deviceState.CellScales[s] = 0;
                            deviceState.CellTypes[s] = Protocol.CELL_TYPE_P;
                            deviceState.CellUnits[s] = Protocol.CELL_UNIT_KN;
                            deviceState.GetCells[s] = false;
                            deviceState.SetCells[s] = true;
                        }
                    }
                    break;
                case Protocol.GET_CELL_N:
                    if (RxPkg.Param4 >= 0)
                    {
                        // Stored as a byte; PrepareAnswer then asks for this cell's parameters
                        // before the rest of the main group.
                        deviceState.CellNum = (byte)RxPkg.Param4;
                        deviceState.GetCellNum = true;
                    }
                    break;
                case Protocol.GET_CELL:
                    if (RxPkg.Param1 >= 0 && RxPkg.Param1 < deviceState.CellCount)
                    {
                        // Splits Param4 into scale (low 16 bits), type (next 8) and units (top 8).
                        // Example: 0x020101F4 gives scale 500, type 1 and units 2.
                        int scale = RxPkg.Param4 & 0xFFFF;
                        int type = (RxPkg.Param4 >> 16) & 0xFF;
                        int units = (RxPkg.Param4 >> 24) & 0xFF;
                        deviceState.CellScales[RxPkg.Param1] = scale;
                        deviceState.CellTypes[RxPkg.Param1] = type;
                        deviceState.CellUnits[RxPkg.Param1] = units;
                        deviceState.GetCells[RxPkg.Param1] = true;
                        // The current scale, type and unit follow only when the answer is for the
                        // active cell.
                        if (deviceState.GetCellNum && RxPkg.Param1 == deviceState.CellNum)
                        {
                            deviceState.CurrScale = deviceState.CellScales[RxPkg.Param1];
                            deviceState.CurrType = deviceState.CellTypes[RxPkg.Param1];
                            deviceState.CurrUnit = deviceState.CellUnits[RxPkg.Param1];
                        }
                    }
                    break;
                // Echo of a write from the cells editor, decoded the same way; setting SetCells
                // for that index lets PrepareAnswer move on to the next cell.
                case Protocol.SET_CELL:
                    if (RxPkg.Param1 >= 0 && RxPkg.Param1 < deviceState.CellCount)
                    {
                        int scale = RxPkg.Param4 & 0xFFFF;
                        int type = (RxPkg.Param4 >> 16) & 0xFF;
                        int units = (RxPkg.Param4 >> 24) & 0xFF;
                        deviceState.CellScales[RxPkg.Param1] = scale;
                        deviceState.CellTypes[RxPkg.Param1] = type;
                        deviceState.CellUnits[RxPkg.Param1] = units;
                        deviceState.SetCells[RxPkg.Param1] = true;
                        if (deviceState.GetCellNum && RxPkg.Param1 == deviceState.CellNum)
                        {
                            deviceState.CurrScale = deviceState.CellScales[deviceState.CellNum];
                            deviceState.CurrType = deviceState.CellTypes[deviceState.CellNum];
                            deviceState.CurrUnit = deviceState.CellUnits[deviceState.CellNum];
                        }
                    }
                    break;
                // The device confirms a cell switch: the current fields are taken from the stored
                // arrays, and the zero state, Lin state, Lin points and Rele settings are marked
                // unread so they are fetched again for the new cell.
                case Protocol.SET_CELL_N:
                    if (RxPkg.Param4 >= 0 && RxPkg.Param4 < deviceState.CellCount)
                    {
                        deviceState.SetCellNum = true;
                        deviceState.CellNum = (byte)RxPkg.Param4;
                        deviceState.CurrScale = deviceState.CellScales[deviceState.CellNum];
                        deviceState.CurrType = deviceState.CellTypes[deviceState.CellNum];
                        deviceState.CurrUnit = deviceState.CellUnits[deviceState.CellNum];
                        isReadyMain = false;
                        deviceState.GetLinState = false;
                        deviceState.GetZeroState = false;
                        isReadyGetLin = false;
                        // This relies on LinPoints and GetLinPoints already being allocated with
                        // LinCount entries by GET_LIN_CNT.
                        for (cj = 0; cj < deviceState.LinCount; cj++)
                        {
                            deviceState.LinPoints[cj] = 0;
                            deviceState.GetLinPoints[cj] = false;
                        }
                        isReadyGetRele = false;
                        deviceState.GetRele1 = false;
                        deviceState.GetRele2 = false;
                    }
                    break;
                case Protocol.GET_LIN_CNT:
                    if (RxPkg.Param4 > 0)
                    {
                        // Rebuilds the Lin arrays at the new size with nothing read and nothing to
                        // write, and takes the nominals from GetNominals.
                        deviceState.LinCount = RxPkg.Param4;
                        deviceState.GetLinCount = true;
                        deviceState.LinPoints = new int[deviceState.LinCount];
                        deviceState.GetLinPoints = new bool[deviceState.LinCount];
                        deviceState.SetLinPoints = new bool[deviceState.LinCount];
                        for (int i = 0; i < deviceState.LinCount; i++)
                        {
                            deviceState.LinPoints[i] = 0;
                            deviceState.GetLinPoints[i] = false;
                            deviceState.SetLinPoints[i] = true;
                        }
                        deviceState.Nominals = GetNominals(deviceState.LinCount);
                    }
                    break;
                case Protocol.GET_LIN:
                    // Out-of-range indexes are dropped; PrepareAnswer asks for each point by index
                    // until it has been answered.
                    if (RxPkg.Param1 >= 0 && RxPkg.Param1 < deviceState.LinCount)
                    {
                        deviceState.LinPoints[RxPkg.Param1] = RxPkg.Param4;
                        deviceState.GetLinPoints[RxPkg.Param1] = true;
                    }
                    break;
                case Protocol.SET_LIN:
                    if (RxPkg.Param1 >= 0 && RxPkg.Param1 < deviceState.LinCount)
                    {
                        deviceState.LinPoints[RxPkg.Param1] = RxPkg.Param4;
                        deviceState.SetLinPoints[RxPkg.Param1] = true;
                    }
                    break;
                case Protocol.GET_RELE1:        
                    deviceState.Rele1 = RxPkg.Param4;
                    // Enabled only when Param1 is exactly 1.
                    deviceState.Rele1En = (RxPkg.Param1 == 1);
                    deviceState.GetRele1 = true;
                    break;
                case Protocol.GET_RELE2:
                    deviceState.Rele2 = RxPkg.Param4;
                    deviceState.Rele2En = (RxPkg.Param1 == 1);
                    deviceState.GetRele2 = true;
                    break;
                case Protocol.SET_RELE1:
                    deviceState.Rele1 = RxPkg.Param4;
                    deviceState.Rele1En = (RxPkg.Param1 == 1);
                    deviceState.SetRele1 = true;
                    break;
                case Protocol.SET_RELE2:
                    deviceState.Rele2 = RxPkg.Param4;
                    deviceState.Rele2En = (RxPkg.Param1 == 1);
                    deviceState.SetRele2 = true;
                    break;
                case Protocol.GET_SER_NUM:
                    deviceState.SerialNum = RxPkg.Param4;
                    deviceState.GetSerialNum = true;
                    break;
                case Protocol.GET_FIRMWARE:
                    deviceState.FirmWare = RxPkg.Param4;
                    deviceState.GetFirmWare = true;
                    break;
                case Protocol.GET_FILTER:
                    deviceState.FilterState = RxPkg.Param4 != 0;
                    deviceState.GetFilterState = true;
                    break;
                case Protocol.GET_LIGHT:
                    deviceState.LightState = RxPkg.Param4;
                    deviceState.GetLightState = true;
                    break;
                case Protocol.SET_FILTER:
                    deviceState.FilterState = RxPkg.Param4 != 0;
                    deviceState.SetFilterState = true;
                    break;
                case Protocol.SET_LIGHT:
                    deviceState.LightState = RxPkg.Param4;
                    deviceState.SetLightState = true;
                    break;
            }
            // The test form gets the current value after every packet, whatever its command, so
            // its points follow the packet rate rather than new readings. Errors thrown by the
            // form are swallowed.
            try
            {
                if (formTest != null)
                    if (!formTest.IsDisposed)
                    {
                        formTest.AddPoint(deviceState.Value);
                        formTest.testData.Freq = Protocol.Freq;
                        formTest.Unit = deviceState.CurrUnit;
                        formTest.Scale = deviceState.CurrScale;
                    }
            }
            catch { }
        }

        /// <summary>
        /// Chooses the single command for the next reply by walking the groups in a fixed priority:
        /// a pending key, the main reads and menu writes, the Lin reads, then, on ticks where
        /// GetDataCounter is 0, the cell, Rele and info reads, then the cell, Lin and Rele writes,
        /// and finally GET_VALUE. Each branch returns at once, so one request goes out per packet
        /// and the next item waits for the following packet. A group's flag is set true here only
        /// after all its items have answered.
        /// </summary>
        void PrepareAnswer(out byte c, out int p4, out byte p1)
        {
            if (deviceState.NeedKey)
            {
                c = Protocol.SET_KEY;
                p4 = deviceState.KeyCode;
                p1 = 0;
                // Cleared as soon as it is chosen, so the key is sent once; its effects show up in
                // later packets.
                deviceState.NeedKey = false;
                return;
            }

            // команды общей группы
            if (!isReadyMain)
            {
                // получить базу - не производить другие команды пока не получишь базу
                if (!deviceState.GetBase)
                {
                    c = Protocol.GET_BASE;
                    p4 = 0;
                    p1 = 0;
                    return;
                }
                // получить количество шкал - не производить другие команды пока не получишь 
                if (!deviceState.GetCellCount)
                {
                    c = Protocol.GET_CELL_C;
                    p4 = 0;
                    p1 = 0;
                    return;
                }
                // получить текущую шкалу - не производить другие команды пока не получишь
                if (!deviceState.GetCellNum)
                {
                    c = Protocol.GET_CELL_N;
                    p4 = 0;
                    p1 = 0;
                    return;
                }
                // получить параметры текущей шкалы
                if (deviceState.GetCellCount && deviceState.GetCellNum && !deviceState.GetCells[deviceState.CellNum])
                {
                    // Only the active cell is fetched here; the other cells come later in the
                    // cells group.
                    c = Protocol.GET_CELL;
                    p4 = 0;
                    p1 = deviceState.CellNum;
                    return;
                }
                // получить состояние ноля
                if (!deviceState.GetZeroState)
                {
                    c = Protocol.GET_0_STATE;
                    p4 = 0;
                    p1 = 0;
                    return;
                }
                // получить состояние линеаризации
                if (!deviceState.GetLinState)
                {
                    c = Protocol.GET_LIN_STATE;
                    p4 = 0;
                    p1 = 0;
                    return;
                }
                // получить время
                if (!deviceState.GetTime)
                {
                    c = Protocol.GET_TIME;
                    p4 = 0;
                    p1 = 0;
                    return;
                }
                // получить светодиод
                if (!deviceState.GetLightState)
                {
                    c = Protocol.GET_LIGHT;
                    p4 = 0;
                    p1 = 0;
                    return;
                }
                // получить фильтр
                if (!deviceState.GetFilterState)
                {
                    c = Protocol.GET_FILTER;
                    p4 = 0;
                    p1 = 0;
                    return;
                }
                // записать светодиод
                if (!deviceState.SetLightState)
                {
                    // Light and filter writes sit in the main group, so formMenu_btnSave_Click can
                    // wait on isReadyMain alone.
                    c = Protocol.SET_LIGHT;
                    p4 = deviceState.LightState;
                    p1 = 0;
                    return;
                }
                // записать фильтр
                if (!deviceState.SetFilterState)
                {
                    c = Protocol.SET_FILTER;
                    p4 = (deviceState.FilterState) ? 1 : 0;
                    p1 = 0;
                    return;
                }
                // если все операции прошли - режим выполняется
                isReadyMain = true;

            }
            // уставки
            if (!isReadyGetLin)
            {
                // получить количество уставок
                if (!deviceState.GetLinCount) 
                {
                    c = Protocol.GET_LIN_CNT;
                    p4 = 0;
                    p1 = 0;
                    return;
                }
                // получить уставки
                for (byte j = 0; j < deviceState.LinCount; j++)
                {
                    // Points are requested in index order, always the first one still unread.
                    if (!deviceState.GetLinPoints[j])
                    {
                        c = Protocol.GET_LIN;
                        p4 = 0;
                        p1 = j;
                        return;
                    }
                }
                // все уставки прочитаны - завершение операций чтения
                isReadyGetLin = true;
            }
            // для опроса остальных данных необходимо раз в определенное время выдавать команду
            if (Protocol.GetDataCounter == 0)
            {
                // шкалы
                if (!isReadyGetCells)
                {                    
                    // Reaching this point means the main group is complete, since every unfinished
                    // step above returns, so the cell count is already known when this runs.
                    if (deviceState.GetCellCount)
                        for (byte i = 0; i < deviceState.CellCount; i++)
                        {
                            if (!deviceState.GetCells[i])
                            {
                                c = Protocol.GET_CELL;
                                p4 = 0;
                                p1 = i;
                                return;
                            }
                        }
                    isReadyGetCells = true;
                }
                // реле
                if (!isReadyGetRele)
                {
                    // Rele1 is read first, then Rele2.
                    if (!deviceState.GetRele1)
                    {
                        c = Protocol.GET_RELE1;
                        p4 = 0;
                        p1 = 0;
                        return;
                    }
                    if (!deviceState.GetRele2)
                    {
                        c = Protocol.GET_RELE2;
                        p4 = 0;
                        p1 = 0;
                        return;
                    }
                    isReadyGetRele = true;
                }
                // информация
                if (!isReadyGetInfo)
                {
                    if (!deviceState.GetSerialNum)
                    {
                        c = Protocol.GET_SER_NUM;
                        p4 = 0;
                        p1 = 0;
                        return;
                    }
                    if (!deviceState.GetFirmWare)
                    {
                        c = Protocol.GET_FIRMWARE;
                        p4 = 0;
                        p1 = 0;
                        return;
                    }       
                    isReadyGetInfo = true;
                }
            }
            // команды записи шкалы
            if (!isReadySetCells)
            {
                // cint is rebuilt from zero for each cell below.
                int cscale, ctype, cunits, cint;
                cint = 0;
                // номер шкалы
                if (!deviceState.SetCellNum)
                {
                    // The cell switch is written first; its echo reaches SET_CELL_N in
                    // ProcessPackage, which also marks the Lin points and Rele settings unread.
                    c = Protocol.SET_CELL_N;
                    p4 = deviceState.CellNum;
                    p1 = 0;
                    return;
                }
                // запись шкал
                if (deviceState.GetCellCount)
                {
                    for (byte i = 0; i < deviceState.CellCount; i++)
                    {
                        if (!deviceState.SetCells[i])
                        {
                            cunits = deviceState.CellUnits[i];
                            ctype = deviceState.CellTypes[i];
                            cscale = deviceState.CellScales[i];
                            cint = 0;
                            // Packs units, type and scale into one int in the GET_CELL layout:
                            // (units << 24) | (type << 16) | scale. This assumes the scale fits in
                            // 16 bits and the type in 8.
                            cint += cunits;
                            cint <<= 8;
                            cint += ctype;
                            cint <<= 16;
                            // Example: units 1, type 0 and scale 2000 pack to 0x010007D0.
                            cint += cscale;
                            c = Protocol.SET_CELL;
                            p4 = cint;
                            p1 = i;
                            return;
                        }
                    }
                }
                // Reached only once no cell write is pending; cells whose SetCells flag is already
                // true are skipped.
                isReadySetCells = true;
            }
            // запись уставок
            if (!isReadySetLin)
            {
                // если не получено количество уставок - запросить
                if (!deviceState.GetLinCount)
                {
                    c = Protocol.GET_LIN_CNT;
                    p4 = 0;
                    p1 = 0;
                    return;
                }
                // записать уставки
                for (byte j = 0; j < deviceState.LinCount; j++)
                {
                    // Each point is written in order until its echo sets SetLinPoints.
                    if (!deviceState.SetLinPoints[j])
                    {
                        c = Protocol.SET_LIN;
                        p4 = deviceState.LinPoints[j];
                        p1 = j;
                        return;
                    }
                }
                // все уставки записаны - завершение операций записи
                isReadySetLin = true;
            }
            // команды записи реле
            if (!isReadySetRele)
            {
                // Rele1 before Rele2, each waiting for its own echo.
                if (!deviceState.SetRele1)
                {
                    c = Protocol.SET_RELE1;
                    p4 = deviceState.Rele1;
                    p1 = deviceState.Rele1En ? (byte)1 : (byte)0;
                    return;
                }
                if (!deviceState.SetRele2)
                {
                    c = Protocol.SET_RELE2;
                    p4 = deviceState.Rele2;
                    p1 = deviceState.Rele2En ? (byte)1 : (byte)0;
                    return;
                }
                isReadySetRele = true;
            }
            // нет команд - общий опрос
            c = Protocol.GET_VALUE;
            // With nothing pending, every reply asks for the current value, which comes back as
            // GET_VALUE and updates Value.
            p4 = 0;
            p1 = 0;
        }

        /// <summary>
        /// Number of decimal places for a scale: 1 for 1000 and up, one more for each factor of ten
        /// below that, and 5 for anything under 1, including 0. Example: 500 gives 2, so 123.456 is
        /// rounded in ProcessPackage to 123.46.
        /// </summary>
        int GetPrec(int Scale)
        {
            if (Scale >= 1000) return 1;
            else
                if (Scale >= 100) return 2;
                else
                    if (Scale >= 10) return 3;
                    else
                        if (Scale >= 1) return 4;
                        else return 5;
        }

        /// <summary>
        /// Checks the threshold against the current scale, converts it to raw counts, clears the
        /// Rele write flags and waits up to SaveTimeout for PrepareAnswer to send SET_RELE1 and for
        /// its echo to arrive. Any exception in the block, including an unparsable number, ends in
        /// the invalid-characters message.
        /// </summary>
        void formRelay_btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                double value = Convert.ToDouble(formRelay.tbValue.Text);
                // The accepted range is 10% to 110% of CurrScale. Example: scale 500 accepts 50 to
                // 550.
                if (value < deviceState.CurrScale * 0.1)
                {
                    MessageBox.Show("Пороговое значение не может быть меньше 10% " +
                        "от текущей шкалы измерения", "Ошибка ввода", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                if (value > deviceState.CurrScale * 1.1)
                {
                    MessageBox.Show("Пороговое значение не может быть больше 110% " +
                        "от текущей шкалы измерения", "Ошибка ввода", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                formRelay.Enabled = false;
                // Backup that is restored if the wait times out.
                DeviceState bkp = deviceState.Clone();
                // The entered threshold in display units is converted back to raw counts using the
                // same Base full-scale factor. For example, 250 on a 500 scale gives 209715.
                value = deviceState.Base * value / deviceState.CurrScale;
                deviceState.Rele1 = (int)value;
                deviceState.Rele1En = formRelay.chbActivity.Checked;
                // The new threshold is in place before the flags are cleared, so the serial
                // thread never writes the old one.
                deviceState.SetRele1 = false;
                isReadySetRele = false;
                int StartTick = Environment.TickCount;
                // Polls every 10 ms. SetRele1 turns true when the device echoes SET_RELE1, and
                // isReadySetRele only when a later reply finds both Rele Set flags true.
                while (!isReadySetRele || !deviceState.SetRele1)
                {
                    Thread.Sleep(10);
                    if (Environment.TickCount - StartTick > SaveTimeout)
                    {
                        MessageBox.Show("Не удалось сохранить данные. Истёк лимит времени.", "Ошибка связи", 
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        // On timeout the state from before the edit becomes live again and the
                        // editor is hidden; on success it stays open.
                        deviceState = bkp;
                        formRelay.Enabled = true;
                        formRelay.Hide();
                        return;
                    }
                }
                formRelay.Enabled = true;
            }
            catch
            {
                MessageBox.Show("Пороговое значение содержит недопустимые символы", 
                    "Ошибка ввода", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }   
        }

        void formRelay_btnClose_Click(object sender, EventArgs e)
        {
            formRelay.Hide();
        }

        /// <summary>
        /// Makes the editor's copy the live state and waits until the cell writes, the Lin writes
        /// and the Lin re-read have all finished. On success the editor gets a fresh clone, so its
        /// next edit starts from the state just confirmed.
        /// </summary>
        void m_formcells_ESaveCell(object sender, EventArgs e)
        {
            formCells.Enabled = false;
            DeviceState bkp = deviceState.Clone();
            // From here the serial handlers work on the form's object, and writes go out for
            // whichever Set flags are false in it.
            deviceState = formCells.deviceState;
            isReadySetCells = false;
            isReadySetLin = false;
            isReadyGetLin = false;
            int StartTick = System.Environment.TickCount;
            // All three flags are set only by PrepareAnswer while it replies to packets.
            while (!isReadySetCells || !isReadySetLin || !isReadyGetLin)
            {
                Thread.Sleep(10);
                if (System.Environment.TickCount - StartTick > SaveTimeout)
                {
                    MessageBox.Show("Не удалось сохранить данные. Истёк лимит времени.", "Ошибка связи",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    deviceState = bkp;
                    formCells.Enabled = true;
                    formCells.Hide();
                    return;
                }
            }
            formCells.Enabled = true;
            formCells.deviceState = deviceState.Clone();
        }

        /// <summary>
        /// Same flow as m_formcells_ESaveCell, but it waits only for the Lin writes.
        /// </summary>
        void m_formcells_ESaveLin(object sender, EventArgs e)
        {
            formCells.Enabled = false;
            DeviceState bkp = deviceState.Clone();
            deviceState = formCells.deviceState;
            isReadySetLin = false;
            int StartTick = System.Environment.TickCount;
            while (!isReadySetLin)
            {
                Thread.Sleep(10);
                if (System.Environment.TickCount - StartTick > SaveTimeout)
                {
                    MessageBox.Show("Не удалось сохранить данные. Истёк лимит времени.", "Ошибка связи",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    deviceState = bkp;
                    formCells.Enabled = true;
                    formCells.Hide();
                    return;
                }
            }
            formCells.Enabled = true;
            formCells.deviceState = deviceState.Clone();
        }

        /// <summary>
        /// Writes the filter and light settings by clearing their Set flags and isReadyMain. The
        /// main group then sends SET_LIGHT and SET_FILTER, and isReadyMain comes back only after
        /// both echoes. On timeout the backup is restored, but this form is not hidden.
        /// </summary>
        void formMenu_btnSave_Click(object sender, EventArgs e)
        {
            formMenu.Enabled = false;
            
            DeviceState bkp = deviceState.Clone();
            // Index 0 means off; any later index turns the filter on.
            deviceState.FilterState = (formMenu.cbFilter.SelectedIndex > 0);
            deviceState.LightState = formMenu.cbLight.SelectedIndex;
            deviceState.SetFilterState = false;
            deviceState.SetLightState = false;
            isReadyMain = false;
            int StartTick = Environment.TickCount;



            while (!isReadyMain)
            {
                Thread.Sleep(10);
                if (Environment.TickCount - StartTick > SaveTimeout)
                {
                    MessageBox.Show("Не удалось сохранить данные. Истёк лимит времени.", "Ошибка связи",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    deviceState = bkp;
                    formMenu.Enabled = true;
                    return;
                }
            }
            formMenu.Enabled = true;
        }

        void formMenu_btnClose_Click(object sender, EventArgs e)
        {
            formMenu.Hide();
        }

        #region ISource Members

        /// <summary>
        /// Stored value only; UpdateFormsPos moves forms that already exist.
        /// </summary>
        int ISource.Left
        {
            get { return m_left; }
            set { m_left = value; }
        }

        int ISource.Top
        {
            get { return m_top; }
            set { m_top = value; }
        }

        int ISource.Width
        {
            get { return m_width; }
            set { m_width = value; }
        }

        int ISource.Height
        {
            get { return m_height; }
            set { m_height = value; }
        }

        /// <summary>
        /// Rounded reading of the active cell, zeroed while the link is down.
        /// </summary>
        float ISource.Value
        {
            get
            {
                return deviceState.Value;
            }
        }

        /// <summary>
        /// Serial number as last answered by GET_SER_NUM.
        /// </summary>
        int ISource.SN
        {
            get
            {
                return deviceState.SerialNum;
            }

        }

        /// <summary>
        /// Cell type CELL_TYPE_C is reported as 'c'. Every other type, including 0 while
        /// disconnected, is reported as 'p'.
        /// </summary>
        char ISource.Type
        {
            get
            {
                int type = deviceState.CurrType;
                if (type == Protocol.CELL_TYPE_C) return 'c';
                return 'p';
            }

        }

        #endregion


        /// <summary>
        /// Copies the stored position to each live form, plus the size to the test form only; null
        /// or disposed forms are skipped.
        /// </summary>
        public void UpdateFormsPos()
        {
            if (formCells != null)
                if (!formCells.IsDisposed)
                {
                    formCells.Left = m_left;
                    formCells.Top = m_top;
                }
            if (formMenu != null)
                if (!formMenu.IsDisposed)
                {
                    formMenu.Left = m_left;
                    formMenu.Top = m_top;
                }
            if (formRelay != null)
                if (!formRelay.IsDisposed)
                {
                    formRelay.Left = m_left;
                    formRelay.Top = m_top;
                }
            if (formTest != null)
                if (!formTest.IsDisposed)
                {
                    formTest.Left = m_left;
                    formTest.Top = m_top;
                    formTest.Width = m_width;
                    formTest.Height = m_height;
                }
        }
    }
}
