/*
 * Holds one snapshot of a device's readings and settings as public fields, most paired with bool
 * Get/Set flags, plus per-cell and linearisation arrays, two Rele outputs, serial number,
 * firmware, connection counters and a pending key code. The constructor fills defaults from
 * Protocol constants, and Clone gives a shallow copy. AdcToReal and RealToAdc convert between raw
 * counts and scaled values using Base and CurrScale, so both depend on those two fields.
 */
using System;

namespace Briberen
{

//**************************************************************
#region DeviceState

public class DeviceState
{
    public float Value;
    public float Max;
    public bool IsMax;

    public int Base;
    public bool GetBase;

    public int CurrScale;
    public int CurrType;
    public int CurrUnit;

    public int ZeroState;
    public bool GetZeroState;

    public int LinState;
    public bool GetLinState;

    public int Time;
    public bool GetTime;

    public bool FilterState;
    public bool GetFilterState;
    public bool SetFilterState;

    public int LightState;
    public bool GetLightState;
    public bool SetLightState;

	public byte CellNum;
	public bool GetCellNum;
	public bool SetCellNum;

    public int CellCount;
    public bool GetCellCount;

    public int[] CellScales;
    public int[] CellTypes;
    public int[] CellUnits;

    public bool[] GetCells;
    public bool[] SetCells;
	
	public int LinCount;
    public bool GetLinCount;

    public int[] LinPoints;
    public bool[] GetLinPoints;
    public bool[] SetLinPoints;
	
	public int[] Nominals;

    public int Rele1;
    public bool Rele1En;
    public bool GetRele1;
    public bool SetRele1;

    public int Rele2;
    public bool Rele2En;
    public bool GetRele2;
    public bool SetRele2;

    public int SerialNum;
    public bool GetSerialNum;

    public int FirmWare;
    public bool GetFirmWare;

    public bool Connect = false;
    public byte Counter;
    public int PackageNum;

    public bool NeedKey;
    public byte KeyCode;

    public DeviceState()
    {
        Value = 0;
        Max = 0;
        IsMax = false;

        // Starting from Protocol.BASE (419430) rather than 0 keeps AdcToReal's divisor non-zero
        // before another base is stored.
        Base = Protocol.BASE;
        GetBase = false;

        // CurrScale 1 likewise keeps RealToAdc's divisor non-zero on a fresh instance.
        CurrScale = 1;
        CurrType = 0;
        CurrUnit = 0;

        ZeroState = Protocol.ZERO_STATE_DIS;
        GetZeroState = false;

        LinState = Protocol.LIN_STATE_DIS;
        GetLinState = false;

        Time = 0;
        GetTime = false;

        FilterState = false;
        GetFilterState = true;
        SetFilterState = true;

        LightState = Protocol.LIGHT_STATE_OFF;
        GetLightState = true;
        SetLightState = true;

        CellNum = 0;
        GetCellNum = false;
        SetCellNum = true;

        CellCount = 0;
        GetCellCount = false;

        // All arrays start with length 0, so any indexing before they are replaced with sized
        // arrays throws IndexOutOfRangeException.
        CellScales = new int[0];
        CellTypes = new int[0];
        CellUnits = new int[0];

        GetCells = new bool[0];
        SetCells = new bool[0];
        
        LinCount = 0;
        GetLinCount = false;

        LinPoints = new int[0];
        GetLinPoints = new bool[0];
        SetLinPoints = new bool[0];

        Nominals = new int[0];

        Rele1 = 0;
        Rele1En = false;
        GetRele1 = false;
        SetRele1 = true;

        Rele2 = 0;
        Rele2En = false;
        GetRele2 = false;
        SetRele2 = true;
		
		SerialNum = 0;
        GetSerialNum = false;

        FirmWare = 0;
        GetFirmWare = false;

        Connect = false;
        Counter = 0;
        PackageNum = 0;

        NeedKey = false;
        KeyCode = Protocol.KEY_NOKEY;
    }

    public DeviceState Clone()
    {
        // MemberwiseClone copies field values only, so the clone shares every array (CellScales,
        // LinPoints, GetCells and the rest) with the original; writing an element through either
        // one changes both.
        return (DeviceState)this.MemberwiseClone();
    }
    
    /// <summary>
    /// Counts scale linearly against Base: e.g. with CurrScale 1000 and Base 419430, ADC 209715
    /// gives 209715 * 1000 / 419430 = 500.
    /// </summary>
    public float AdcToReal(int ADC)
    {
        return (float)ADC * CurrScale / Base;
    }

    public int RealToAdc(float Real)
    {
        // Inverse of AdcToReal: with Base 419430 and CurrScale 1000, Real 500 gives 500 * 419430 /
        // 1000 = 209715. Math.Round rounds midpoints to the even integer by default.
        return (int)Math.Round(Real * Base / CurrScale);
    }
}
#endregion
//*************************************************************
}
