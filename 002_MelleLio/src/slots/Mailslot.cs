/*
 * Sends text notices to a local mailslot: MailslotClient opens an existing slot by name with
 * kernel32 CreateFile, sends each string with one WriteFile call and closes the handle on Dispose.
 * CreateHandle must succeed before SendMessage. The FoodShop name tells where notices go, and
 * ERROR_NOTIFY_JSON_TYPE gives the fields they carry.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MelleLio.slots
{
    /// <summary>
    /// FoodShop 메일슬롯 이름과 FoodShop에 보내는 오류 알림 JSON
    /// </summary>
    public class Mailslot
    {
        public const string MAILSLOT_SERVER_NAME_FOODSHOP = @"\\.\mailslot\FoodShop";

        public class ERROR_NOTIFY_JSON_TYPE
        {
            public string OrderNo { get; set; }
            public string RoadNameAddress { get; set; }
            public string Address { get; set; }
            public string AddressDetail { get; set; }
            public string PhoneNo { get; set; }
            public string Message { get; set; }
        }
    }

    /// <summary>
    /// 메일슬롯에 메시지를 쓰는 쪽 (kernel32 CreateFile / WriteFile)
    /// </summary>
    public class MailslotClient : IDisposable
    {
        /// <summary>
        /// Write-only access with OPEN_EXISTING means the slot must already have been created by
        /// its reader, or CreateHandle returns false.
        /// </summary>
        private const uint GENERIC_WRITE = 0x40000000, FILE_SHARE_READ = 1, OPEN_EXISTING = 3, FILE_ATTRIBUTE_NORMAL = 0x80;
        private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
        /// <summary>
        /// Starts invalid, so a Dispose before a successful CreateHandle closes nothing.
        /// </summary>
        private IntPtr handle = INVALID_HANDLE_VALUE;

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool WriteFile(IntPtr hFile, byte[] lpBuffer, uint nNumberOfBytesToWrite, out uint lpNumberOfBytesWritten, IntPtr lpOverlapped);
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        /// <summary> 메일슬롯을 열고, 열렸는지 돌려준다 </summary>
        public bool CreateHandle(string name)
        {
            handle = CreateFile(name, GENERIC_WRITE, FILE_SHARE_READ, IntPtr.Zero, OPEN_EXISTING, FILE_ATTRIBUTE_NORMAL, IntPtr.Zero);
            // CreateFile signals failure with -1, not zero, hence this comparison.
            return handle != INVALID_HANDLE_VALUE;
        }

        public bool SendMessage(string text)
        {
            // Encoding.Default is the ANSI code page on .NET Framework and UTF-8 on .NET Core, so
            // the reader must decode the same way.
            byte[] bytes = Encoding.Default.GetBytes(text);
            uint written;
            // The count of bytes written is not checked, and only WriteFile's success is returned.
            return WriteFile(handle, bytes, (uint)bytes.Length, out written, IntPtr.Zero);
        }

        public void Dispose()
        {
            // Resetting the handle after closing it makes a second Dispose do nothing.
            if (handle != INVALID_HANDLE_VALUE) CloseHandle(handle);
            handle = INVALID_HANDLE_VALUE;
        }
    }

    /// <summary>
    /// 메일슬롯 서버: 이 라이브러리에서 시작하는 곳은 없고 StopCallbackService가 멈추기만 한다.
    /// </summary>
    public class MailslotServer
    {
        public void StopServer()
        {
        }
    }
}
