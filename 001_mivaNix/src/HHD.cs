/*
 * Declares an index enum for filter fields, plus local definitions of COM types from a
 * serial-monitoring library. Each delegate describes one monitoring event: the event time comes
 * first, then that event's data. The runtime matches these definitions to the library's own types
 * through their TypeIdentifier attributes, so handlers built from them fit the library's event
 * signatures. A COM event interface with one change notification completes the set.
 */
using System;
using Newtonsoft.Json;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using System.Net.NetworkInformation;
using Newtonsoft.Json.Linq;

namespace mivaNix
{
    /// <summary>
    /// ADDR is fixed at 0 and each later member adds one, so MAX equals 6, the count of the members
    /// before it, and can size arrays indexed by the others.
    /// </summary>
    public enum FILTER { ADDR = 0, AMOUNT, ADDR_DETAIL, MEMO, TELNO, PAY_METHOD, MAX }
}

namespace Interop.hhdspmcLib
{
    /// <summary>
    /// Every delegate here uses the same scope string, and its identifier names the matching
    /// library type. The runtime treats the local delegate and that type as equivalent.
    /// </summary>
    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib._IMonitoringEvents_OnPurgeEventHandler")]
    public delegate void _IMonitoringEvents_OnPurgeEventHandler([In] DateTime time, [In] PURGE PURGE);

    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib._IMonitoringEvents_OnRTSEventHandler")]
    public delegate void _IMonitoringEvents_OnRTSEventHandler([In] DateTime time, [In] bool bOn);

    /// <summary>
    /// The COM side passes a SAFEARRAY of VT_UI1 elements, which is marshalled into a managed byte
    /// array. The transmit and write handlers below take their data the same way.
    /// </summary>
    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib._IMonitoringEvents_OnReadEventHandler")]
    public delegate void _IMonitoringEvents_OnReadEventHandler([In] DateTime time, [In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] byte[] array);

    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib._IMonitoringEvents_OnResetEventHandler")]
    public delegate void _IMonitoringEvents_OnResetEventHandler([In] DateTime time);
 
    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib._IMonitoringEvents_OnSerialCharsEventHandler")]
    public delegate void _IMonitoringEvents_OnSerialCharsEventHandler([In] DateTime time, [In] byte Eof, [In] byte Error, [In] byte Break, [In] byte Event, [In] byte Xon, [In] byte Xoff, [In] bool bGet);

    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib._IMonitoringEvents_OnSetBreakEventHandler")]
    public delegate void _IMonitoringEvents_OnSetBreakEventHandler([In] DateTime time, [In] bool bOn);

    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib._IMonitoringEvents_OnSetQueueSizeEventHandler")]
    public delegate void _IMonitoringEvents_OnSetQueueSizeEventHandler([In] DateTime time, [In] uint InSize, [In] uint OutSize);

    /// <summary>
    /// Each of the six counters arrives as an unsigned 32-bit value, in the order the library
    /// raises them.
    /// </summary>
    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib._IMonitoringEvents_OnStatsEventHandler")]
    public delegate void _IMonitoringEvents_OnStatsEventHandler([In] DateTime time, [In] uint ReceivedCount, [In] uint TransmittedCount, [In] uint FrameErrorCount, [In] uint SerialOverrunErrorCount, [In] uint BufferOverrunErrorCount, [In] uint ParityErrorCount);

    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib._IMonitoringEvents_OnTimeoutsEventHandler")]
    public delegate void _IMonitoringEvents_OnTimeoutsEventHandler([In] DateTime time, [In] uint ReadIntervalTimeout, [In] uint ReadTotalTimeoutMultiplier, [In] uint ReadTotalTimeoutConstant, [In] uint WriteTotalTimeoutMultiplier, [In] uint WriteTotalTimeoutConstant, [In] bool bGet);

    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib._IMonitoringEvents_OnTransmitEventHandler")]
    public delegate void _IMonitoringEvents_OnTransmitEventHandler([In] DateTime time, [In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] byte[] array);

    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib._IMonitoringEvents_OnWaitMaskEventHandler")]
    public delegate void _IMonitoringEvents_OnWaitMaskEventHandler([In] DateTime time, [In] EVENTS WaitMask, [In] bool bGet);

    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib._IMonitoringEvents_OnWaitOnMaskEventHandler")]
    public delegate void _IMonitoringEvents_OnWaitOnMaskEventHandler([In] DateTime time, [In] EVENTS WaitMask);

    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib._IMonitoringEvents_OnWriteEventHandler")]
    public delegate void _IMonitoringEvents_OnWriteEventHandler([In] DateTime time, [In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] byte[] array);

    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib._IMonitoringEvents_OnXOFFEventHandler")]
    public delegate void _IMonitoringEvents_OnXOFFEventHandler([In] DateTime time);

    [TypeIdentifier("DD962786-3734-4BE3-B375-5E6F3FD37E37", "Interop.hhdspmcLib._IMonitoringEvents_OnXONEventHandler")]
    public delegate void _IMonitoringEvents_OnXONEventHandler([In] DateTime time);

    /// <summary>
    /// ComImport with this Guid binds the interface to the existing COM interface. An argumentless
    /// TypeIdentifier takes its identity from that Guid.
    /// </summary>
    [ComImport]
    [Guid("5D32AF2A-8030-44B6-A766-D4ACE641E307")]
    [TypeIdentifier]
    public interface _ISerialMonitorEvents
    {
        /// <summary>
        /// InternalCall with no body means calls go through the COM wrapper, and DispId 1 is the
        /// dispatch ID used when the method is called through IDispatch.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void OnChange();
    }
}
