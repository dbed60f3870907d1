/*
 * Declares the COM types through which managed code drives a component that reports serial-line
 * activity and receives its callbacks: setting and status enums, the IMonitoring control
 * interface, and the delegate signatures for its events. The enums are either single choices
 * numbered from zero or bit masks with one bit per member, and the event delegates carry those
 * enums back as current or supported settings. Every enum and delegate carries a TypeIdentifier
 * with one shared scope GUID, and the interface a bare TypeIdentifier with its Guid, so the
 * runtime treats each as the same type as any equally identified copy in another assembly.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Interop.hhdspmcLib
{
    /// <summary>
    /// Passed to the OnConnection handler as 0 or 1.
    /// </summary>
    [Guid("736E8DD8-1184-452D-9ABD-ED984D43D08D")]
    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib.ConnectionState")]
    public enum ConnectionState
    {
        DeviceDisconnected,
        DeviceConnected
    }

    /// <summary>
    /// Each member is one bit, so a value such as SettableBaudRates can hold several: 2048|8192 =
    /// 10240 means 9600 and 19200 together and matches no single member; without [Flags], ToString
    /// prints it as the number.
    /// </summary>
    [Guid("B5B98413-9C39-4D11-9E0A-5D1F27D564C1")]
    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib.BAUDRATES")]
    public enum BAUDRATES
    {
        HHD_BAUD_075 = 1,
        HHD_BAUD_110 = 2,
        HHD_BAUD_134_5 = 4,
        HHD_BAUD_150 = 8,
        HHD_BAUD_300 = 16,
        HHD_BAUD_600 = 32,
        HHD_BAUD_1200 = 64,
        HHD_BAUD_1800 = 128,
        HHD_BAUD_2400 = 256,
        HHD_BAUD_4800 = 512,
        HHD_BAUD_7200 = 1024,
        HHD_BAUD_9600 = 2048,
        HHD_BAUD_14400 = 4096,
        HHD_BAUD_19200 = 8192,
        HHD_BAUD_38400 = 16384,
        HHD_BAUD_56K = 32768,
        HHD_BAUD_128K = 65536,
        /// <summary>
        /// Bit order does not follow speed: 115200 is bit 17 (131072) and 57600 is bit 18 (262144),
        /// so comparing members numerically does not rank the rates.
        /// </summary>
        HHD_BAUD_115200 = 131072,
        HHD_BAUD_57600 = 262144,
        /// <summary>
        /// Sits alone at bit 28, far above the other rate bits.
        /// </summary>
        HHD_BAUD_USER = 268435456
    }

    /// <summary>
    /// A bit mask of supported data widths, reported as SettableData; OnLineControl passes the word
    /// length as a plain uint instead.
    /// </summary>
    [Guid("68E14976-1298-4BF6-8A81-47323F3664DD")]
    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib.DATABITS_ST")]
    public enum DATABITS_ST
    {
        HHD_DATABITS_5 = 1,
        HHD_DATABITS_6 = 2,
        HHD_DATABITS_7 = 4,
        HHD_DATABITS_8 = 8,
        HHD_DATABITS_16 = 16,
        HHD_DATABITS_16X = 32
    }

    /// <summary>
    /// One bit per event kind, so several can be OR-ed into a single mask.
    /// </summary>
    [Guid("08D0A19B-D3A9-496E-AAA0-CE49068C2A23")]
    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib.EVENTS")]
    public enum EVENTS
    {
        HHD_SERIAL_EV_RXCHAR = 1,
        HHD_SERIAL_EV_RXFLAG = 2,
        HHD_SERIAL_EV_TXEMPTY = 4,
        HHD_SERIAL_EV_CTS = 8,
        HHD_SERIAL_EV_DSR = 16,
        HHD_SERIAL_EV_RLSD = 32,
        HHD_SERIAL_EV_BREAK = 64,
        HHD_SERIAL_EV_ERR = 128,
        HHD_SERIAL_EV_RING = 256,
        HHD_SERIAL_EV_PERR = 512,
        HHD_SERIAL_EV_RX80FULL = 1024,
        HHD_SERIAL_EV_EVENT1 = 2048,
        HHD_SERIAL_EV_EVENT2 = 4096
    }

    /// <summary>
    /// Delivered to OnGetModemStatus; the low bits 1 to 8 and the high bits 16 to 128 are separate
    /// members and may be set together.
    /// </summary>
    [Guid("70EE3AF1-7E14-405F-84FE-51A6B52B4105")]
    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib.MODEMSTATUS")]
    public enum MODEMSTATUS
    {
        HHD_SERIAL_MSR_DCTS = 1,
        HHD_SERIAL_MSR_DDSR = 2,
        HHD_SERIAL_MSR_TERI = 4,
        HHD_SERIAL_MSR_DDCD = 8,
        HHD_SERIAL_MSR_CTS = 16,
        HHD_SERIAL_MSR_DSR = 32,
        HHD_SERIAL_MSR_RI = 64,
        HHD_SERIAL_MSR_DCD = 128
    }

    /// <summary>
    /// Sequential values 0 to 4, one choice at a time as OnLineControl reports it; unlike the
    /// parity bits in STOPPARITY_ST these cannot be OR-ed.
    /// </summary>
    [Guid("CBD750C7-5C38-469F-AAC6-671039C85130")]
    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib.PARITY")]
    public enum PARITY
    {
        HHD_NO_PARITY,
        HHD_ODD_PARITY,
        HHD_EVEN_PARITY,
        HHD_MARK_PARITY,
        HHD_SPACE_PARITY
    }

    /// <summary>
    /// A bit mask of ten flags from 1 to 512, passed to OnGetProperties; test members with bitwise
    /// AND.
    /// </summary>
    [Guid("6EF7A792-5AF3-4A44-959E-985FDE6B9D0F")]
    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib.PROVIDERCAPS")]
    public enum PROVIDERCAPS
    {
        HHD_PCF_DTRDSR = 1,
        HHD_PCF_RTSCTS = 2,
        HHD_PCF_RLSD = 4,
        HHD_PCF_PARITY_CHECK = 8,
        HHD_PCF_XONXOFF = 16,
        HHD_PCF_SETXCHAR = 32,
        HHD_PCF_TOTALTIMEOUTS = 64,
        HHD_PCF_INTTIMEOUTS = 128,
        HHD_PCF_SPECIALCHARS = 256,
        HHD_PCF_16BITMODE = 512
    }

    /// <summary>
    /// A bit mask: a value of 10 holds the BAUD (2) and STOPBITS (8) bits.
    /// </summary>
    [Guid("90D66840-97EE-446D-9665-249EC36DFD53")]
    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib.PROVIDERSETTABLE")]
    public enum PROVIDERSETTABLE
    {
        HHD_SP_PARITY = 1,
        HHD_SP_BAUD = 2,
        HHD_SP_DATABITS = 4,
        HHD_SP_STOPBITS = 8,
        HHD_SP_HANDSHAKING = 16,
        HHD_SP_PARITY_CHECK = 32,
        HHD_SP_RLSD = 64
    }

    /// <summary>
    /// A single value, not a mask. Implicit members count on from the last explicit one:
    /// UNSPECIFIED to MODEM are 0 to 6, FAX = 33 makes SCANNER 34, and NETWORK_BRIDGE = 0x100 makes
    /// LAT 257, TCPIP_TELNET 258 and X25 259; inserting a member shifts those after it.
    /// </summary>
    [Guid("467011D3-F90E-4405-826B-5B4A4EBD5190")]
    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib.PROVIDERTYPE")]
    public enum PROVIDERTYPE
    {
        HHD_PST_UNSPECIFIED,
        HHD_PST_RS232,
        HHD_PST_PARALLELPORT,
        HHD_PST_RS422,
        HHD_PST_RS423,
        HHD_PST_RS449,
        HHD_PST_MODEM,
        HHD_PST_FAX = 33,
        HHD_PST_SCANNER,
        HHD_PST_NETWORK_BRIDGE = 0x100,
        HHD_PST_LAT,
        HHD_PST_TCPIP_TELNET,
        HHD_PST_X25
    }

    /// <summary>
    /// Bits combine, e.g. TXCLEAR|RXCLEAR = 12.
    /// </summary>
    [Guid("B0064118-7BB4-406F-A11D-6AB85D2750CB")]
    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib.PURGE")]
    public enum PURGE
    {
        HHD_SERIAL_PURGE_TXABORT = 1,
        HHD_SERIAL_PURGE_RXABORT = 2,
        HHD_SERIAL_PURGE_TXCLEAR = 4,
        HHD_SERIAL_PURGE_RXCLEAR = 8
    }

    /// <summary>
    /// Sequential 0 to 2, as OnLineControl passes it; STOPPARITY_ST uses different values for the
    /// same stop-bit options.
    /// </summary>
    [Guid("176D738A-EE91-4A73-B8FD-76F7EF0A03C3")]
    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib.STOPBITS")]
    public enum STOPBITS
    {
        HHD_STOP_BIT_1,
        HHD_STOP_BITS_1_5,
        HHD_STOP_BITS_2
    }

    /// <summary>
    /// Packs stop-bit options into bits 0 to 2 and parity options into bits 8 to 12 of one mask, so
    /// a SettableStopParity of 1|4|256 = 261 holds two stop-bit choices and one parity choice.
    /// </summary>
    [Guid("72A66C19-7694-40CD-92E9-D9A84CA9C771")]
    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib.STOPPARITY_ST")]
    public enum STOPPARITY_ST
    {
        HHD_STOPBITS_10 = 1,
        HHD_STOPBITS_15 = 2,
        HHD_STOPBITS_20 = 4,
        HHD_PARITY_NONE = 256,
        HHD_PARITY_ODD = 512,
        HHD_PARITY_EVEN = 1024,
        HHD_PARITY_MARK = 2048,
        HHD_PARITY_SPACE = 4096
    }

    /// <summary>
    /// ComImport marks this as implemented by the COM object; with no InterfaceType given, the
    /// default dual layout applies and calls bind to vtable slots in declaration order, so member
    /// order and signatures must stay as they are.
    /// </summary>
    [Guid("D880AF8A-2E88-4D3C-9C06-9EC3DB87E2EF")]
    [TypeIdentifier]
    [ComImport]
    public interface IMonitoring
    {
        /// <summary>
        /// pDevice is marshalled as a VARIANT and may be omitted; bVal defaults to false.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Connect([In][Optional][MarshalAs(UnmanagedType.Struct)] object pDevice, [In] bool bVal = false);

        /// <summary>
        /// The getter returns the Device as a COM interface pointer.
        /// </summary>
        [DispId(2)]
        Device ConnectedDevice
        {
            [DispId(2)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// DispIds here run 1, 2, 4; late-bound callers dispatch by these numbers, so they must
        /// match the component's.
        /// </summary>
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Disconnect();
    }

    /// <summary>
    /// Each event handler receives the event time first, then the values reported for that event.
    /// </summary>
    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib._IMonitoringEvents_OnBaudRateEventHandler")]
    public delegate void _IMonitoringEvents_OnBaudRateEventHandler([In] DateTime time, [In] uint BaudRate, [In] bool bGet);

    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib._IMonitoringEvents_OnClearStatsEventHandler")]
    public delegate void _IMonitoringEvents_OnClearStatsEventHandler([In] DateTime time);

    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib._IMonitoringEvents_OnCloseEventHandler")]
    public delegate void _IMonitoringEvents_OnCloseEventHandler([In] DateTime time);

    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib._IMonitoringEvents_OnCommStatusEventHandler")]
    public delegate void _IMonitoringEvents_OnCommStatusEventHandler([In] DateTime time, [In] uint Errors, [In] uint HoldReasons, [In] uint AmountInInQueue, [In] uint AmountInOutQueue, [In] bool EofReceived, [In] bool WaitForImmediate);

    /// <summary>
    /// Name arrives as a BSTR converted to a managed string; cs gives the ConnectionState.
    /// </summary>
    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib._IMonitoringEvents_OnConnectionEventHandler")]
    public delegate void _IMonitoringEvents_OnConnectionEventHandler([In] DateTime time, [In] ConnectionState cs, [In][MarshalAs(UnmanagedType.BStr)] string Name);

    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib._IMonitoringEvents_OnDTREventHandler")]
    public delegate void _IMonitoringEvents_OnDTREventHandler([In] DateTime time, [In] bool bSet);

    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib._IMonitoringEvents_OnDTRRTSEventHandler")]
    public delegate void _IMonitoringEvents_OnDTRRTSEventHandler([In] DateTime time, [In] bool DTR, [In] bool RTS);

    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib._IMonitoringEvents_OnGetModemStatusEventHandler")]
    public delegate void _IMonitoringEvents_OnGetModemStatusEventHandler([In] DateTime time, [In] MODEMSTATUS MODEMSTATUS);

    /// <summary>
    /// SettableBaudRates, SettableData, SettableStopParity, PROVIDERCAPS and ProviderSettableParams
    /// are mask enums that may carry several bits at once, so test them with bitwise AND rather
    /// than equality.
    /// </summary>
    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib._IMonitoringEvents_OnGetPropertiesEventHandler")]
    public delegate void _IMonitoringEvents_OnGetPropertiesEventHandler([In] DateTime time, [In] ushort PacketLength, [In] ushort PacketVersion, [In] uint MaxTxQueue, [In] uint MaxRxQueue, [In] uint CurrentTxQueue, [In] uint CurrentRxQueue, [In] BAUDRATES MaxBaudRate, [In] PROVIDERTYPE PROVIDERTYPE, [In] PROVIDERCAPS PROVIDERCAPS, [In] PROVIDERSETTABLE ProviderSettableParams, [In] BAUDRATES SettableBaudRates, [In] DATABITS_ST SettableData, [In] STOPPARITY_ST SettableStopParity);

    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib._IMonitoringEvents_OnHandflowEventHandler")]
    public delegate void _IMonitoringEvents_OnHandflowEventHandler([In] DateTime time, [In] uint ControlHandShake, [In] uint FlowReplace, [In] uint XonLimit, [In] uint XoffLimit, [In] bool bGet);

    /// <summary>
    /// WordLength is a plain count, while STOPBITS and PARITY use the sequential enums, not the
    /// mask forms.
    /// </summary>
    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib._IMonitoringEvents_OnLineControlEventHandler")]
    public delegate void _IMonitoringEvents_OnLineControlEventHandler([In] DateTime time, [In] uint WordLength, [In] STOPBITS STOPBITS, [In] PARITY PARITY, [In] bool bGet);

    /// <summary>
    /// Name arrives as a BSTR; ProcessId is an unsigned 32-bit value.
    /// </summary>
    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib._IMonitoringEvents_OnOpenEventHandler")]
    public delegate void _IMonitoringEvents_OnOpenEventHandler([In] DateTime time, [In][MarshalAs(UnmanagedType.BStr)] string Name, [In] uint ProcessId);
}
