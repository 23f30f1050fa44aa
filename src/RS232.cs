/*
 * Drives a serial link through kernel32 calls. It opens the first of COM1 to COM4 that accepts the
 * line settings, and a native reading thread then waits for receive events and feeds each byte to
 * a packet checker. On each complete packet it raises ERxComplete and writes the Answer bytes
 * back. Connect opens a port and starts that thread, ConnectNext moves to another port when waits
 * time out or packets keep failing, and Disconnect terminates the thread and closes the handles.
 * The port handle hCom, the pinned overlapped arrays and the receive counters are shared between
 * the caller's thread and the reading thread.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Briberen
{
    public class RS232 : IDisposable
    {
        /// <summary>
        /// Defaults are 57600 baud, 8 data bits, and Parity and StopBits of 0 (no parity and one
        /// stop bit in DCB terms). Packets are 8 bytes long and must start with 0xFF, with no tail
        /// or checksum test, and Freq is 10.
        /// </summary>
        public RS232()
        {
            m_topp.CheckCRC = false;
            m_topp.CheckHead = true;
            m_topp.CheckTail = false;
            m_topp.Head = 0xFF;
            m_topp.Tail = 0x00;

            // Freq feeds Open, which uses it for the wait time of 1000 / Freq milliseconds (10
            // gives 100 ms) and for the bad-package limit.
            m_bottomp.Length = 8;
            m_bottomp.Baudrate = 57600;
            m_bottomp.ByteSize = 8;
            m_bottomp.Freq = 10;
            m_bottomp.Parity = 0;
            m_bottomp.StopBits = 0;

            TotalPorts = 4;
            AvailablePorts = new string[TotalPorts];
            // Port names are 1-based while indexes are 0-based: i = 1 fills AvailablePorts[0] with
            // "COM1", and i = 4 fills index 3 with "COM4". Open and Port index this array.
            for (int i = 1; i <= TotalPorts; i++)
                AvailablePorts[i - 1] = "COM" + i.ToString();
        }

        /// <summary>
        /// Same setup as the default constructor, but every value is supplied by the caller. freq
        /// has to be nonzero, because Open divides 1000 by it.
        /// </summary>
        public RS232(int freq, int baudrate, byte byteSize, byte parity, byte stopBits, int length, byte head, byte tail, bool checkHead, bool checkTail, bool checkCRC)
        {
            m_topp.CheckCRC = checkCRC;
            m_topp.CheckHead = checkHead;
            m_topp.CheckTail = checkTail;
            m_topp.Head = head;
            m_topp.Tail = tail;

            m_bottomp.Length = length;
            m_bottomp.Baudrate = baudrate;
            m_bottomp.ByteSize = byteSize;
            m_bottomp.Freq = freq;
            m_bottomp.Parity = parity;
            m_bottomp.StopBits = stopBits;

            TotalPorts = 4;
            AvailablePorts = new string[TotalPorts];
            for (int i = 1; i <= TotalPorts; i++)
                AvailablePorts[i - 1] = "COM" + i.ToString();
        }

        #region Declare

        /// <summary>
        /// These are PurgeComm flag bits. ResetPort ORs all four, so pending reads and writes are
        /// aborted and both driver queues are emptied.
        /// </summary>
        const int PURGE_RXABORT = 0x2;
        const int PURGE_RXCLEAR = 0x8;
        const int PURGE_TXABORT = 0x1;
        const int PURGE_TXCLEAR = 0x4;

        /// <summary>
        /// FILE_FLAG_OVERLAPPED makes every ReadFile, WriteFile and WaitCommEvent on the handle
        /// asynchronous, which is why each of those calls is given an OVERLAPPED and may report
        /// ERROR_IO_PENDING.
        /// </summary>
        const int GENERIC_READ = unchecked((int)0x80000000);
        const int GENERIC_WRITE = 0x40000000;
        const int OPEN_EXISTING = 3;
        const int INVALID_HANDLE_VALUE = -1;
        const int IO_BUFFER_SIZE = 1024;

        const int FILE_FLAG_OVERLAPPED = 0x40000000;

        /// <summary>
        /// ERROR_IO_PENDING means an overlapped call was started and will finish later, so callers
        /// treat it as success and then wait or ask GetOverlappedResult.
        /// </summary>
        const int ERROR_IO_PENDING = 997;     //hoàn thành I/O yêu cầu gối
        const int WAIT_OBJECT_0 = 0;
        const int ERROR_IO_INCOMPLETE = 996;  //io chưa hoàn thành
        const int WAIT_TIMEOUT = 0x102;       //times out
        const int INFINITE = -1;
        const int FILE_ATTRIBUTE_NORMAL = 128;

        /// <summary>
        /// These are CheckByte results. ReadPort acts only on RX_COMPLETE (raise ERxComplete and
        /// reply) and ERR_WRONG (raise EBadFormat and switch ports); NO_ERR means keep collecting.
        /// </summary>
        const int NO_ERR = 0;
        const int ERR_NO_DATA = 1;
        const int ERR_WRONG = 2;
        const int RX_COMPLETE = 3;

        /// <summary>
        /// ERxComplete and EBadFormat are raised on the reading thread. EConnect and EOpenPort are
        /// raised on whichever thread runs Open, Disconnect or CheckByte, so UI handlers have to
        /// marshal their work to the UI thread.
        /// </summary>
        public event RxCompleteDelegate ERxComplete;
        public event TimeoutDelegate ETimeout;
        public event BadFormatDelegate EBadFormat;
        public event OpenPortDelegate EOpenPort;
        public event ConnectDelegate EConnect;

        /// <summary>
        /// ByOne chooses how ReadPort drains the input queue. True reads and checks one byte per
        /// ReadFile until none is read; false reads everything queued in one call.
        /// </summary>
        public bool ByOne
        {
            set { m_byone = value; }
            get { return m_byone; }
        }
        /// <summary>
        /// TopP holds the framing rules and BottomP the line settings. Open reads BottomP each time
        /// it runs, so a change only takes effect on the next Open.
        /// </summary>
        public Protocol TopP
        {
            set { m_topp = value; }
            get { return m_topp; }
        }
        public PortConfig BottomP
        {
            set { m_bottomp = value; }
            get { return m_bottomp; }
        }
        #endregion

        #region DataFields

        /// <summary>
        /// Mirrors the Win32 COMMTIMEOUTS structure as five 32-bit fields in the same order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        struct COMMTIMEOUTS
        {
            public int ReadIntervalTimeout;
            public int ReadTotalTimeoutMultiplier;
            public int ReadTotalTimeoutConstant;
            public int WriteTotalTimeoutMultiplier;
            public int WriteTotalTimeoutConstant;
        }
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        struct COMMCONFIG
        {
            public int dwSize;
            public short wVersion;
            public short wReserved;
            public DCB dcbx;
            public int dwProviderSubType;
            public int dwProviderOffset;
            public int dwProviderSize;
            public byte wcProviderData;
        }
        /// <summary>
        /// Mirrors the Win32 DCB. Flags packs its bitfields into one int, which stays as
        /// GetCommState returned it, because Open only overwrites baud rate, byte size, parity and
        /// stop bits.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        struct DCB
        {
            public int DCBlength;
            public int BaudRate;
            public int Flags;                // 3) Flags
            public short wReserved;           // 4) Not currently used
            public short XonLim;              // 5) Transmit XON threshold
            public short XoffLim;             // 6) Transmit XOFF threshold
            public byte ByteSize;             // 7) Number of bits/byte, 4-8
            public byte Parity;               // 8) 0-4=no,odd,even,mark,space
            public byte StopBits;             // 9) 0,1,2 = 1, 1.5, 2
            public byte XonChar;              // 10) Tx and Rx XON character
            public byte XoffChar;             // 11) Tx and Rx XOFF character
            public byte ErrorChar;            // 12) Error replacement character
            public byte EofChar;              // 13) End of Input character
            public byte EvtChar;              // 14) Received Event character
            public short wReserved2;          // 15) Fill for now.
        }
        /// <summary>
        /// ClearCommError fills this structure. ReadPort uses cbInQue, the number of bytes waiting
        /// in the driver's input queue.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct COMSTAT
        {
            public int Flags;
            public int cbInQue;
            public int cbOutQue;
        }
        /// <summary>
        /// Every member is an Int32, so hEvent carries the event handle as a 32-bit value, like
        /// every other handle in this class.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct OVERLAPPED
        {
            public Int32 Internal;
            public Int32 InternalHigh;
            public Int32 Offset;
            public Int32 OffsetHigh;
            public Int32 hEvent;
        }


        /// <summary>
        /// Win32 BOOL results come back as Int32, nonzero on success, which is why callers compare
        /// them with 0. Handles are passed and returned as Int32 as well.
        /// </summary>
        [DllImport("kernel32.dll")]
        extern static bool Beep(Int32 dwFreq, Int32 dwDuration);
        [DllImport("kernel32.dll")]
        extern static Int32 BuildCommDCB(string lpDef, ref DCB lpDCB);
        [DllImport("kernel32.dll")]
        extern static Int32 ClearCommError(Int32 hFile, ref Int32 lpErrors, ref COMSTAT comstat);
        [DllImport("kernel32.dll")]
        extern static Int32 CloseHandle(Int32 hObject);
        [DllImport("kernel32.dll")]
        extern static Int32 CreateEvent(Int32 lpEventAttributes, Int32 bManualReset, Int32 bInitialState, [MarshalAs(UnmanagedType.LPStr)]string lpName);
        [DllImport("kernel32.dll")]
        extern static Int32 CreateFile([MarshalAs(UnmanagedType.LPStr)]string lpFileName, Int32 dwDesiredAccess, Int32 dwShareMode, Int32 lpSecurityAttributes, Int32 dwCreationDisposition, Int32 dwFlagsAndAttributes, Int32 hTemplateFile);
        [DllImport("kernel32.dll")]
        extern static Int32 CreateThread(Int32 lpThreadAttributes, Int32 dwStackSize, [MarshalAs(UnmanagedType.FunctionPtr)]Delegate lpStartAddress, Int32 lpParameter, Int32 dwCreationFlags, Int32 lpThreadId);
        [DllImport("kernel32.dll")]
        extern static bool EscapeCommFunction(Int32 hFile, Int64 ifunc);
        [DllImport("kernel32.dll")]
        extern static Int32 FormatMessage(Int32 dwFlags, Int32 lpSource, Int32 dwMessageId, Int32 dwLanguageId, [MarshalAs(UnmanagedType.LPStr)]string lpBuffer, Int32 nSize, Int32 Arguments);
        [DllImport("kernel32.dll")]
        extern static Int32 FormatMessageA( Int32 dwFlags, Int32 lpSource, Int32 dwMessageId, Int32 dwLanguageId, System.Text.StringBuilder lpBuffer, Int32 nSize, Int32 Arguments );

        [DllImport("kernel32.dll")]
        public static extern bool GetCommModemStatus(Int32 hFile, ref Int32 lpModemStatus);
        [DllImport("kernel32.dll")]
        extern static Int32 GetCommState(Int32 hCommDev, ref DCB lpDCB);
        [DllImport("kernel32.dll")]
        extern static Int32 GetCommTimeouts(Int32 hFile, ref COMMTIMEOUTS lpCommTimeouts);
        [DllImport("kernel32.dll")]
        static extern Int32 GetLastError();
        [DllImport("kernel32.dll")]
        extern static Int32 GetOverlappedResult(Int32 hFile, ref OVERLAPPED lpOverlapped, ref Int32 lpNumberOfBytesTransferred, Int32 bWait);
        [DllImport("kernel32.dll")]
        extern static Int32 PurgeComm(Int32 hFile, Int32 dwFlags);
        /// <summary>
        /// Each of ReadFile and WriteFile has two overloads: one takes ref OVERLAPPED for
        /// asynchronous use, and the other takes an Int32 so a null pointer can be passed.
        /// </summary>
        [DllImport("kernel32.dll")]
        extern static Int32 ReadFile(Int32 hFile, byte[] Buffer, Int32 nNumberOfBytesToRead, ref Int32 lpNumberOfBytesRead, ref OVERLAPPED lpOverlapped);
        [DllImport("kernel32.dll")]
        extern static Int32 ReadFile(Int32 hFile, byte[] Buffer, Int32 nNumberOfBytesToRead, ref Int32 lpNumberOfBytesRead, Int32 lpOverlapped);
        [DllImport("kernel32.dll")]
        extern static Int32 ResetEvent(Int32 hEvent);
        [DllImport("kernel32.dll")]
        extern static Int32 SetCommTimeouts(Int32 hFile, ref COMMTIMEOUTS lpCommTimeouts);
        [DllImport("kernel32.dll")]
        extern static Int32 SetCommState(Int32 hCommDev, ref DCB lpDCB);
        [DllImport("kernel32.dll")]
        extern static Int32 SetEvent(Int32 hEvent);
        [DllImport("kernel32.dll")]
        extern static Int32 SetupComm(Int32 hFile, Int32 dwInQueue, Int32 dwOutQueue);
        [DllImport("kernel32.dll")]
        extern static Int32 SetCommMask(Int32 hFile, Int32 lpEvtMask);
        [DllImport("kernel32.dll")]
        extern static Int32 SetThreadPriority(Int32 hThread, Int32 nPriority);
        [DllImport("kernel32.dll")]
        extern static void Sleep(UInt64 period);
        [DllImport("kernel32.dll")]
        extern static Int32 TerminateThread(Int32 hThread, Int32 dwExitCode);
        [DllImport("kernel32.dll")]
        extern static Int32 WaitCommEvent(Int32 hFile, ref Int32 Mask, ref OVERLAPPED lpOverlap);
        [DllImport("kernel32.dll")]
        extern static Int32 WaitForSingleObject(Int32 hHandle, Int32 dwMilliseconds);
        [DllImport("kernel32.dll")]
        extern static Int32 WriteFile(Int32 hFile, byte[] Buffer, Int32 nNumberOfBytesToWrite, ref Int32 lpNumberOfBytesWritten, ref OVERLAPPED lpOverlapped);
        [DllImport("kernel32.dll")]
        extern static Int32 WriteFile(Int32 hFile, byte[] Buffer, Int32 nNumberOfBytesToWrite, ref Int32 lpNumberOfBytesWritten, Int32 lpOverlapped);

        /// <summary>
        /// -1 equals INVALID_HANDLE_VALUE and means no port is open. Opened, Disconnect and the
        /// failure path in Open all rely on that value.
        /// </summary>
        int hCom = -1;

        /// <summary>
        /// Port is the name from AvailablePorts, or "" when none is open. The RxBuf handed to
        /// ERxComplete is the live buffer that CheckByte keeps overwriting, so a handler that keeps
        /// the data past its own return has to copy it.
        /// </summary>
        public delegate void RxCompleteDelegate(RS232 sender, string Port, byte[] RxBuf);
        public delegate void TimeoutDelegate(RS232 sender, string Port);
        public delegate void BadFormatDelegate(RS232 sender, string Port);
        public delegate void OpenPortDelegate(RS232 sender, string Port);
        public delegate void ConnectDelegate(RS232 sender, string Port, bool State);

        [Flags]
        public enum ModemStatusBits
        {
            ClearToSendOn = 0x0010,
            DataSetReadyOn = 0x0020,
            RingIndicatorOn = 0x0040,
            CarrierDetect = 0x0080
        }
        public enum Mode
        {
            NonOverlapped = 0,
            Overlapped
        }
        private enum Lines
        {
            SetRts = 3,
            ClearRts,

            SetDtr,
            ClearDtr,

            ResetDev,

            SetBreak,
            ClearBreak,
        }
        private enum PurgeBuffers : int
        {
            RXAbort = 0x0002,
            RXClear = 0x0008,
            TxAbort = 0x0001,
            TxClear = 0x0004
        }
        [Flags]
        public enum EventMasks
        {
            RxChar = 0x0001,
            RXFlag = 0x0002,
            TxBufferEmpty = 0x0004,
            ClearToSend = 0x0008,
            DataSetReady = 0x0010,
            ReceiveLine = 0x0020,
            Break = 0x0040,
            StatusError = 0x0080,
            Ring = 0x0100
        }
        public enum DataParity
        {
            None = 0,
            Odd = 1,
            Even = 2,
            Mark = 3
        }
        public enum DataStopBit
        {
            One = 0,
            One5,
            Two
        }
        /// <summary>
        /// These are the event bits for SetCommMask and WaitCommEvent. Open subscribes to EV_RXCHAR
        /// and EV_ERR, and ReadPort reads data only when EV_RXCHAR is set in the returned mask.
        /// </summary>
        const int EV_RXCHAR = 0x0001;  /* Any Character received */
        const int EV_RXFLAG = 0x0002;  /* Received certain character */
        const int EV_TXEMPTY = 0x0004;  /* Transmitt Queue Empty */
        const int EV_CTS = 0x0008;  /* CTS changed state */
        const int EV_DSR = 0x0010;  /* DSR changed state */
        const int EV_RLSD = 0x0020;  /* RLSD changed state */
        const int EV_BREAK = 0x0040;  /* BREAK received */
        const int EV_ERR = 0x0080;  /* Line status error occurred */
        const int EV_RING = 0x0100;  /* Ring signal detected */
        const int EV_PERR = 0x0200;  /* Printer error occured */
        const int EV_RX80FULL = 0x0400;  /* Receive buffer is 80 percent full */
        const int EV_EVENT1 = 0x0800;  /* Provider specific event 1 */
        const int EV_EVENT2 = 0x1000;  /* Provider specific event 2 */
        public enum Baudrate
        {
            CBR_110 = 110,
            CBR_300 = 300,
            CBR_600 = 600,
            CBR_1200 = 1200,
            CBR_2400 = 2400,
            CBR_4800 = 4800,
            CBR_9600 = 9600,
            CBR_14400 = 14400,
            CBR_19200 = 19200,
            CBR_38400 = 38400,
            CBR_56000 = 56000,
            CBR_57600 = 57600,
            CBR_115200 = 115200,
            CBR_128000 = 128000,
            CBR_256000 = 256000
        }

        /// <summary>
        /// Index into AvailablePorts of the port Open last set up successfully, or -1 before that.
        /// ConnectNext starts its search at the next index.
        /// </summary>
        private int CurrentPort = -1;
        private bool ResumeReading = true;
        private DCB dcb;
        private COMMTIMEOUTS Timeouts;
        public struct PortConfig
        {
            public int Freq;
            public int Baudrate;
            public byte ByteSize;
            public byte Parity;
            public byte StopBits;
            public int Length;
        }

        public struct Protocol
        {
            public byte Head;
            public byte Tail;
            public bool CheckHead;
            public bool CheckTail;
            public bool CheckCRC;
        }
        private bool m_byone = true;
        private Protocol m_topp;
        private PortConfig m_bottomp;
        private OVERLAPPED[] ovr = new OVERLAPPED[1];
        /// <summary>
        /// ovr2 is used only by SendPackage. ovr is shared by WaitCommEvent, ReadFile and WriteFile
        /// on the reading thread. Both stay pinned from Connect to Disconnect, since the driver
        /// writes to them after a pending call has returned.
        /// </summary>
        private OVERLAPPED[] ovr2 = new OVERLAPPED[1];            // secondary thread
        /// <summary>
        /// The pins are allocated once in Connect and freed in Disconnect. IsAllocated guards both
        /// places, so a second Connect does not pin the arrays twice.
        /// </summary>
        private GCHandle ovrPin, ovr2Pin;
        private COMSTAT CommStat;
        /// <summary>
        /// Answer holds the bytes written back after every complete packet; null or empty sends
        /// nothing. The reading thread reads this reference each time, so assigning a new array
        /// takes effect from the next packet.
        /// </summary>
        private byte[] m_answer;
        private byte[] TxBuf;
        private byte[] RxBuf;
        /// <summary>
        /// Write position in RxBuf. CheckByte advances it, and ReadPort zeroes it on every wait
        /// timeout, so a packet interrupted by a pause starts over from its first byte.
        /// </summary>
        private int idx_rx;

        public byte[] Answer
        {
            get { return m_answer; }
            set { m_answer = value; }
        }
        private string[] AvailablePorts;
        private int TotalPorts;
        /// <summary>
        /// MaxByteTimeout is the length of one wait in milliseconds. TotalTimeout sums consecutive
        /// empty waits, and when it reaches MaxTotalTimeout ReadPort switches ports. Open sets all
        /// three.
        /// </summary>
        private int MaxByteTimeout;
        private int MaxTotalTimeout;
        private int TotalTimeout;

        private int MaxWrongByte;    // Số byte sai tối đa
        private int WrongByteCount;  // Số byte sai hiện tại
        private int MaxWrongPackage; // Số gói tin sai tối đa
        private int WrongPackageCount;// Số gói tin sai hiện tại

        //================================================
        // Threads
        //================================================
        private bool Connected = false;
        /// <summary>
        /// Native thread handle from CreateThread, or 0 when no reading thread runs. Disconnect
        /// uses it to stop the thread.
        /// </summary>
        private int hThread = 0;
        delegate void ThreadProc();
        /// <summary>
        /// The delegate is stored in a field so it stays reachable, and is not collected, while the
        /// native thread runs on the function pointer made from it.
        /// </summary>
        ThreadProc readPortProc;
        //================================================

        public string Port
        {
            get
            {
                if (CurrentPort >= 0 && CurrentPort < TotalPorts)
                    return AvailablePorts[CurrentPort];
                else
                    return "";
            }
        }

        /// <summary>
        /// True only after the first valid packet since the last Open, not merely while a port is
        /// open. Open and Disconnect set it back to false.
        /// </summary>
        public bool IsConnect
        {
            get { return Connected; }
        }
        #endregion

        #region Auxilary Functions
        /// <summary>
        /// Does nothing when no port is open.
        /// </summary>
        private void ResetPort()
        {
            if (Opened)
                PurgeComm(hCom, PURGE_RXABORT | PURGE_TXABORT | PURGE_RXCLEAR | PURGE_TXCLEAR);
        }

        private bool Opened
        {
            get { return !(hCom == -1); }
        }
        #endregion

        #region Open and Setup Serial Port
        /// <summary>
        /// Open a serial port and set it up - baudrate : 57600 , Bytesize : 8 , Parity : NOPARITY , Stopbits : 1 - 
        /// </summary>
        /// <param name="p">Port index, start from 0</param>
        private int Open(int p)
        {
            // Each setup step runs only if the previous one succeeded, and a port whose setup failed
            // is closed again. The return value is 0 on every path, so callers test Opened instead.
            int errorflag = 0;
            // An index outside 0..TotalPorts-1 skips setup entirely, leaves hCom as it was and
            // falls through to ResetPort.
            if (p >= 0 && p < TotalPorts)
            {
                try
                {
                    // Share mode 0 asks for exclusive access. A port that is already in use, or
                    // absent, yields -1 here, and Connect then tries the next index.
                    hCom = CreateFile(AvailablePorts[p], (GENERIC_READ | GENERIC_WRITE), 0, 0, OPEN_EXISTING, FILE_FLAG_OVERLAPPED | FILE_ATTRIBUTE_NORMAL, 0);
                    if (hCom == -1)
                        errorflag += 1;
                    else
                        if (GetCommState(hCom, ref dcb) == 0)
                            errorflag += 1;
                        else
                        {
                            // Only these four DCB fields are replaced; the rest keep the driver's
                            // current values.
                            dcb.BaudRate = BottomP.Baudrate;
                            dcb.ByteSize = BottomP.ByteSize;
                            dcb.Parity = BottomP.Parity;
                            dcb.StopBits = BottomP.StopBits;
                            if (SetCommState(hCom, ref dcb) == 0)
                                errorflag += 1;
                            else
                            {
                                GetCommTimeouts(hCom, ref Timeouts);
                                // A read interval of -1 with a zero multiplier and zero constant
                                // makes ReadFile return at once with whatever bytes are queued,
                                // even none. ReadPort therefore waits for EV_RXCHAR before
                                // reading.
                                Timeouts.ReadIntervalTimeout = -1; // INTERVAL TIMEOUT : Maximum time between read chars
                                Timeouts.ReadTotalTimeoutMultiplier = 0;
                                Timeouts.ReadTotalTimeoutConstant = 0;   // TOTAL TIMEOUT : used to calculate total time - out period for read operations

                                Timeouts.WriteTotalTimeoutConstant = 0;
                                Timeouts.WriteTotalTimeoutMultiplier = 0; // Write timeout = wMult + Const
                                if (SetCommTimeouts(hCom, ref Timeouts) == 0)
                                    errorflag += 1;
                                else
                                    if (SetupComm(hCom, EV_PERR, EV_PERR) == 0)   // Set up the device driver’s input and output (I/O) buffer source
                                        errorflag += 1;

                                // RxBuf is reallocated whenever setup reaches this point, so a
                                // changed BottomP.Length takes effect and bytes from the previous
                                // port are dropped.
                                RxBuf = new byte[BottomP.Length];           // Khởi tạo bộ đệm có kích thước bằng với độ dài một gói tin
                                SetCommMask(hCom, EV_ERR | EV_RXCHAR);      // Gửi mặt nạ sự kiện đến driver

                                // The event of the previous port is closed before ovr[0] is
                                // replaced. New structs are written into the same arrays, so the
                                // addresses pinned by Connect stay valid.
                                CloseHandle(ovr[0].hEvent);
                                ovr[0] = new OVERLAPPED();
                                ovr2[0] = new OVERLAPPED();
                                // The event is manual-reset and starts unsignaled. It stays
                                // signaled after an overlapped call completes until ResetEvent is
                                // called, which is why ReadPort resets it after each completed
                                // wait, read and write.
                                ovr[0].hEvent = CreateEvent(0, 1, 0, "");     // Tạo đối tượng sự kiện (đối với OVERLAPPED)

                                // For example, Freq 10 gives waits of 100 ms. Doubling gives 200
                                // ms, which the floor raises to 1000 ms, so ten empty waits in a
                                // row trigger ConnectNext.
                                MaxByteTimeout = 1000 / BottomP.Freq;      // Khoảng thời gian tối thiểu để lấy được một byte đơn
                                MaxTotalTimeout = MaxByteTimeout * 2;      // Khoảng thời gian tối thiểu để lấy được một gói, chưa biết
                                if (MaxTotalTimeout < 1000)
                                    MaxTotalTimeout = 1000;

                                TotalTimeout = 0;                          // Khoảng thời gian mà hàm ReadFile đã bị treo
                                // For example, Length 8 and Freq 10 make CheckByte report
                                // ERR_WRONG after 8 consecutive bad head bytes or after 10 bad
                                // tails in a row.
                                MaxWrongByte = BottomP.Length;             // Gán số byte sai tối đa bằng số byte của gói tin
                                WrongByteCount = 0;                        // Reset số byte sai liên tiếp 
                                MaxWrongPackage = BottomP.Freq;            // gói tin sai tối đa bằng tần số lấy mẫu
                                WrongPackageCount = 0;                     // Reset số gói tin sai liên tiếp

                                // Every Open, including those made by ConnectNext on the reading
                                // thread, raises EConnect with false and then EOpenPort.
                                Connected = false;
                                if (EConnect != null)
                                    EConnect.Invoke(this, this.Port, Connected);

                                if (EOpenPort != null)
                                    this.EOpenPort.Invoke(this, Port);
                            }
                        }
                    // A failed step closes the handle and puts hCom back to -1, so Opened reports
                    // false to Connect and ConnectNext.
                    if (errorflag != 0)
                    {
                        CloseHandle(hCom);
                        hCom = -1;
                        return 0;
                    }
                }
                catch (Exception)
                {
                    return 0;
                }
                // CurrentPort changes only on the success path, so after a failed Open it still
                // names the previous port.
                CurrentPort = p;
            }
            ResetPort();
            return 0;
        }

        /// <summary>
        /// Pins the overlapped arrays before any port is opened, because the driver writes to them
        /// by address. It then tries indexes 0 to 3 in order. It returns 1 once a port opens, with
        /// the reading thread started, or 0 if none opens.
        /// </summary>
        public int Connect()
        {
            if (!ovrPin.IsAllocated)
            {
                ovrPin = GCHandle.Alloc(ovr, GCHandleType.Pinned);
                ovr2Pin = GCHandle.Alloc(ovr2, GCHandleType.Pinned);
            }
            for (int i = 0; i < this.TotalPorts; i++)
            {
                Open(i);
                if (Opened)
                {
                    CreateThreads();
                    return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Closes the current port and tries the indexes after it, then wraps around from 0 up to
        /// and including the current one. For example, with CurrentPort 2 it tries 3, 0, 1, 2. It
        /// returns 0 on the first success and 1 if none opens.
        /// </summary>
        private int ConnectNext()
        {
            CloseHandle(hCom);
            hCom = -1;
            for (int i = this.CurrentPort + 1; i < this.TotalPorts; i++)
            {
                Open(i);
                if (Opened == true)
                    return 0;
            }
            for (int i = 0; i <= this.CurrentPort; i++)
            {
                Open(i);
                if (Opened == true)
                    return 0;
            }
            return 1;
        }

        /// <summary>
        /// The thread is terminated first, so it no longer touches hCom or ovr when those handles
        /// close and the pins are freed. EConnect fires with false on every call, even when nothing
        /// was open.
        /// </summary>
        public void Disconnect()
        {
            if (hThread != 0)
            {
                TerminateThread(hThread, 0);
                CloseHandle(hThread);
                hThread = 0;
            }
            if (hCom != -1)
            {
                CloseHandle(hCom);
                hCom = -1;
            }

            CloseHandle(ovr[0].hEvent);
            ovr[0].hEvent = -1;
            if (ovrPin.IsAllocated)
            {
                ovrPin.Free();
                ovr2Pin.Free();
            }
            Connected = false;

            if (EConnect != null)
                EConnect.Invoke(this, this.Port, Connected);
        }
        #endregion

        #region Checksum and Sending

        /// <summary>
        /// Returns the two's complement of the low byte of the sum. For example, {0x10, 0x20} sums
        /// to 0x30, ~0x30 + 1 is -0x30, and masking gives 0xD0; 0x30 + 0xD0 = 0x100, whose low byte
        /// is 0.
        /// </summary>
        public static byte CalcCRC(byte[] buf)
        {
            int checksum = 0;
            for (int i = 0; i < buf.Length; i++)
                checksum += buf[i];
            return (byte)((~checksum + 1) & 0xFF);
        }

        /// <summary>
        /// Sums every byte, including the checksum byte, and keeps the low byte. A buffer ending
        /// with the CalcCRC of its other bytes gives 0 and passes, as with {0x10, 0x20, 0xD0}.
        /// </summary>
        private bool CheckCRC(byte[] buf)
        {
            int r = 0;
            for (int i = 0; i < buf.Length; i++)
                r += buf[i];
            r &= 0xFF;
            return r == 0;
        }

        /// <summary>
        /// Uses ovr2 so it does not disturb the ovr structure used by the reading thread. It
        /// returns 1 when the write finished or is pending, without waiting for it to complete, and
        /// 0 for an empty buffer or any other failure.
        /// </summary>
        public int SendPackage(byte[] buffer)
        {
            int NumBytesWritten = 0;
            if (buffer.Length > 0)
            {
                bool b = (WriteFile(hCom, buffer, buffer.Length, ref NumBytesWritten, ref ovr2[0]) != 0);
                if (b == true || GetLastError() == ERROR_IO_PENDING)
                {
                    return 1;
                }
            }
            return 0;
        }
        #endregion

        #region Thread Working

        /// <summary>
        /// Starts ReadPort on a native thread with priority 15, the Win32 time-critical level, so
        /// serial events are served ahead of the UI.
        /// </summary>
        private void CreateThreads()
        {
            readPortProc = ReadPort;
            this.hThread = CreateThread(0, 0, readPortProc, 0, 0, 0);
            SetThreadPriority(hThread, 15);
        }

        /// <summary>
        /// start is true while a WaitCommEvent is pending on ovr. EventMask receives the event mask
        /// once that wait completes.
        /// </summary>
        private void ReadPort()
        {
            int Errors = 0;
            Int32 NumBytesRead = 0;
            Int32 NumBytesWritten = 0;
            Int32 result = 0;
            bool flag = false;
            bool start = false;
            int EventMask = 0;
            byte[] tmp;
            tmp = new byte[1];

            // Clears any leftover signal before the first wait, so the first WaitForSingleObject
            // does not return at once.
            ResetEvent(ovr[0].hEvent);

            while (this.ResumeReading)
            {
                if (start == false)
                {
                    // A pending wait sets start. So does a closed port (!Opened): the loop then
                    // takes the timeout path and, once MaxTotalTimeout is reached, ConnectNext.
                    flag = (WaitCommEvent(hCom, ref EventMask, ref ovr[0]) != 0);
                    if (flag == false && (GetLastError() == ERROR_IO_PENDING || !Opened))
                        start = true;
                }

                if (start == true)
                {
                    // Each wait lasts at most MaxByteTimeout. On a timeout the WaitCommEvent stays
                    // pending and only TotalTimeout grows, until the limit switches ports and
                    // start = false arms a fresh wait on the new handle.
                    result = WaitForSingleObject(ovr[0].hEvent, MaxByteTimeout);
                    if (result == WAIT_OBJECT_0)
                    {
                        TotalTimeout = 0;
                        ResetEvent(ovr[0].hEvent);
                        flag = true;
                    }
                    else
                        if (result == WAIT_TIMEOUT)
                        {
                            TotalTimeout += MaxByteTimeout;
                            if (TotalTimeout >= MaxTotalTimeout)
                            {
                                this.ConnectNext();
                                start = false;
                            }
                            // Any partial packet is discarded whenever a wait passes without an
                            // event.
                            idx_rx = 0;
                            continue;
                        }
                }
                // flag is true either because WaitCommEvent completed at once or because its event
                // was signaled.
                if (flag == true)
                {
                    start = false;
                    if ((EventMask & EV_RXCHAR) != 0)
                    {
                        if (ByOne == true)
                        {
                            // Repeats until a pass reads nothing, which happens when the queue is
                            // empty or ClearCommError reports errors.
                            do
                            {
                                ClearCommError(hCom, ref Errors, ref CommStat);
                                int cbInQue = CommStat.cbInQue;
                                NumBytesRead = 0;
                                if (Errors == 0 && cbInQue > 0)
                                {
                                    flag = !(ReadFile(hCom, tmp, 1, ref NumBytesRead, ref ovr[0]) == 0);
                                    if (flag == false)
                                        if (GetLastError() == ERROR_IO_PENDING)
                                            flag = !(GetOverlappedResult(hCom, ref ovr[0], ref NumBytesRead, 1) == 0);

                                    if (flag == true)
                                    {
                                        ResetEvent(ovr[0].hEvent);
                                        if (NumBytesRead > 0)
                                        {
                                            result = CheckByte(tmp[0]);
                                            if (result == RX_COMPLETE)
                                            {
                                                // The handler runs synchronously on this thread, so
                                                // the reply below goes out only after it returns.
                                                if (ERxComplete != null)
                                                    ERxComplete(this, Port, RxBuf);

                                                if (Answer != null && Answer.Length != 0)
                                                {
                                                    // The reply reuses ovr, and GetOverlappedResult with
                                                    // wait = 1 blocks until the whole Answer has been
                                                    // written before reading resumes.
                                                    flag = !(WriteFile(hCom, Answer, Answer.Length, ref NumBytesWritten, ref ovr[0]) == 0);
                                                    if (flag == false && GetLastError() == ERROR_IO_PENDING)
                                                    {
                                                        flag = !(GetOverlappedResult(hCom, ref ovr[0], ref NumBytesWritten, 1) == 0);
                                                        if (flag == true)
                                                            ResetEvent(ovr[0].hEvent);
                                                    }
                                                }
                                            }
                                            else
                                                if (result == ERR_WRONG)
                                                {
                                                    if (EBadFormat != null)
                                                        EBadFormat(this, Port);
                                                    // After too many bad bytes or packets the link moves
                                                    // to another port. Resetting start makes the next
                                                    // pass arm WaitCommEvent on the new handle.
                                                    this.ConnectNext();
                                                    start = false;
                                                }
                                        }
                                    }
                                }
                            }
                            while (NumBytesRead > 0);
                        }
                        else
                        {
                            ClearCommError(hCom, ref Errors, ref CommStat);
                            if (Errors == 0 && CommStat.cbInQue > 0)
                            {
                                // The buffer is sized to the queue length reported just before the
                                // read, and every byte in it is passed through CheckByte in order.
                                tmp = new byte[CommStat.cbInQue];
                                flag = !(ReadFile(hCom, tmp, CommStat.cbInQue, ref NumBytesRead, ref ovr[0]) == 0);
                                if (flag == false)
                                    if (GetLastError() == ERROR_IO_PENDING)
                                        flag = !(GetOverlappedResult(hCom, ref ovr[0], ref NumBytesRead, 1) == 0);
                                if (flag == true)
                                {
                                    ResetEvent(ovr[0].hEvent);
                                    for (int i = 0; i < tmp.Length; i++)
                                    {
                                        result = this.CheckByte(tmp[i]);
                                        if (result == RX_COMPLETE)
                                        {
                                            if (ERxComplete != null)
                                                ERxComplete(this, Port, RxBuf);

                                            if (Answer != null && Answer.Length != 0)
                                            {
                                                flag = !(WriteFile(hCom, Answer, Answer.Length, ref NumBytesWritten, ref ovr[0]) == 0);
                                                if (flag == false && GetLastError() == ERROR_IO_PENDING)
                                                {
                                                    flag = !(GetOverlappedResult(hCom, ref ovr[0], ref NumBytesWritten, 1) == 0);
                                                    if (flag == true)
                                                        ResetEvent(ovr[0].hEvent);
                                                }
                                            }
                                        }
                                        else
                                            if (result == ERR_WRONG)
                                            {
                                                if (EBadFormat != null)
                                                    EBadFormat(this, Port);
                                                this.ConnectNext();
                                                start = false;
                                            }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Processing
        /// <summary>
        /// Stores b and checks the framing. For example, with Length 8 and head 0xFF required, a
        /// first byte 0x12 resets idx_rx to 0 and counts a wrong byte. After 0xFF and seven more
        /// bytes, idx_rx reaches 8 and the packet is checked as a whole.
        /// </summary>
        private int CheckByte(byte b)
        {
            // Wraps the write position, so a packet left at full length by a tail failure restarts
            // at index 0.
            if (idx_rx >= RxBuf.Length) idx_rx = 0;
            RxBuf[idx_rx++] = b;
            if (idx_rx == 1)
                if (TopP.CheckHead == true)
                    if (b != TopP.Head)
                    {
                        idx_rx = 0;
                        if (++WrongByteCount >= MaxWrongByte)
                        {
                            return ERR_WRONG;
                        }
                        else return NO_ERR;
                    }
            // Nếu không lỗi Header
            WrongByteCount = 0;

            if (idx_rx == BottomP.Length)
            {
                // A bad tail counts a wrong package but leaves idx_rx at Length, so the next byte
                // wraps to index 0 at the top.
                if (TopP.CheckTail == true && b != TopP.Tail)
                {
                    if (++WrongPackageCount >= MaxWrongPackage)
                    {
                        return ERR_WRONG;
                    }
                    else return NO_ERR;
                }

                // A failed checksum drops the packet but does not count toward MaxWrongPackage, so
                // checksum errors alone never return ERR_WRONG.
                if (TopP.CheckCRC == true)
                {
                    if (CheckCRC(RxBuf) == false)
                    {
                        idx_rx = 0;
                    }
                    else
                    {
                        //Nhận được gói tin đúng, kết thúc đếm
                        WrongPackageCount = 0;
                        // The first valid packet after Open sets Connected and raises EConnect
                        // with true on the reading thread.
                        if (Connected == false)
                        {
                            Connected = true;
                            if (EConnect != null)
                                EConnect.Invoke(this, this.Port, Connected);
                        }
                        return RX_COMPLETE;
                    }
                }
                else
                {
                    //Nhận được gói tin đúng, kết thúc đếm
                    WrongPackageCount = 0;
                    if (Connected == false)
                    {
                        Connected = true;
                        if (EConnect != null)
                            EConnect.Invoke(this, this.Port, Connected);
                    }
                    return RX_COMPLETE;
                }
            }
            return NO_ERR;
        }
        #endregion

        #region Destructor
        /// <summary>
        /// Dispose only calls Disconnect, so the thread, the port and the event handles are
        /// released and the pins freed in the same order.
        /// </summary>
        public void Dispose()
        {
            Disconnect();
        }
        #endregion
    }
}
