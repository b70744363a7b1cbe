/*
 * Static helpers for the app's local files: they classify paths by extension, show WPF open and
 * save dialogs filtered by a LocalFileType, list, size, copy, move and delete files and folders,
 * and build paths under a per-user data root. That root is computed lazily in GetPersistentPath
 * from the LocalLow folder (or LocalApplicationData) and cached in PersistentPath, and the first
 * getter that resolves it also creates the Temp and QjCache subfolders. Presentation helpers
 * resolve names against the unzip_path of PrepareVM.Instance.PresentationDbModel and give null or
 * false when none is loaded. Several write and delete helpers catch exceptions and log them
 * through LogHelper instead of throwing, and the bool-returning ones report false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using DalviTra;

/// <summary>
/// 文件管理器，可操作文件等的方法
/// </summary>
public class FileManager
{
    private static object locobj = new object();
    /// <summary>
    /// File categories shared by GetFileType and the two dialog methods; NotFound is 0, AllFile is
    /// 1 and the rest count up from there. GetFileType never returns AllFile, Resource or
    /// DalvitraOrPPT, which exist only to pick a dialog filter.
    /// </summary>
    public enum LocalFileType
    {
        NotFound = 0,
        /// <summary>任意文件</summary>
        AllFile = 1,
        /// <summary>图片</summary>
        Picture,
        /// <summary>动图</summary>
        GifPicture,
        /// <summary>音频</summary>
        Audio,
        /// <summary>视频</summary>
        Video,
        /// <summary>混合资源</summary>
        Resource,
        /// <summary>趣教课件</summary>
        Dalvitra,
        /// <summary>PPT</summary>
        PPT,
        /// <summary>Word文档</summary>
        Word,
        /// <summary>资源压缩包</summary>
        Zip,
        /// <summary>趣教课件或PPT</summary>
        DalvitraOrPPT
    }
    #region 持久化根目录
    /// <summary>
    /// Root folder for persisted data, filled on the first GetPersistentPath call and reused
    /// afterwards. Because it is public, a value assigned from outside is used as-is and skips the
    /// folder creation done on that first call.
    /// </summary>
    public static string PersistentPath;
    #endregion

    #region 读取TXT文件
    /// <summary>
    /// 读取TXT文件，返回内容，如果文件不存在返回null
    /// </summary>
    public static string ReadFile(string filePath)
    {
        // Returns null for a missing file but an empty string for an existing empty one, so
        // callers can tell the two apart. The StreamReader uses its default encoding with
        // byte-order-mark detection.
        FileInfo fi = new FileInfo(filePath);
        string content = "";
        if (fi.Exists)
        {
            using (StreamReader sr = new StreamReader(filePath))
            {
                content = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();
            }
            return content;
        }
        else
        {
            return null;
        }
    }
    #endregion

    #region 文件是否存在
    /// <summary>
    /// 文件是否存在
    /// </summary>
    public static bool IsFileExist(string fullPath)
    {
        return File.Exists(fullPath);
    }

    /// <summary>
    /// 文件夹是否存在
    /// </summary>
    public static bool IsDirectoryExist(string fullPath)
    {
        return Directory.Exists(fullPath);
    }
    #endregion

    #region 获得文件类型
    /// <summary>
    /// 根据文件路径判断文件类型
    /// </summary>
    public static LocalFileType GetFileType(string path)
    {
        if (!string.IsNullOrEmpty(path))
        {
            // Matching is case-insensitive on the end of the whole path, so "C:/a/PHOTO.JPG" gives
            // Picture. The branches are checked in order and the first match wins; an unlisted
            // extension, or a null or empty path, falls through to NotFound.
            if (path.EndsWith(".png", StringComparison.CurrentCultureIgnoreCase) || path.EndsWith(".jpg", StringComparison.CurrentCultureIgnoreCase) || path.EndsWith(".jpeg", StringComparison.CurrentCultureIgnoreCase) || path.EndsWith(".bmp", StringComparison.CurrentCultureIgnoreCase))
            {
                return LocalFileType.Picture;
            }
            else if (path.EndsWith(".gif", StringComparison.CurrentCultureIgnoreCase))
            {
                return LocalFileType.GifPicture;
            }
            else if (path.EndsWith(".mp3", StringComparison.CurrentCultureIgnoreCase) || path.EndsWith(".wav", StringComparison.CurrentCultureIgnoreCase) || path.EndsWith(".wma", StringComparison.CurrentCultureIgnoreCase))
            {
                return LocalFileType.Audio;
            }
            else if (path.EndsWith(".mp4", StringComparison.CurrentCultureIgnoreCase) || path.EndsWith(".mkv", StringComparison.CurrentCultureIgnoreCase) || path.EndsWith(".mov", StringComparison.CurrentCultureIgnoreCase) || path.EndsWith(".avi", StringComparison.CurrentCultureIgnoreCase) || path.EndsWith(".wmv", StringComparison.CurrentCultureIgnoreCase) || path.EndsWith(".flv", StringComparison.CurrentCultureIgnoreCase) || path.EndsWith(".3gp", StringComparison.CurrentCultureIgnoreCase) || path.EndsWith(".rm", StringComparison.CurrentCultureIgnoreCase) || path.EndsWith(".rmvb", StringComparison.CurrentCultureIgnoreCase) || path.EndsWith(".mpg", StringComparison.CurrentCultureIgnoreCase) || path.EndsWith(".mpeg", StringComparison.CurrentCultureIgnoreCase) || path.EndsWith(".ogg", StringComparison.CurrentCultureIgnoreCase) || path.EndsWith(".ogm", StringComparison.CurrentCultureIgnoreCase) || path.EndsWith(".asf", StringComparison.CurrentCultureIgnoreCase))
            {
                return LocalFileType.Video;
            }
            else if (path.EndsWith(".qj", StringComparison.CurrentCultureIgnoreCase))
            {
                return LocalFileType.Dalvitra;
            }
            else if (path.EndsWith(".ppt", StringComparison.CurrentCultureIgnoreCase) || path.EndsWith(".pptx", StringComparison.CurrentCultureIgnoreCase))
            {
                return LocalFileType.PPT;
            }
            else if (path.EndsWith(".doc", StringComparison.CurrentCultureIgnoreCase) || path.EndsWith(".docx", StringComparison.CurrentCultureIgnoreCase) || path.EndsWith(".word", StringComparison.CurrentCultureIgnoreCase))
            {
                return LocalFileType.Word;
            }
            else if (path.EndsWith(".zip", StringComparison.CurrentCultureIgnoreCase) || path.EndsWith(".rar", StringComparison.CurrentCultureIgnoreCase))
            {
                return LocalFileType.Zip;
            }
        }
        return LocalFileType.NotFound;
    }

    public static string GetFileExtName(string name,string defaultExtName="")
    {
        // The dot only counts if it comes after the last forward or back slash and is not the
        // final character. For example "a.txt" gives "txt", while "dir.v1/file" and "a." give
        // defaultExtName.
        int dotIndex = name.LastIndexOf('.');
        if (dotIndex >= 0 && name.Length > dotIndex + 1 && dotIndex > name.LastIndexOf('/') && dotIndex > name.LastIndexOf("\\"))
        {
            return name.Substring(dotIndex + 1);
        }
        else
        {
            return defaultExtName;
        }
    }
    #endregion

    #region 获取目录下的所有文件和目录
    //获得目录下所有文件名及后缀，不包含子目录
    public static List<string> GetFileListFromDirectory(string path)
    {
        List<string> list = new List<string>();

        DirectoryInfo directoryInfo = new DirectoryInfo(path);

        var files = directoryInfo.GetFiles();

        foreach (var item in files)
        {
            list.Add(item.Name);
        }

        return list;
    }

    //获得目录下所有文件名及后缀，包含子目录
    public static List<string> GetAllFileSubPathsFromDirectory(string path, string originalPath = null)
    {
        // A trailing separator is added so that the prefix computed below ends with a separator,
        // and the returned entries then come out without a leading one.
        if (!path.EndsWith("/") && !path.EndsWith("\\"))
        {
            path = path + "/";
        }
        if (originalPath == null)
        {
            //与子项的FullName同一写法，才能去掉前缀
            originalPath = new DirectoryInfo(path).FullName;
        }
        List<string> list = new List<string>();
        DirectoryInfo directoryInfo = new DirectoryInfo(path);
        // A missing directory gives an empty list rather than an exception.
        if (directoryInfo.Exists)
        {
            var files = directoryInfo.GetFiles();

            foreach (var item in files)
            {
                list.Add(item.FullName.Replace(originalPath, ""));
            }
            var subDirectories = directoryInfo.GetDirectories();
            foreach(var subDirectory in subDirectories)
            {
                // Depth-first: a directory's own files are listed before the files of each
                // subdirectory.
                list.AddRange(GetAllFileSubPathsFromDirectory(subDirectory.FullName, originalPath));
            }
        }
        return list;
    }

    //获得目录下所有文件夹名,不包含子目录
    public static List<string> GetDirectoryListFromDirectory(string path)
    {

        List<string> list = new List<string>();

        DirectoryInfo directoryInfo = new DirectoryInfo(path);

        var directoryList = directoryInfo.GetDirectories();

        if (directoryList != null)
        {
            foreach (var item in directoryList)
            {
                // A "/" is appended to each folder name so callers can tell folders from the file
                // names given by GetFileListFromDirectory.
                list.Add(item.Name + "/");
            }
        }

        return list;
    }
    #endregion

    #region 遍历目录
    // 返回文件的大小(KB)
    public static int GetFileLength(string path)
    {
        FileInfo info = new FileInfo(path);
        if (!info.Exists)
        {
            return 0;
        }
        // Integer division truncates to whole kilobytes: 1500 bytes gives 1, and anything under
        // 1024 bytes gives 0, as does a missing file.
        return (int)(info.Length / 1024);
    }

    // 返回目录的大小
    public static long GetDirectoryLength(string path)
    {
        // Returns the total in bytes, not kilobytes, summing this folder's files and then
        // recursing into each subfolder. A missing folder counts as 0.
        DirectoryInfo dInfo = new DirectoryInfo(path);
        if (!dInfo.Exists)
            return 0;
        long leng = 0;
        // 添加文件的大小
        foreach (FileInfo fInfo in dInfo.GetFiles())
        {
            leng += fInfo.Length;
        }
        // 添加子文件夹的大小
        DirectoryInfo[] dis = dInfo.GetDirectories();
        if (dis.Length > 0)
        {
            for (int i = 0; i < dis.Length; i++)
            {
                leng += GetDirectoryLength(dis[i].FullName);
            }
        }
        return leng;
    }
    #endregion

    #region 按照条件打开文件对话框
    /// <summary>
    /// 导入文件时选择文件资源
    /// </summary>
    public static string ImportFileByType(LocalFileType type)
    {
        string filter = null;
        string title = null;
        // Types with no case here (NotFound, AllFile, Word, Zip) leave filter and title null, and
        // the dialog is still shown with those null values.
        switch (type)
        {
            case LocalFileType.Picture:
                filter = "图片文件 (*.png;*.jpg;*.jpeg;*.bmp)|*.png;*.jpg;*.jpeg;*.bmp";
                title = "选择图片";
                break;
            case LocalFileType.GifPicture:
                filter = "动图文件 (*.gif)|*.gif";
                title = "选择动图";
                break;
            case LocalFileType.Audio:
                filter = "音频文件 (*.mp3;*.wav;*.wma)|*.mp3;*.wav;*.wma";
                title = "选择音频";
                break;
            case LocalFileType.Video:
                filter = "视频文件 (*.mp4;*.mov;*.avi;*.mkv;*.wmv;*.flv;*.3gp;*.rm;*.rmvb;*.mpg;*.mpeg;*.ogg;*.ogm;*.asf)|*.mp4;*.mov;*.avi;*.mkv;*.asf;*.wmv;*.flv;*.3gp;*.rm;*.rmvb;*.mpg;*.mpeg;*.ogg;*.ogm;*.asf";
                title = "选择视频";
                break;
            case LocalFileType.Resource:
                // Appending to null starts from an empty string. This builds five label|pattern
                // pairs joined by "|", and the combined "all resources" entry comes first, so it
                // is the filter selected when the dialog opens.
                filter += "资源文件 (*.png;*.jpg;*.jpeg;*.bmp;*.mp3;*.wav;*.wma;*.mp4;*.mov;*.avi;*.mkv;*.wmv;*.flv;*.3gp;*.rm;*.rmvb;*.mpg;*.mpeg;*.ogg;*.ogm;*.asf;*.gif)|*.png;*.jpg;*.jpeg;*.bmp;*.mp3;*.wav;*.wma;*.mp4;*.mov;*.avi;*.mkv;*.wmv;*.flv;*.3gp;*.rm;*.rmvb;*.mpg;*.mpeg;*.ogg;*.ogm;*.asf;*.gif|";
                filter += "图片文件 (*.png;*.jpg;*.jpeg;*.bmp)|*.png;*.jpg;*.jpeg;*.bmp|";
                filter += "音频文件 (*.mp3;*.wav;*.wma)|*.mp3;*.wav;*.wma|";
                filter += "动图文件 (*.gif)|*.gif|";
                filter += "视频文件 (*.mp4;*.mov;*.avi;*.mkv;*.wmv;*.flv;*.3gp;*.rm;*.rmvb;*.mpg;*.mpeg;*.ogg;*.ogm;*.asf)|*.mp4;*.mov;*.avi;*.mkv;*.asf;*.wmv;*.flv;*.3gp;*.rm;*.rmvb;*.mpg;*.mpeg;*.ogg;*.ogm;*.asf";
                title = "本地资源";
                break;
            case LocalFileType.Dalvitra:
                filter = "趣教课件 (*.qj)|*.qj";
                title = "选择趣教课件";
                break;
            case LocalFileType.PPT:
                filter = "趣教课件 (*.ppt;*.pptx)|*.ppt;*.pptx";
                title = "选择趣教课件";
                break;
            case LocalFileType.DalvitraOrPPT:
                filter = "趣教课件 (*.qj;*.ppt;*.pptx)|*.qj;*.ppt;*.pptx";
                title = "选择趣教课件";
                break;
        }
        var openFileDialog = new Microsoft.Win32.OpenFileDialog();
        openFileDialog.Title = title;
        openFileDialog.Filter = filter;
        // ShowDialog returns a nullable bool, so comparing with true treats both cancel (false)
        // and null as no selection and leads to the null return.
        var result = openFileDialog.ShowDialog();
        if (result == true)
        {
            return openFileDialog.FileName;
        }
        return null;
    }


    /// <summary>
    /// 导出文件时选择保存路径
    /// </summary>
    public static string ExportFileByType(LocalFileType type, string fileName = "")
    {
        string filter = null;
        string title = null;
        // Same filter scheme as ImportFileByType, but this switch also covers Word and Zip and has
        // no PPT or DalvitraOrPPT case, so those two get a null filter.
        switch (type)
        {
            case LocalFileType.Picture:
                filter = "图片文件 (*.png;*.jpg;*.jpeg;*.bmp)|*.png;*.jpg;*.jpeg;*.bmp";
                title = "导出图片";
                break;
            case LocalFileType.GifPicture:
                filter = "动图文件 (*.gif)|*.gif";
                title = "导出动图";
                break;
            case LocalFileType.Audio:
                filter = "音频文件 (*.mp3;*.wav;*.wma)|*.mp3;*.wav;*.wma";
                title = "导出音频";
                break;
            case LocalFileType.Video:
                filter = "视频文件 (*.mp4;*.mov;*.avi;*.mkv;*.wmv;*.flv;*.3gp;*.rm;*.rmvb;*.mpg;*.mpeg;*.ogg;*.ogm;*.asf)|*.mp4;*.mov;*.avi;*.mkv;*.asf;*.wmv;*.flv;*.3gp;*.rm;*.rmvb;*.mpg;*.mpeg;*.ogg;*.ogm;*.asf";
                title = "导出视频";
                break;
            case LocalFileType.Resource:
                filter += "资源文件 (*.png;*.jpg;*.jpeg;*.bmp;*.mp3;*.wav;*.wma;*.mp4;*.mov;*.avi;*.mkv;*.wmv;*.flv;*.3gp;*.rm;*.rmvb;*.mpg;*.mpeg;*.ogg;*.ogm;*.asf;*.gif)|*.png;*.jpg;*.jpeg;*.bmp;*.mp3;*.wav;*.wma;*.mp4;*.mov;*.avi;*.mkv;*.wmv;*.flv;*.3gp;*.rm;*.rmvb;*.mpg;*.mpeg;*.ogg;*.ogm;*.asf;*.gif|";
                filter += "图片文件 (*.png;*.jpg;*.jpeg;*.bmp)|*.png;*.jpg;*.jpeg;*.bmp|";
                filter += "音频文件 (*.mp3;*.wav;*.wma)|*.mp3;*.wav;*.wma|";
                filter += "动图文件 (*.gif)|*.gif|";
                filter += "视频文件 (*.mp4;*.mov;*.avi;*.mkv;*.wmv;*.flv;*.3gp;*.rm;*.rmvb;*.mpg;*.mpeg;*.ogg;*.ogm;*.asf)|*.mp4;*.mov;*.avi;*.mkv;*.asf;*.wmv;*.flv;*.3gp;*.rm;*.rmvb;*.mpg;*.mpeg;*.ogg;*.ogm;*.asf";
                title = "导出资源";
                break;
            case LocalFileType.Dalvitra:
                filter = "趣教课件 (*.qj)|*.qj";
                title = "导出趣教课件";
                break;
            case LocalFileType.Word:
                filter = "word资源 (*.doc;*.docx)|*.doc;*.docx";
                title = "导出Word";
                break;
            case LocalFileType.Zip:
                filter = "资源文件 (*.zip;*.rar)|*.zip;*.rar";
                title = "导出资源压缩包";
                break;
        }
        var saveFileDialog = new Microsoft.Win32.SaveFileDialog();
        saveFileDialog.Title = title;
        saveFileDialog.Filter = filter;
        // Pre-fills the suggested name; the empty default leaves the name box blank.
        saveFileDialog.FileName = fileName;
        var result = saveFileDialog.ShowDialog();
        if (result == true)
        {
            return saveFileDialog.FileName;
        }
        return null;
    }
    #endregion

    #region 系统路径
    /// <summary>
    /// 获得指定的路径
    /// </summary>
    public static string GetSystemFolderPath(Environment.SpecialFolder specialFolder)
    {
        return Environment.GetFolderPath(specialFolder);
    }
    #endregion

    #region 持久层文件
    /// <summary>
    /// 获得持久层的路径
    /// </summary>
    static string GetPersistentPath(string filePath)
    {
        // Runs only while the root is unset. The base folders are created at this point, so the
        // Temp and QjCache folders are ensured just once per process, on the first call, whichever
        // getter made it.
        if (PersistentPath == null)
        {
            PersistentPath = GetLocalLowPath();
            PersistentPath = Path.Combine(PersistentPath, "BraviLia");
            PersistentPath = Path.Combine(PersistentPath, "Dalvitra");

            // 创建基础的文件夹
            CreateParent(Path.Combine(PersistentPath, filePath));
            if (!Directory.Exists(Path.Combine(PersistentPath, "QjCache")))
                Directory.CreateDirectory(Path.Combine(PersistentPath, "QjCache"));
            if (!Directory.Exists(Path.Combine(PersistentPath, "Temp")))
                Directory.CreateDirectory(Path.Combine(PersistentPath, "Temp"));
        }
        return Path.Combine(PersistentPath, filePath);
    }

    // 由于write(path)之前不会创建文件夹, 所以先为其循环创建它的父路径
    public static void CreateParent(String filename)
    {
        // Walks up the Parent chain from the given path, pushing each ancestor onto a stack, then
        // creates them from the root down. For "C:/a/b/c.txt" it pushes C:/a/b, C:/a and C:/, and
        // the stack enumerates them as C:/, C:/a, C:/a/b. The path itself is never created.
        var info = new DirectoryInfo(filename);
        var parents = new Stack<DirectoryInfo>();

        while (true)
        {
            if (info.Parent == null)
                break;

            parents.Push(info.Parent);
            info = info.Parent;
        }

        foreach (var item in parents)
        {
            if (!item.Exists)
                item.Create();
        }
    }

    private static string GetLocalLowPath()
    {
        var currentPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        var currentDirecrtoyInfo = new DirectoryInfo(currentPath);
        // Takes the sibling "LocalLow" folder next to LocalApplicationData. When that folder does
        // not exist, LocalApplicationData itself is used as the base.
        var parentPath = currentDirecrtoyInfo.Parent.FullName;
        var lowPath = Path.Combine(parentPath, "LocalLow");

        if (Directory.Exists(lowPath))
            return lowPath;

        return currentPath;
    }

    public static string GetDBPath()
    {
        return GetPersistentPath("QjKetangbao.db");
    }

    /// <summary>
    /// A property rather than a method, but it resolves through GetPersistentPath like the other
    /// getters, so reading it can trigger the first-time folder setup.
    /// </summary>
    public static string GetUpdatePath
    {
        get
        {
            return GetPersistentPath("UpdateFile");
        }
    }

    public static string GetLogPath()
    {
        return GetPersistentPath("logFile.txt");
    }

    public static string GetWindowExChangePath()
    {
        return GetPersistentPath("exchange.args");
    }

    /// <summary>
    /// 获得Temp中间件路径
    /// </summary>
    /// <param name="fileName"></param>
    public static string GetTempPath(string fileName)
    {
        // Passing an empty name gives the Temp folder path itself, which ClearTempPath relies on.
        return GetPersistentPath("Temp/" + fileName);
    }
    /// <summary>
    /// 获得QjCache中间件路径
    /// </summary>
    /// <param name="fileName"></param>
    public static string GetQjCachePath(string fileName)
    {
        return GetPersistentPath("QjCache/" + fileName);
    }

    /// <summary>
    /// 程序当前目录
    /// </summary>
    /// <param name="fileName"></param>
    public static string GetRunPath(string fileName)
    {
        // Resolves against the process's current working directory, which can differ from the
        // executable's folder if it is changed at run time.
        return System.IO.Path.Combine(System.Environment.CurrentDirectory, fileName);
    }

    /// <summary>
    /// 获得更新程序的路径
    /// </summary>
    /// <param name="fileName"></param>
    public static string GetAppUpdateSetupPath(string fileName)
    {
        // This folder sits directly under LocalApplicationData, not under the LocalLow-based root,
        // and is created here on demand.
        string folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BraviLia");
        if (!Directory.Exists(folderPath))
        {
            Directory.CreateDirectory(folderPath);
        }
        return Path.Combine(folderPath, fileName);
    }

    /// <summary>
    /// 获得本地持久化账户路径
    /// </summary>
    public static string GetUserFilePath()
    {
        // With no signed-in user the folder name is "0", so files written without a user share
        // that folder.
        int userId = 0;
        if (UserInfo.User != null)
        {
            userId = UserInfo.User.user_id;
        }
        return FileManager.GetPersistentPath(userId + "");
    }

    /// <summary>
    /// 获得演示稿的路径
    /// </summary>
    /// <param name="fileName"></param>
    public static string GetPresentationPath(string fileName)
    {
        // Returns only a combined path and does not check that the file or folder exists.
        if (DalviTra.PrepareVM.Instance.PresentationDbModel == null)
        {
            return null;
        }
        return Path.Combine(DalviTra.PrepareVM.Instance.PresentationDbModel.unzip_path, fileName);
    }
    #endregion

    #region 文件写入
    /// <summary>
    /// 创建本地文件，成功返回true
    /// </summary>
    public static bool CreatFile(byte[] bytes, string savePath)
    {
        try
        {
            FileInfo fo = new FileInfo(savePath);
            // Creates the missing parent folders before the write. FileInfo.Create overwrites an
            // existing file, so old content is replaced, not appended to.
            if (!fo.Directory.Exists)
            {
                fo.Directory.Create();  //根目录不存在，创建
            }
            using (FileStream fs = fo.Create())  //创建此文件
            {
                fs.Write(bytes, 0, bytes.Length);    //将bytes写入到此文件
                fs.Close();
                fs.Dispose();
            }
        }
        catch (Exception error)
        {
            LogHelper.Log("文件创建失败：" + savePath + ":   " + error.ToString());
            return false;
        }
        return true;
    }

    #endregion

    #region 创建目录
    public static void CreateDirectory(string path)
    {
        // CreateParent only builds the ancestors, so the target folder itself is created on the
        // following line.
        CreateParent(path);
        if (!Directory.Exists(path))
            Directory.CreateDirectory(path);
    }
    #endregion

    #region 创建文件夹
    /// <summary>
    /// 当前可用的课件目录
    /// </summary>
    public static string CreateNewPresentationPath()
    {
        // Each new presentation gets a folder named by the current timestamp under the user
        // folder's Presentation subfolder, and the folder is created before the path is returned.
        string path = Path.Combine(FileManager.GetUserFilePath(), "Presentation/" + TimeHelper.GetTimeStamp(false));
        CreateDirectory(path);
        return path;
    }
    #endregion

    #region 拷贝 移动 删除文件
    public static bool CopyFileTo(string fromPath, string destFileName, bool ifCover = false)
    {
        try
        {
            FileInfo fromFileInfo = new FileInfo(fromPath);
            FileInfo destFileInfo = new FileInfo(destFileName);
            // A missing source copies nothing yet still returns true. Without ifCover, a missing
            // or zero-length destination is (re)written, and a non-empty one is left as it is,
            // also returning true. With ifCover, the destination is always overwritten.
            if (fromFileInfo.Exists)
            {
                if (!ifCover)
                {
                    if (!destFileInfo.Exists)
                    {
                        fromFileInfo.CopyTo(destFileName);
                    }
                    else if (destFileInfo.Length == 0)
                    {
                        destFileInfo.Delete();
                        fromFileInfo.CopyTo(destFileName);
                    }
                }
                else
                {
                    fromFileInfo.CopyTo(destFileName, true);
                }
            }
        }
        catch (Exception error)
        {
            LogHelper.Log("复制文件失败：" + fromPath + "-->" + destFileName + ":  " + error.ToString());
            return false;
        }
        return true;
    }

    public static bool MoveFileTo(string filePath, string newFilePath)
    {
        if (string.IsNullOrEmpty(filePath) || string.IsNullOrEmpty(newFilePath))
            return false;
        try
        {
            FileInfo fileInfo = new FileInfo(filePath);
            // Clears the destination first because FileInfo.MoveTo does not overwrite an existing
            // file. DeleteFile swallows its own errors, so a failed delete only shows up as the
            // MoveTo exception logged below.
            FileManager.DeleteFile(newFilePath);
            fileInfo.MoveTo(newFilePath);
        }
        catch (Exception error)
        {
            LogHelper.Log("移动文件失败：" + filePath + "-->" + newFilePath + ":  " + error.ToString());
            return false;
        }
        return true;
    }

    public static void CopyDirectoryTo(string sPath, string dPath)
    {
        // Ensures the destination exists, then copies the files with overwrite on and recurses
        // into each subfolder. The source folder must exist, since GetFiles on it is not guarded.
        FileManager.CreateDirectory(dPath);

        DirectoryInfo sourceFolder = new DirectoryInfo(sPath);
        FileInfo[] allFileInfo = sourceFolder.GetFiles();

        if (allFileInfo != null && allFileInfo.Length != 0)
        {
            foreach (var file in allFileInfo)
            {
                FileManager.CopyFileTo(System.IO.Path.Combine(sPath, file.Name), Path.Combine(dPath, file.Name), true);
            }
        }

        DirectoryInfo[] allDir = sourceFolder.GetDirectories();

        if (allDir != null && allDir.Length != 0)
        {
            foreach (var dir in allDir)
            {
                CopyDirectoryTo(System.IO.Path.Combine(sPath, dir.Name), Path.Combine(dPath, dir.Name));
            }
        }
    }

    public static string CopyFileToPresentation(string fromPath)
    {
        if(string.IsNullOrEmpty(fromPath))
        {
            return null;
        }

        FileInfo fileInfo = new FileInfo(fromPath);

        // The stored name is the MD5 of the source path followed by its byte length, so the same
        // path with a changed size gets a new name. Reading Length requires the source file to
        // exist.
        string md5 = DataHelper.Md5(fromPath + fileInfo.Length);

        // Pictures are stored under the bare hash, and every other type keeps its extension. A
        // 2048-byte "C:/v/clip.mp4" is hashed from "C:/v/clip.mp42048" and stored as "<hash>.mp4".
        if(FileManager.GetFileType(fromPath) != FileManager.LocalFileType.Picture)
        {
            md5 = md5 + "." + FileManager.GetFileExtName(fromPath);
        }

        string destPath = FileManager.GetPresentationPath(md5);
        if (destPath == null)
        {
            return null;
        }

        FileManager.CreateParent(destPath);

        // Copies without overwrite, so a non-empty file already stored under the same name is
        // reused. The return value is the bare stored name, not the full path, for callers to
        // resolve against the presentation folder.
        if (FileManager.CopyFileTo(fromPath, destPath))
        {
            return md5;
        }
        return null;
    }

    public static bool CopyFileFromTempToPresentation(string fileName, bool ifCover = false)
    {
        if (DalviTra.PrepareVM.Instance.PresentationDbModel == null)
        {
            return false;
        }
        var tempPath = FileManager.GetTempPath(fileName);
        // The file keeps the same relative name in both folders, so fileName may include
        // subfolders that exist under Temp.
        var presentationPath = Path.Combine(DalviTra.PrepareVM.Instance.PresentationDbModel.unzip_path, fileName);
        return FileManager.CopyFileTo(tempPath, presentationPath, ifCover);
    }

    public static void DeleteFile(string fullPath)
    {
        try
        {
            FileInfo file = new FileInfo(fullPath);
            // The read-only flag is found by searching the attributes' text form and cleared
            // first, because FileInfo.Delete fails on read-only files. Every exception is logged
            // and swallowed, so callers get no failure signal.
            if (file.Attributes.ToString().IndexOf("ReadOnly") != -1)
                file.Attributes = FileAttributes.Normal;
            if (file.Exists)
            {
                file.Delete();
            }
        }
        catch (Exception error)
        {
            LogHelper.Log("删除文件失败:" + fullPath + ":   " + error.ToString());
        }
    }

    #region 删除文件夹及其内容,但不删除自身
    /// <summary>
    /// 深度删除文件
    /// </summary>
    /// <param name="target_dir">要删除文件所在的路径</param>
    /// <param name="deleteSelf">是否同时删除文件夹自身</param>
    public static void DeleteDirectory(string target_dir, bool deleteSelf = false)
    {
        // Null, empty or missing targets return silently.
        if (string.IsNullOrEmpty(target_dir))
        {
            return;
        }

        if (!Directory.Exists(target_dir))
        {
            return;
        }
        string[] files = Directory.GetFiles(target_dir);
        string[] dirs = Directory.GetDirectories(target_dir);

        try
        {
            // DeleteFile already catches its own exceptions, so this outer catch only adds a
            // second guard.
            foreach (string file in files)
            {
                FileManager.DeleteFile(file);
            }
        }
        catch { }

        foreach (string dir in dirs)
        {
            // Subfolders are always removed entirely, while the top folder is kept unless
            // deleteSelf is set, which is how the Clear methods empty Temp and QjCache without
            // removing them.
            DeleteDirectory(dir, true);
        }

        if (deleteSelf)
        {
            // The non-recursive delete fails if anything inside could not be removed, and that
            // failure is only logged.
            try { Directory.Delete(target_dir, false); }
            catch (Exception error)
            {
                LogHelper.Log("删除文件夹失败：" + target_dir + error.ToString());
            }
        }

    }
    #endregion

    public static void ClearQjCachePath()
    {
        DeleteDirectory(FileManager.GetQjCachePath(""));
    }

    public static void ClearTempPath()
    {
        DeleteDirectory(FileManager.GetTempPath(""));
    }

    public static void DeletePresentation(PresentationDbModel pdm)
    {
        try
        {
            // Deletes the whole unzip folder recursively. On failure the error is logged only if
            // the folder still exists, so a folder that vanished meanwhile is not reported.
            if (!string.IsNullOrEmpty(pdm.unzip_path) && Directory.Exists(pdm.unzip_path))
            {
                Directory.Delete(pdm.unzip_path, true);
            }
        }
        catch (Exception error)
        {
            if (!string.IsNullOrEmpty(pdm.unzip_path) && Directory.Exists(pdm.unzip_path))
            {
                LogHelper.Log("硬盘上删除课件删除失败：" + pdm.unzip_path + ":   " + error.ToString());
            }
        }
    }
    #endregion
}
