using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using DalviTra;

/// <summary>
/// 整个文件夹（含子文件夹）压缩成zip
/// </summary>
public class ZipUtils
{
    /// <summary>
    /// 压缩文件夹，成功返回true
    /// </summary>
    public static bool ZipDirectory(string directory, string zipFilePath)
    {
        try
        {
            FileManager.CreateParent(zipFilePath);
            var fastZip = new FastZip { CreateEmptyDirectories = true };
            fastZip.UseUnicode = true;
            fastZip.CreateZip(zipFilePath, directory, true, null);
            return true;
        }
        catch (Exception e)
        {
            LogHelper.Log("压缩文件夹失败：" + directory);
            LogHelper.Log(e);
            return false;
        }
    }
}
