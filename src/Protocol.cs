/*
 * Defines a fixed 8-byte serial protocol: command and key codes, state values, host and device
 * ids, and two byte-packed frame structs. To send, BuildTxPkg fills a TFromHost, serialises it
 * with ConvertTx2Arr, computes the CRC over those bytes and serialises again with the CRC in
 * place; ConvertArr2Rx turns received bytes into a TToHost. The static counters are mutable and
 * shared by every caller. The string helpers map unit and cell-type codes to labels and pick
 * decimal places from a scale.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.IO.Ports;

namespace Briberen
{
    /*** PROTOCOL ***/
    class Protocol
    {
        /***************** CONSTANTS *******************/
        public const int Freq = 10;
        /// <summary>
        /// Both frame structs marshal to exactly these 8 bytes, and the conversion helpers need
        /// buffers at least this long.
        /// </summary>
        public const int TxLen = 8;
        public const int RxLen = 8;
        public const int MaxForDisconnect = 20;
        
        // CMD IN
        public const byte NO_CMD        = 0;
        public const byte GET_VALUE     = 1;
        public const byte GET_MAX       = 2;
        public const byte GET_BASE      = 3;
        public const byte GET_LIN_STATE = 4;
        public const byte GET_TIME      = 5;
        public const byte GET_0_STATE   = 6;
        public const byte GET_FILTER    = 60;
        public const byte GET_LIGHT     = 61;
        public const byte SET_FILTER    = 62;
        public const byte SET_LIGHT     = 63;
       
        public const int ZERO_STATE_DIS = 0;
        public const int ZERO_STATE_EN = 1;

        public const int LIN_STATE_DIS = 0;
        public const int LIN_STATE_UP = 1;
        public const int LIN_STATE_DN = 2;

        public const int LIGHT_STATE_OFF = 0;
        public const int LIGHT_STATE_1M = 1;
        public const int LIGHT_STATE_2M = 2;
        public const int LIGHT_STATE_ALWAYS = 3;

        public const byte GET_CELL_C    = 10;
        public const byte GET_CELL_N    = 11;
        public const byte SET_CELL      = 12;
        public const byte GET_CELL      = 13;
        public const byte SET_CELL_N    = 14;

        public const byte CELL_UNIT_N   = 0;
        public const byte CELL_UNIT_KN  = 1;
        public const byte CELL_UNIT_KG  = 2;
        public const byte CELL_UNIT_T   = 3;

        public const byte GET_LIN_CNT   = 20;
        public const byte GET_LIN       = 21;
        public const byte SET_LIN       = 22;

        public const byte GET_RELE1     = 30;
        public const byte SET_RELE1     = 31;
        public const byte GET_RELE2     = 32;
        public const byte SET_RELE2     = 33;

        public const byte GET_SER_NUM   = 40;
        public const byte GET_FIRMWARE  = 41;

        /// <summary>
        /// SET_KEY is a command code; the KEY_* values are separate codes, and KEY_NOKEY (0) is
        /// DeviceState's default KeyCode.
        /// </summary>
        public const byte SET_KEY       = 50;
        public const byte KEY_NOKEY     = 0;
        public const byte KEY_MODE      = 1;
        public const byte KEY_ESC       = 2;
        public const byte KEY_MAX       = 3;
        public const byte KEY_NULL      = 4;
        public const byte KEY_MENU      = 5;
        public const byte KEY_RELAY     = 6;
        public const byte KEY_UNITS     = 7;
        public const byte KEY_LINUP     = 8;
        public const byte KEY_LINDN     = 9;

        /// <summary>
        /// BuildTxPkg stamps HOST_ID into the Id byte of every outgoing frame.
        /// </summary>
        public const byte HOST_ID       = 99;
        public const byte DEV_ID        = 100;

        /// <summary>
        /// Mutable static shared across the program, starting at MaxForDisconnect (20).
        /// </summary>
        public static int DisconnectCounter = MaxForDisconnect;

        public const int BASE           = 419430;
        public const byte CELL_TYPE_P   = 112;
        public const byte CELL_TYPE_C   = 99;

        public static int Time0         = 0;
        public static int GetTimeCounter = 6000;
        public static int GetDataCounter = 5;
        /*********************************************/
        
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TFromHost
        {
            /// <summary>
            /// Sequential with Pack = 1 means no padding: Id at byte 0, Cmd 1, Param4 2–5 in native
            /// byte order, Param1 6, Crc 7, 8 bytes in all.
            /// </summary>
            public byte Id;
            public byte Cmd;
            public int Param4;
            public byte Param1;
            public byte Crc;
        }
        [StructLayout(LayoutKind.Explicit, Pack = 1)]
        public struct TToHost
        {
            [FieldOffset(0)] public byte Id;
            [FieldOffset(1)] public byte Cmd;
            [FieldOffset(2)] public int Param4;

            /// <summary>
            /// Counter and Param1 share offset 6 and so are the same byte; reading either returns
            /// what the frame carried there.
            /// </summary>
            [FieldOffset(6)] public byte Counter; 
            [FieldOffset(6)] public byte Param1;

            [FieldOffset(7)] public byte Crc;
        } 
           
        /// <summary>
        /// Unknown unit codes give an empty string rather than an exception.
        /// </summary>
        public static string UnitToStr(int Unit)
        {
            switch (Unit)
            {
                case Protocol.CELL_UNIT_N: return "Н";
                case Protocol.CELL_UNIT_KN: return "кН";
                case Protocol.CELL_UNIT_KG: return "кг";
                case Protocol.CELL_UNIT_T: return "т";
                default: return "";
            }
        }
        /// <summary>
        /// Only CELL_TYPE_C and CELL_TYPE_P are recognised; any other value yields an empty string.
        /// </summary>
        public static string TypeToStrShort(int Type)
        {
            switch (Type)
            {
                case Protocol.CELL_TYPE_C: return "c";
                case Protocol.CELL_TYPE_P: return "p";
                default: return "";
            }
        }
        public static string TypeToStrLong(int Type)
        {
            switch (Type)
            {
                case Protocol.CELL_TYPE_C: return "->C<-";
                case Protocol.CELL_TYPE_P: return "<-P->";
                default: return "";
            }
        }
        /// <summary>
        /// Picks fewer decimals as the scale grows: Scale 1000 gives "f1", 5 gives "f4", and
        /// anything below 1, including 0 or negative, gives "f5".
        /// </summary>
        public static string GetFormat(float Scale)
        {
            if (Scale >= 1000) return "f1";
            if (Scale >= 100) return "f2";
            if (Scale >= 10) return "f3";
            if (Scale >= 1) return "f4";
            return "f5";
        }
        /// <summary>
        /// Same thresholds as GetFormat but one decimal place fewer, e.g. Scale 1000 gives "f0".
        /// </summary>
        public static string GetFormat2(float Scale)
        {
            if (Scale >= 1000) return "f0";
            if (Scale >= 100) return "f1";
            if (Scale >= 10) return "f2";
            if (Scale >= 1) return "f3";
            return "f4";
        }

        public static void ConvertArr2Rx(ref byte[] arr, ref TToHost rx)
        {		
            // Pinning stops the garbage collector moving arr while PtrToStructure reads from its
            // address; arr needs at least 8 bytes or the read runs past its end.
            GCHandle handle = GCHandle.Alloc(arr, GCHandleType.Pinned);
            try
            {
                IntPtr ptr = handle.AddrOfPinnedObject();
                rx = ((TToHost)Marshal.PtrToStructure(ptr , typeof(TToHost)));
            }
            finally
            {
                handle.Free();
            }
        }
        public static void ConvertTx2Arr(ref TFromHost tx, ref byte[] arr)
        {		
            int length = Marshal.SizeOf(tx);
            
            // The struct is marshalled into unmanaged memory and then copied into arr, which must
            // hold at least length (8) bytes or Marshal.Copy throws; finally frees the block even
            // on failure.
            IntPtr ptr = Marshal.AllocHGlobal(length);
            try
            {
                Marshal.StructureToPtr(tx, ptr, false);
                Marshal.Copy(ptr, arr, 0, length);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        public static void BuildTxPkg(ref TFromHost TxPkg, 
            ref byte[] TxBuf, 
            byte CMD, 
            int Param4, 
            byte Param1)
        {
            TxPkg.Id = Protocol.HOST_ID;
            TxPkg.Cmd = CMD;
            TxPkg.Param4 = Param4;
            TxPkg.Param1 = Param1;

            // Every command other than GET_VALUE is written to the console.
            if (CMD != GET_VALUE)
                Console.WriteLine(CMD.ToString());

            // Zeroing Crc before the first serialisation means the buffer given to CalcCRC holds 0
            // in its last byte instead of the previous frame's checksum; the second ConvertTx2Arr
            // then writes the computed CRC into that byte.
            TxPkg.Crc = 0;
            Protocol.ConvertTx2Arr(ref TxPkg, ref TxBuf);

            TxPkg.Crc = RS232.CalcCRC(TxBuf);
            Protocol.ConvertTx2Arr(ref TxPkg, ref TxBuf);
        }
    }

    
}
