/*
 * Stand-in for the update file server: UpdateInfo.xml is the file list of a folder, with the MD5s
 * that the updater computes itself (Update.General.GetFInfoList), and every listed file is served.
 */
using System.IO;
using System.Linq;
using Update;

namespace Servers
{
    public class UpdateServer
    {
        public string Folder { get; }

        public UpdateServer(string folder)
        {
            Folder = folder;
            Directory.CreateDirectory(folder);
        }

        /// <summary>
        /// The bytes of UpdateInfo.xml or of a listed file; null when there is none.
        /// </summary>
        public byte[] Get(string relativePath)
        {
            var list = General.GetFInfoList(Folder);
            if (relativePath == "UpdateInfo.xml")
            {
                // the updater runs on Windows: paths as it writes them itself
                list.ForEach(p => p.FilePath = p.FilePath.Replace('/', '\\'));
                var temp = Path.GetTempFileName();
                SerializationUtils.SerializeXML(temp, list);
                var bytes = File.ReadAllBytes(temp);
                File.Delete(temp);
                return bytes;
            }
            var wanted = relativePath.Replace('\\', '/');
            var info = list.FirstOrDefault(p => p.FilePath.Replace('\\', '/') == wanted);
            return info == null ? null : File.ReadAllBytes(Path.Combine(Folder, info.FilePath));
        }
    }
}
