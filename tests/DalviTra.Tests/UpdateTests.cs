using System.Collections.Generic;
using System.IO;
using System.Linq;
using Update;
using Update.Manager;
using Xunit;

namespace DalviTra.Tests
{
    public class UpdateTests : TempFolder
    {
        [Fact]
        public void FileListOfAFolderHasRelativePathsAndFileMd5s()
        {
            Write("DalviTra.exe", "abc");
            Write(Path.Combine("sub", "a.dll"), "");
            Write("DalviTra.pdb", "x");
            Write("UpdateInfo.xml", "x");
            Write(Path.Combine("libvlc", "v.dll"), "x");
            Write(Path.Combine("TempFile", "t.dll"), "x");

            var list = General.GetFInfoList(Dir).OrderBy(p => p.FilePath).ToList();

            Assert.Equal(new[] { "DalviTra.exe", Path.Combine("sub", "a.dll") }, list.Select(p => p.FilePath));
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", list[0].MD5);
            Assert.Equal("D41D8CD98F00B204E9800998ECF8427E", list[1].MD5);
            Assert.Equal("a.dll", list[1].FileName);
        }

        [Fact]
        public void UpdateInfoXmlRoundTrips()
        {
            var path = Path.Combine(Dir, "UpdateInfo.xml");
            var list = new List<FInfo> { new FInfo { FilePath = "sub\\a.dll", MD5 = "AB", FileName = "a.dll" } };

            SerializationUtils.SerializeXML(path, list);
            var read = SerializationUtils.DeserializeXML<List<FInfo>>(path);

            Assert.Equal("sub\\a.dll", read.Single().FilePath);
            Assert.Equal("AB", read.Single().MD5);
            Assert.Null(SerializationUtils.DeserializeXML<List<FInfo>>(Path.Combine(Dir, "missing.xml")));
        }

        [Fact]
        public void HashOfAMissingFileThrows()
        {
            Assert.Throws<System.Exception>(() => PwdWordHash.HashMD5String(Path.Combine(Dir, "none"), IsFileOrString.IsFile));
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", PwdWordHash.HashMD5String("abc", IsFileOrString.IsString));
        }
    }
}
