using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace Update
{
    public class General
    {
        /// <summary>
        /// 判断给出路径是否是空的文件夹
        /// </summary>
        /// <param name="path">路径</param>
        /// <returns></returns>
        public static bool IsNullDir(string path) => Directory.GetDirectories(path).Length == 0 && Directory.GetFiles(path).Length == 1;

        /// <summary>
        /// 创建父路径
        /// </summary>
        /// <param name="filename"></param>
        public static void CreateParent(string filename)
        {
            var dirinfo = new DirectoryInfo(filename);
            var stack = new Stack<DirectoryInfo>();
            while (true)
            {
                if (dirinfo.Parent is null) break;
                stack.Push(dirinfo.Parent);
                dirinfo = dirinfo.Parent;
            }
            foreach (var parent in stack)
            {
                if (!parent.Exists)
                {
                    parent.Create();
                }
            }
        }

        /// <summary>
        /// 获取LocalLow路径
        /// </summary>
        /// <returns></returns>
        public static string GetLocalLowPath()
        {
            var dir = new DirectoryInfo(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData));
            return Path.Combine(dir.Parent.FullName, "LocalLow");
        }

        /// <summary>
        /// 反应文件信息的一个方法
        /// </summary>
        /// <param name="fileInfos"></param>
        /// <param name="dirinfo"></param>
        private static void AddFile(List<FileInfo> fileInfos, DirectoryInfo dirinfo)
        {
            foreach (var fsystem in dirinfo.GetFileSystemInfos())
            {
                if (fsystem is FileInfo)
                {
                    switch (fsystem.Extension.ToUpper())
                    {
                        case ".PDB":
                        case ".XML":
                        case "":
                            continue;
                        default:
                            fileInfos.Add((FileInfo)fsystem);
                            break;
                    }
                }
                else
                {
                    switch (fsystem.Name)
                    {
                        case "GPUCache":
                        case "blob_storage":
                        case "TempFile":
                        case "UpdateFile":
                        case "locales":
                        case "libvlc":
                        case "swiftshader":
                        case "x86":
                        case "x64":
                            continue;
                        default:
                            AddFile(fileInfos, new DirectoryInfo(fsystem.FullName));
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 获取所有信息
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static List<Manager.FInfo> GetFInfoList(string path)
        {
            if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                path += Path.DirectorySeparatorChar;
            }
            var fileinfoList = GetFileInfos(path);
            var fInfos = new List<Manager.FInfo>();
            foreach (var item in fileinfoList)
            {
                fInfos.Add(new Manager.FInfo
                {
                    FilePath = item.FullName.Replace(path, ""),
                    MD5 = PwdWordHash.HashMD5String(item.FullName, IsFileOrString.IsFile),
                    FileName = item.Name
                });
            }
            return fInfos;
        }

        /// <summary>
        /// 遍历文件
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static List<FileInfo> GetFileInfos(string path)
        {
            var fileInfos = new List<FileInfo>();
            var maindir = new DirectoryInfo(path);
            if (!maindir.Exists)
            {
                return fileInfos;
            }
            AddFile(fileInfos, maindir);
            return fileInfos;
        }

        public static void CopyDirectory(string sourcePath, string destinationPath)
        {
            DirectoryInfo info = new DirectoryInfo(sourcePath);
            if (!Directory.Exists(destinationPath))
            {
                Directory.CreateDirectory(destinationPath);
            }
            foreach (FileSystemInfo fsi in info.GetFileSystemInfos())
            {
                string destName = Path.Combine(destinationPath, fsi.Name);
                if (fsi is FileInfo)
                    File.Move(fsi.FullName, destName);
                else
                {
                    Directory.CreateDirectory(destName);
                    CopyDirectory(fsi.FullName, destName);
                }
            }
        }
    }
}
