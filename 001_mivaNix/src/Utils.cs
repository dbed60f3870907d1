/*
 * Static helpers for Win32 window lookup and messaging (including WM_COPYDATA through
 * MainForm.COPYDATASTRUCT), INI profile access, searching lines of text, trimming spaces, turning
 * raw bytes into printable characters and writing raw bytes to serial or parallel ports. The
 * search helpers use RemovePrespace to clean the text found after a key. The port writers and
 * RemovePrespace catch exceptions and log them through Logger instead of rethrowing, and
 * RemoveEndspace returns "" without logging. Callers therefore get an empty string or a silent
 * no-op on failure, not an exception.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace mivaNix
{

    class Utils
    {
        public enum WindowsMessages : uint
        {
            /// <summary>
            /// The message sent with a COPYDATASTRUCT, which is why SendMessage and
            /// SendMessageTimeout have overloads taking that struct by reference.
            /// </summary>
            WM_COPYDATA = 0x004A
        }

        /// <summary>
        /// Returns the top-level window handle as an int, 0 when no window matches.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int SendMessage(
          IntPtr hWnd,      // handle to destination window 
          int wMsg,         // message 
          IntPtr wParam,    // first message parameter 
          IntPtr lParam     // second message parameter 
        );

        /// <summary>
        /// Passing the struct by ref hands the receiving window a pointer to it for the duration of
        /// the call.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SendMessage(
          IntPtr hWnd,      // handle to destination window 
          int wMsg,         // message 
          IntPtr wParam,    // first message parameter 
          ref MainForm.COPYDATASTRUCT lParam    // second message parameter 
        );

        [DllImport("user32.dll")]
        public static extern int ShowWindow(
            IntPtr hWnd, 
            int nCmdShow
        );


        /// <summary>
        /// Flags can be combined with a bitwise OR, for example SMTO_BLOCK | SMTO_ABORTIFHUNG.
        /// </summary>
        [Flags]
        public enum SendMessageTimeoutFlags : uint
        {
            SMTO_NORMAL = 0x0,
            SMTO_BLOCK = 0x1,
            SMTO_ABORTIFHUNG = 0x2,
            SMTO_NOTIMEOUTIFNOTHUNG = 0x8
        }

        /// <summary>
        /// Returns zero when the call fails or times out; lpdwResult receives the receiving window
        /// procedure's result.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr SendMessageTimeout(IntPtr hWnd, uint Msg, IntPtr wParam, ref MainForm.COPYDATASTRUCT target, SendMessageTimeoutFlags fuFlags, uint uTimeout, out UIntPtr lpdwResult);

        /// <summary>
        /// Same native FindWindow, with the class name passed as IntPtr.Zero so only the caption is
        /// matched.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        public static extern IntPtr FindWindowByCaption(IntPtr ZeroOnly, string lpWindowName);

        [DllImport("user32.dll")]
        public static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, string lParam);

        [DllImport("user32.dll")]
        public static extern uint RegisterWindowMessage(string lpstring);

        [DllImport("kernel32")]
        public static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        /// <summary>
        /// Copies at most size characters into retVal and returns the count copied; def is used
        /// when the key is absent.
        /// </summary>
        [DllImport("kernel32")]
        public static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// INI path beside the executable, resolved once when the class is first used.
        /// </summary>
        public static string path = Application.StartupPath + @"\filter.ini";

        /// <summary>
        /// Used by PrintToLPT; a share mode of 0 asks for exclusive access to the device.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern SafeFileHandle CreateFile(

            string lpFileName,
            [MarshalAs(UnmanagedType.U4)]
            FileAccess dwDesiredAccess,
            [MarshalAs(UnmanagedType.U4)]
            uint dwShareMode,
            IntPtr lpSecurityAttributes,
            [MarshalAs(UnmanagedType.U4)]
            FileMode dwCreationDisposition,
            [MarshalAs(UnmanagedType.U4)]
            uint dwFlagsAndAttributes,
            IntPtr hTemplateFile);

        /// <summary>
        /// Returns the owning thread id; passing IntPtr.Zero as ProcessId skips the process id.
        /// </summary>
        [DllImport("user32")]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, IntPtr ProcessId);

        /// <summary>
        /// Returns the text after the first occurrence of searchText in the first line that
        /// contains it, with leading spaces removed; for lines ["Tel: 1", "Addr :  Main"] and "Addr
        /// :", startindex is 0 + 6 = 6 and "  Main" becomes "Main". Empty searchText returns "" at
        /// once, since every line contains "". No match and a match with nothing after it both give
        /// "".
        /// </summary>
        public static string FindString(List<string> org, string searchText)
        {
            if (searchText.Length <= 0)
            {
                return "";
            }
            foreach (var item in org)
            {
                if (item.Contains(searchText))
                {
                    int startindex = item.IndexOf(searchText, 0) + searchText.Length;
                    return RemovePrespace(item.Substring(startindex, item.Length - startindex));
                }
            }
            return "";
        }

        /// <summary>
        /// Index of the first line containing searchText, or -1 when searchText is empty or no line
        /// matches.
        /// </summary>
        public static int FindStringPos(List<string> org, string searchText)
        {
            if(searchText.Length <= 0)
            {
                return -1;
            }
            for(int i=0; i<org.Count; i++)
            {
                if (org[i].Contains(searchText))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Strips only the ' ' character, not tabs; an all-space string leaves index equal to the
        /// length and yields "". A null string throws inside the try, is logged and gives "".
        /// </summary>
        public static string RemovePrespace(string str)
        {
            try
            {

                char[] source = str.ToCharArray();

                int index = 0;
                for (index = 0; index < source.Length; index++)
                    if (source[index] != ' ')
                        break;

                return new string(source, index, source.Length - index);
            }
            catch(Exception ex)
            {
                Logger.GetInstance.WriteLog("RemovePrespace - Exception Error : " + ex.Message.ToString());
                return "";
            }
        }

        /// <summary>
        /// Scans backward from the end for the last non-space; for "ab  " it stops at index 1 and
        /// keeps 2 characters, giving "ab".
        /// </summary>
        public static string RemoveEndspace(string str)
        {
            try
            {
                char[] src = str.ToCharArray();
                int index = src.Length;
                while (index != 0)
                {
                    index--;
                    if (src[index] != ' ')
                        break;
                }
                // Tells a stop on a non-space from a scan that ran down to index 0: "  " ends at
                // index 0 on a space and gives length 0. An empty string makes src[0] throw, so it
                // returns "" through the catch.
                return new string(src, 0, src[index] == ' ' ? index : index + 1);
            }
            catch (Exception)
            {
                return "";
            }

        }

        /// <summary>
        /// A value as a JSON string with its non-ASCII escaped, for the receipt templates whose Korean
        /// placeholders are replaced one after another: no later placeholder is found inside it.
        /// </summary>
        public static string ToJsonString(string value)
        {
            // The result includes the surrounding double quotes.
            return Newtonsoft.Json.JsonConvert.ToString(value, '"', Newtonsoft.Json.StringEscapeHandling.EscapeNonAscii);
        }

        /// <summary>
        /// Overwrites c:\out.txt with each byte as a decimal number followed by a space, so {27,
        /// 64} becomes "27 64 "; WriteIncommingBytes appends instead.
        /// </summary>
        public static void WriteAllIncommingBytes(Byte[] bytes)
        {
            using (TextWriter tw = new StreamWriter(@"c:\out.txt"))
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    tw.Write((int)bytes[i] + " ");
                }
            }
        }

        public static void WriteIncommingBytes(Byte[] bytes)
        {
            using (StreamWriter sw = File.AppendText(@"c:\out.txt"))
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    sw.Write((int)bytes[i] + " ");
                }
            }
        }

        /// <summary>
        /// Decodes with the process's default encoding, so the char count can differ from the byte
        /// count. Control characters are then swapped for printable ones; bytes {65, 9, 13, 10}
        /// become "Ac\r\n". Null input returns null.
        /// </summary>
        public static char[] ConvertSpecialChars(Byte[] bytes, bool crtospace = false)
        {
            if (bytes != null)
            {
                char[] ascii = Encoding.Default.GetChars(bytes);

                // Values 10 and 13 are kept, and 1 and 4 both become '#', so the original bytes
                // cannot be recovered from the result.
                for (int i = 0; i < ascii.Length; i++)
                {
                    if (ascii[i] == 0)
                        ascii[i] = '?';
                    else if (ascii[i] == 1)
                        ascii[i] = '#';
                    else if (ascii[i] == 2)
                        ascii[i] = '!';
                    else if (ascii[i] == 3)
                        ascii[i] = '@';
                    else if (ascii[i] == 4)
                        ascii[i] = '#';
                    else if (ascii[i] == 5)
                        ascii[i] = '$';
                    else if (ascii[i] == 6)
                        ascii[i] = '%';
                    else if (ascii[i] == 7)
                        ascii[i] = 'a';
                    else if (ascii[i] == 8)
                        ascii[i] = 'b';
                    else if (ascii[i] == 9)
                        ascii[i] = 'c';
                    else if (ascii[i] == 11)
                        ascii[i] = 'e';
                    else if (ascii[i] == 12)
                        ascii[i] = 'f';
                    else if (ascii[i] == 13)
                        continue; // carriage return is left as it is
                    else if (ascii[i] == 14)
                        ascii[i] = 'h';
                    else if (ascii[i] == 15)
                        ascii[i] = 'i';
                    else if (ascii[i] == 16)
                        ascii[i] = 'j';
                    else if (ascii[i] == 17)
                        ascii[i] = 'k';
                    else if (ascii[i] == 18)
                        ascii[i] = 'l';
                    else if (ascii[i] == 19)
                        ascii[i] = 'm';
                    else if (ascii[i] == 20)
                        ascii[i] = 'n';
                    else if (ascii[i] == 21)
                        ascii[i] = 'o';
                    else if (ascii[i] == 22)
                        ascii[i] = 'p';
                    else if (ascii[i] == 23)
                        ascii[i] = 'q';
                    else if (ascii[i] == 24)
                        ascii[i] = 'r';
                    else if (ascii[i] == 25)
                        ascii[i] = 's';
                    else if (ascii[i] == 26)
                        ascii[i] = 't';
                    else if (ascii[i] == 27)
                        ascii[i] = 'u';
                    else if (ascii[i] == 28)
                        ascii[i] = 'v';
                    else if (ascii[i] == 29)
                        ascii[i] = 'w';
                    else if (ascii[i] == 30)
                        ascii[i] = 'x';
                    else if (ascii[i] == 31)
                        ascii[i] = 'y';
                }

                return ascii;
            }
            return null;
        }

        /// <summary>
        /// Only the baud rate is set; every other port setting keeps the SerialPort default. The
        /// finally closes the port on both success and failure, and errors are only logged, so the
        /// caller cannot tell whether the bytes were sent.
        /// </summary>
        public static void PrintToUSBSerial(Byte[] bytes, string portName, int baudRate)
        {
            SerialPort port = null;
            try
            {
                port = new SerialPort(portName, baudRate);

                port.Open();

                port.Write(bytes, 0, bytes.Length);
            }
            catch (Exception ex)
            {
                Logger.GetInstance.WriteLog("PrintToUSBSerial - Exception Error : " + ex.Message);
            }
            finally
            {
                if(port != null)
                {
                    port.Close();
                }
            }

        }

        /// <summary>
        /// Appends ":" to the port name, so "LPT1" opens "LPT1:". When the handle is invalid
        /// nothing is written and nothing is logged.
        /// </summary>
        public static void PrintToLPT(Byte[] bytes, string portName)
        {
            FileStream port1 = null;
            try
            {
                SafeFileHandle handle = CreateFile(portName + ":", FileAccess.Write, 0, IntPtr.Zero, FileMode.OpenOrCreate, 0, IntPtr.Zero);

                if (!handle.IsInvalid)
                {
                    port1 = new FileStream(handle, FileAccess.ReadWrite);
                    port1.Write(bytes, 0, bytes.Length);
                    port1.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.GetInstance.WriteLog("PrintToLPT - Exception Error : " + ex.Message);
            }
            finally
            {
                // Closes the stream when Write throws; after a successful write this repeats the
                // earlier Close.
                if (port1 != null)
                {
                    port1.Close();
                }
            }

        }
    }
}
