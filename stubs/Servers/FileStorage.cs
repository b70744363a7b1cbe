/*
 * Stand-in for the object storage that DalviTra's BosHelper uploads courseware resources to
 * (https://files.example/<key>): PUT stores the body under the key, GET answers the stored bytes.
 * Objects are files in the "files" folder of the data folder.
 */
using System.IO;
using System.Net;

namespace Servers
{
    public class FileStorage
    {
        private readonly string folder;

        public FileStorage(string folder)
        {
            this.folder = Path.GetFullPath(folder);
            Directory.CreateDirectory(this.folder);
        }

        /// <summary>
        /// An empty reply for a stored PUT, the object's bytes for a GET; null when there is none.
        /// </summary>
        public byte[] Handle(HttpListenerContext context, string key)
        {
            var path = Path.GetFullPath(Path.Combine(folder, key));
            if (key.Length == 0 || !path.StartsWith(folder + Path.DirectorySeparatorChar))
            {
                return null;
            }
            if (context.Request.HttpMethod == "PUT")
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (var file = File.Create(path))
                {
                    context.Request.InputStream.CopyTo(file);
                }
                return new byte[0];
            }
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }
    }
}
