using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Update
{
    public static class Program
    {
        private static string _exeDir = AppDomain.CurrentDomain.BaseDirectory;

        private static string _startExePath = Path.Combine(_exeDir, "DalviTraUpdate.exe");

        private static EventLog log = new EventLog() { Source = Path.GetFileNameWithoutExtension("DalviTraUpdate.exe") };

        [STAThread]
        static void Main(string[] args)
        {
            if (args.Contains("-I") || args.Contains("-ID"))
            {
                if (!IsAdmin())
                {
                    var pro = new ProcessStartInfo();
                    pro.FileName = _startExePath;
                    pro.Arguments = string.Join(" ", args);
                    pro.Verb = "runas";

                    try
                    {
                        Process.Start(pro);
                    }
                    catch
                    {
                        
                    }

                    return;
                }
                var app = new SingleInstanceManager();
                app.Run(args);
            }
            else
            {
                var app = new SingleInstanceManager();
                app.Run(args);
            }
        }

        public static bool CheckFolderPermissions(string dirPath, FileSystemRights accessType)
        {
            bool hasPermission = false;
            try
            {
                var authRules = Directory.GetAccessControl(dirPath).GetAccessRules(true, true, typeof(NTAccount));
                foreach (FileSystemAccessRule item in authRules)
                {
                    if ((item.FileSystemRights & accessType) > 0)
                    {
                        hasPermission = true;
                        break;
                    }
                }
            }
            catch
            {
                hasPermission = false;
            }

            return hasPermission;
        }

        private static bool IsAdmin()
        {
            try
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Guid.NewGuid().ToString());
                using (new StreamWriter(path)) { }

                if (File.Exists(path))
                {
                    File.Delete(path);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
