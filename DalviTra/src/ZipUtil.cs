/*
 * Packs and unpacks archives with DotNetZip, using UTF-8 entry names. Unzip replaces a folder with
 * an archive's contents, and Zip writes files flat into a new archive. The two ZipIncremental
 * overloads bring an existing archive in line with a file list or a directory tree by updating,
 * removing and adding entries, then saving in place. The directory overload first has
 * CheckFolderFile fill the static pathList with each path and its archive folder prefix, then
 * matches entries against that list, so calls of it share that state and must not overlap.
 */
using Ionic.Zip;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class ZipUtil
{
    public static void Unzip(string zipFilePath, string location, string password = null)
    {
        //删除目标文件夹
        if (Directory.Exists(location))
            Directory.Delete(location, true);
        Directory.CreateDirectory(location);

        ReadOptions options = new ReadOptions();
        options.Encoding = Encoding.UTF8;
        using (ZipFile temp = ZipFile.Read(zipFilePath, options))
        {
            if (!string.IsNullOrEmpty(password))
                temp.Password = password;
            foreach (ZipEntry entry in temp)
            {
                // Entries whose resolved path falls outside location are skipped, for example
                // ../a.txt or an absolute name.
                if (!IsInsideFolder(location, entry.FileName))
                    continue;
                if (!string.IsNullOrEmpty(password))
                    entry.ExtractWithPassword(location, ExtractExistingFileAction.OverwriteSilently, password);
                else
                    entry.Extract(location, ExtractExistingFileAction.OverwriteSilently);
            }
            temp.Dispose();
        }
    }

    private static bool IsInsideFolder(string folder, string entryName)
    {
        // The trailing separator stops a sibling folder such as out2 from matching a base named
        // out. The comparison ignores case.
        string basePath = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string targetPath = Path.GetFullPath(Path.Combine(basePath, entryName));
        return targetPath.StartsWith(basePath, System.StringComparison.OrdinalIgnoreCase);
    }

    //文件糅合
    public static void Zip(string zipFileName, params string[] files)
    {
        //命名带上文件名的时候，要把目录也带上
        Directory.CreateDirectory(Path.GetDirectoryName(zipFileName));
        using (ZipFile zipFile = new ZipFile(Encoding.UTF8))
        {
            foreach (var file in files)
            {
                // An empty directory path puts every file at the archive root, keyed only by its
                // file name.
                zipFile.AddFile(file, "");
            }
            zipFile.Save(zipFileName);
        }
    }

    public static bool IsZipFile(string zipFilePath)
    {
        return FileManager.IsFileExist(zipFilePath) && ZipFile.IsZipFile(zipFilePath);
    }

    public static void ZipIncremental(string zipFileName, params string[] files)
    {
        if (!IsZipFile(zipFileName))
        {
            Zip(zipFileName, files);
            return;
        }

        // Entries match inputs by exact, case-sensitive file name. Example: archive {a.txt, b.txt}
        // with files [x\a.txt, y\c.txt] updates a.txt, removes b.txt and adds c.txt. Removals wait
        // until after the loop so that indexes into zipFile stay valid.
        var zipFile = ZipFile.Read(zipFileName);
        //更新已有的，先删掉不要的，添加新的
        Dictionary<int, string> filterFileDic = new Dictionary<int, string>();
        List<ZipEntry> entrys = new List<ZipEntry>();
        for (int i = 0; i < zipFile.Count; i++)
        {
            var entry = zipFile[i];
            bool has = false;
            for (int j = 0; j < files.Length; j++)
            {
                var fileName = Path.GetFileName(files[j]);
                if (entry.FileName.Equals(fileName))
                {
                    has = true;
                    // This records the inputs already present, so the add loop below skips them.
                    filterFileDic[j] = fileName;
                    //修改的时候将数据读取出来
                    var txt = FileManager.ReadFile(files[j]);
                    zipFile.UpdateEntry(entry.FileName, txt);
                    break;
                }
            }

            if (!has)
            {
                entrys.Add(entry);
            }
        }

        for (int i = 0; i < entrys.Count; i++)
        {
            zipFile.RemoveEntry(entrys[i]);
        }

        for (int i = 0; i < files.Length; i++)
        {
            if (!filterFileDic.ContainsKey(i))
                zipFile.AddFile(files[i], "");
        }


        // Save without a name writes back to the file that was read.
        zipFile.Save();
        zipFile.Dispose();
    }


    public static void ZipIncremental(string zipFileName, string directoryPaht)
    {
        // The static state is reset so that paths from an earlier call do not remain in pathList.
        rootpath = string.Empty;
        pathList.Clear();
        CheckFolderFile(directoryPaht, string.Empty);
        if (!IsZipFile(zipFileName))
        {
            var files = new List<string>();
            foreach (var item in pathList)
            {
                files.Add(item.Path);
            }
            Zip(zipFileName, files.ToArray());
            return;
        }

        var zipFile = new ZipFile(zipFileName, Encoding.UTF8);
        //更新已有的，先删掉不要的，添加新的
        List<ZipEntry> entrys = new List<ZipEntry>();
        for (int i = 0; i < zipFile.Count; i++)
        {
            var entry = zipFile[i];
            bool has = false;
            for (int j = 0; j < pathList.Count; j++)
            {
                var fileName = string.Empty;
                fileName = pathList[j].ParentPath + Path.GetFileName(pathList[j].Path);
                // A name ending in '/' is a folder entry. It is compared without the slash against
                // ParentPath plus the folder name.
                if (entry.FileName[entry.FileName.Length - 1] == '/')
                {
                    if (entry.FileName.Substring(0, entry.FileName.Length - 1).Equals(fileName))
                    {
                        has = true;
                        break;
                    }
                }
                else
                {
                    if (entry.FileName.Equals(fileName))
                    {
                        has = true;
                        // Only these three names get fresh bytes; any other matched file keeps its
                        // archived content.
                        if (entry.FileName == "data" || entry.FileName == "resource" || entry.FileName == "ModelInfo")
                            zipFile.UpdateEntry(entry.FileName, File.ReadAllBytes(pathList[j].Path));
                    }
                }
            }
            CheckFile tmpFile = null;
            if (entry.FileName[entry.FileName.Length - 1] == '/')
            {
                var name = entry.FileName.Substring(0, entry.FileName.Length - 1);
                tmpFile = pathList.Find(e => name.Equals(e.ParentPath + Path.GetFileName(e.Path)));
            }
            else
            {
                tmpFile = pathList.Find(e => entry.FileName.Equals(e.ParentPath + Path.GetFileName(e.Path)));
            }

            // Removing the matched item leaves pathList holding only paths the archive lacks,
            // which the last loop adds. When nothing matched, Remove receives null and changes
            // nothing.
            pathList.Remove(tmpFile);
            if (!has)
            {
                entrys.Add(entry);
            }
        }

        for (int i = 0; i < entrys.Count; i++)
        {
            zipFile.RemoveEntry(entrys[i]);
        }

        for (int i = 0; i < pathList.Count; i++)
        {
            // Each path becomes a folder entry or a file entry depending on what exists on disk
            // now.
            if(Directory.Exists(pathList[i].Path))
                 zipFile.AddDirectoryByName(pathList[i].ParentPath + Path.GetFileName(pathList[i].Path));
            if (File.Exists(pathList[i].Path))
                zipFile.AddEntry(pathList[i].ParentPath + Path.GetFileName(pathList[i].Path), File.ReadAllBytes(pathList[i].Path));
        }

        zipFile.Save();
        zipFile.Dispose();
    }


    static string rootpath = string.Empty;
    static List<CheckFile> pathList = new List<CheckFile>();
    public class CheckFile
    {
        public string Path { get; set; }
        public string ParentPath { get; set; }
    }
    /// <summary>
    /// Fills pathList with CheckFile items whose ParentPath is the folder prefix inside the
    /// archive. Example: a root R holding f1, A\f2 and A\B\f3 yields the folder entries A/B and A
    /// plus the files A/f2, A/B/f3 and f1. The first call sets rootpath, which later calls use to
    /// build relative paths.
    /// </summary>
    private static void CheckFolderFile(string path, string parentPath)
    {
        if (string.IsNullOrEmpty(rootpath))
        {
            // The full form without a trailing separator, as the FullName of the folders below.
            rootpath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }
        var di = new DirectoryInfo(path);
        var directories = di.GetDirectories();

        if (!string.IsNullOrEmpty(parentPath))
        {
            parentPath = parentPath + "/" + di.Name + "/";
        }

        foreach (var item in directories)
        {
            var subDirectories = item.GetDirectories();
            if (subDirectories.Length > 0)
            {
                foreach (var subDirectory in subDirectories)
                {
                    string temp = string.Empty;
                    if (string.IsNullOrEmpty(parentPath))
                    {
                        // A grandchild folder is recursed with its parent's name, so its own files
                        // and subfolders get prefixes under that name.
                        CheckFolderFile(subDirectory.FullName, item.Name);
                        temp = item.Name + "/";
                    }
                    else
                    {
                        CheckFolderFile(subDirectory.FullName, parentPath + item.Name);
                        temp = parentPath + item.Name + "/";
                    }

                    pathList.Add(new CheckFile() { Path = subDirectory.FullName, ParentPath = temp });
                }
            }
            // This is the path relative to the root with the leading separator removed. With
            // slashes it becomes the prefix for this folder's files, e.g. R\A\C gives A/C/.
            string tempStr = item.FullName.Replace(rootpath, "").Substring(1);
            pathList.Add(new CheckFile() { Path = item.FullName, ParentPath = parentPath });
            var files = item.GetFiles();
            foreach (var file in files)
            {
                pathList.Add(new CheckFile() { Path = file.FullName, ParentPath = tempStr.Replace("\\", "/") + "/" });
            }
        }
        var fileInfos = di.GetFiles();
        foreach (var item in fileInfos)
        {
            pathList.Add(new CheckFile() { Path = item.FullName, ParentPath = parentPath });
        }
    }
}
