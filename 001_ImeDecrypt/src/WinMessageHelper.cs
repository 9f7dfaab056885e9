/*
 * Sends a string to another window, found by its title, with the Win32 WM_COPYDATA message, and
 * reads such a string back from a received Message; COPYDATASTRUCT carries the data as an ANSI
 * string.
 */
using System;
using System.Text;
using System.Windows.Forms;

using System.Runtime.InteropServices;//用于后面的  COPYDATASTRUCT结构

namespace ImeDecrypt
{
    public class WinMessageHelper
    {
        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(
            int hWnd, // handle to destination window
            int Msg, // message
            int wParam, // first message parameter
            ref COPYDATASTRUCT lParam // second message parameter
        );
        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        private static extern int FindWindow(string lpClassName, string lpWindowName);

        public const int WM_COPYDATA = 0x004A;//String msg

        public static void Send(string windowReceiveTitle, string strData)
        {
            // A null class name matches any window class; 0 means no window has this title, and
            // nothing is sent.
            int hWnd = FindWindow(null, windowReceiveTitle);
            if (hWnd != 0)
            {
                byte[] bytes = System.Text.Encoding.Default.GetBytes(strData);
                // Byte count in the ANSI code page plus one for the terminating null that LPStr
                // marshaling adds.
                int len = bytes.Length + 1;
                COPYDATASTRUCT cdata;
                cdata.dwData = (IntPtr)100;
                cdata.lpData = strData;
                cdata.cbData = len;
                // SendMessage blocks until the receiving window has processed the message, so the
                // marshaled string stays valid during the copy.
                SendMessage(hWnd, WM_COPYDATA, 0, ref cdata);
            }
        }

        public static string Receive(ref Message m)
        {
            // Valid only while handling a WM_COPYDATA message; lpData is marshaled back from ANSI
            // text.
            COPYDATASTRUCT cdata = (COPYDATASTRUCT)m.GetLParam(typeof(COPYDATASTRUCT));
            return cdata.lpData;
        }

    }

    /// <summary>
    /// Field order and types follow the Win32 COPYDATASTRUCT layout, which the default sequential
    /// struct layout keeps.
    /// </summary>
    public struct COPYDATASTRUCT
    {
        public IntPtr dwData;
        public int cbData;
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpData;
    }
}
