/*
 * Runs the application as a single instance, with a named mutex as the marker. A second launch
 * finds the running process with the same executable path, brings its main window forward, passes
 * its first command-line argument over WM_COPYDATA through WinMessageHelper, and exits. The first
 * launch opens FormInterface when there are no arguments, or FormMain with the first argument.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Reflection;
using StringProtection;

namespace ImeDecrypt
{
    static class Program
    {
        [DllImport("User32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("User32.dll", EntryPoint = "ShowWindowAsync")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);

        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // createdNew is false when another process already holds a mutex of this name.
            Mutex mutex = new System.Threading.Mutex(false, MethodNameHelper.MethodName(6442), out bool createdNew);
            if (!createdNew)
            {
                Process process = GetExistProcess();
                if (process != null)
                {
                    // 将已有的实例前置
                    SetForegroud(process);
                    // 向已有的实例发送自定义数据（命令行参数）
                    if (args.Length > 0)
                    {
                        // Goes to the window whose title matches the first string, with the
                        // argument prefixed by a second string.
                        WinMessageHelper.Send(MethodNameHelper.MethodName(4670), MethodNameHelper.MethodName(3186) + args[0]);
                    }
                }
                // No message loop is running yet, so it is the return that ends this process.
                System.Windows.Forms.Application.Exit();
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            //显示主界面
            if (args.Length == 0)
                Application.Run(new FormInterface());
            else
                Application.Run(new FormMain(args[0]));
            // Keeps the mutex reachable until Run returns; otherwise it could be collected while
            // the app runs, and a later launch would no longer see it.
            GC.KeepAlive(mutex);
        }
        //检索指定的实例在本地计算机上的过程。
        private static Process GetExistProcess()
        {
            //当前进程
            Process current = Process.GetCurrentProcess();
            //按照由此 Process 组件所表示的进程关联名称(进程名称)，创建一个新的Process**组件数组，并将它们与本地计算机上的资源相关联。
            foreach (Process process in Process.GetProcessesByName(current.ProcessName))
            {
                //Loop through the Processes, checking to see if their .Id and Module name match
                if ((process.Id != current.Id) && (Assembly.GetExecutingAssembly().Location == process.MainModule.FileName))
                {
                    //返回第一个成功找到
                    return process;
                }
            }
            // Null when no other process with the same name runs from this executable path.
            return null;
        }
        //激活指定的进程
        private static void SetForegroud(Process instance)
        {
            IntPtr mWnd = instance.MainWindowHandle;
            // MainWindowHandle is zero when the process has no main window, and then nothing is
            // done.
            if (mWnd != IntPtr.Zero)
            {
                //Process windows can be hidden by other windows. The SetForegroundWindow API Call will bring a process' window to the foreground.
                ShowWindowAsync(mWnd, 1);
                // ShowWindowAsync with 1 (SW_SHOWNORMAL) above restores a minimised window before
                // it is brought to the front.
                SetForegroundWindow(mWnd);
            }
        }
    }
}
