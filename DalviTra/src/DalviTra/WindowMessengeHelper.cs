/*
 * Finds the main window of the process named DalviTra and sends it a string through Win32
 * SendMessage. The window handle is cached in a static field. SendWith packs a name, data and tag
 * into a WindowMessengerModel and serializes it with fastJSON. Any failure during lookup or
 * sending is swallowed silently.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace DalviTra
{
    public class WindowMessengerModel
    {
        public string name;//订阅方的名称
        public object data;//消息数据
        public string tag;//标示是发给哪个窗口的
    }

    /// <summary>
    /// 窗口消息广播中心，允许不同窗口之间进行消息交流
    /// </summary>
    public class WindowMessengeHelper
    {

        public const int WM_OPEN_QJFile = 0x4A;
        public const int WM_DalviTra_Messenge = 0x4B;
        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref OpenDataStruct lParam);  //申明SendMessage方法
        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        public static IntPtr DalviTraWindowHandle = new IntPtr(0);

        /// <summary>
        /// 获取客户端窗口句柄
        /// </summary>
        private static void GetDalviTraWindowHandle()
        {
            // The handle is looked up only while it is zero. Once found, it is reused for every
            // later send without checking that the window still exists. If no process matches, or
            // the process has no main window, the handle stays zero and the search repeats on the
            // next send.
            if (DalviTraWindowHandle == new IntPtr(0))//获得程序主窗口的指针
            {
                Process[] pro = Process.GetProcesses();//获得本机所有的进程
                for (int i = 0; i < pro.Length; i++)
                {
                    if (pro[i].ProcessName.Equals("DalviTra") && pro[i].MainWindowHandle != IntPtr.Zero)
                    {
                        DalviTraWindowHandle = pro[i].MainWindowHandle;//找到制定的进程
                        break;
                    }
                }
            }

        }


        private static void Send(string strMsg, int type)
        {
            try
            {
                GetDalviTraWindowHandle();
                byte[] arr = Encoding.Default.GetBytes(strMsg);
                int len = arr.Length;
                OpenDataStruct odStruct;
                odStruct.dwData = IntPtr.Zero;
                // cbData is the string's byte length in the system default code page plus one. For
                // example, "ab" encodes to 2 bytes, giving 3.
                odStruct.cbData = len + 1;
                odStruct.lpData = strMsg;

                SendMessage(DalviTraWindowHandle, type, IntPtr.Zero, ref odStruct);
            }
            catch
            {

            }
        }

        public static void SendWith(string name, object data, string tag = null)
        {
            WindowMessengerModel msg = new WindowMessengerModel();
            msg.name = name;
            msg.data = data;
            msg.tag = tag;

            string json = fastJSON.JSON.ToJSON(msg);
            Send(json, WM_OPEN_QJFile);
        }
       
    }
}
