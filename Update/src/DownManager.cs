using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;

namespace Update
{
    public class DownManager
    {
        public event EventHandler Complete;

        public event ErrorHandler Error;

        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// 最新的下载信息数组
        /// </summary>
        private List<Manager.FInfo> newFInfos;

        /// <summary>
        /// 旧文件的数组
        /// </summary>
        private List<Manager.FInfo> oldFInfo;

        private WebClient webClient;

        private Queue<Manager.FInfo> downList;

        private int index = 1;

        private int downCount;

        public DownManager()
        {
            webClient = new WebClient();
            index = 1;
            newFInfos = new List<Manager.FInfo>();
            downList = new Queue<Manager.FInfo>();
            webClient.DownloadFileCompleted += WebClient_DownloadFileCompleted;
            if (!Directory.Exists(App.TempDirName))
            {
                Directory.CreateDirectory(App.TempDirName);
            }
            oldFInfo = SerializationUtils.DeserializeXML<List<Manager.FInfo>>(Path.Combine(App.BasePath, App.UpdateXmlName));
            if (oldFInfo is null)
            {
                oldFInfo = General.GetFInfoList(App.BasePath);
            }
        }

        private void WebClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Error?.Invoke(this, new Exception($"{e.UserState}下载失败,更新失败"));
                return;
            }
            if (e.UserState is List<Manager.FInfo>)
            {
                ProgressChanged?.Invoke(sender, new ProgressChangedEventArgs(1, null));
                newFInfos = SerializationUtils.DeserializeXML<List<Manager.FInfo>>(Path.Combine(App.TempDirName, App.UpdateXmlName));
                CheckFiles();
                DownFiles();
                return;
            }
            ProgressChanged?.Invoke(sender, new ProgressChangedEventArgs((int)((index++ / (double)downCount) * 100), null));
            DownFiles();
        }

        /// <summary>
        /// 检查需要下载的文件
        /// </summary>
        private void CheckFiles()
        {
            var nDictionary = newFInfos.ToDictionary(p => p.FilePath);
            var oDictionary = oldFInfo.ToDictionary(p => p.FilePath);
            var temp = General.GetFInfoList(App.TempDirName);
            foreach (var item in temp)
            {
                if (item.FilePath.Contains(App.UpdateXmlName))
                    continue;
                if (newFInfos.FirstOrDefault(p => item.FilePath.Equals(p.FilePath) && item.MD5.Equals(p.MD5)) != null)
                {
                    nDictionary.Remove(item.FilePath);
                }
            }
            foreach (var item in nDictionary)
            {
                if (!oDictionary.ContainsKey(item.Key))
                {
                    downList.Enqueue(item.Value);
                }
                else
                {
                    if (!oDictionary[item.Key].MD5.Equals(item.Value.MD5))
                    {
                        downList.Enqueue(item.Value);
                    }
                }
            }
            downCount = downList.Count + 1;
        }

        private void WebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            ProgressChanged?.Invoke(sender, e);
        }

        public void Stop()
        {
            webClient.CancelAsync();
            if (!Directory.Exists(App.UpdateDir))
            {
                Directory.CreateDirectory(App.UpdateDir);
            }
        }

        public void Start()
        {
            DownXML();
        }

        private void DownXML()
        {
            webClient.DownloadFileAsync(new Uri(Path.Combine(App.UriBase, App.UpdateXmlName)),
                                            Path.Combine(App.TempDirName, App.UpdateXmlName), newFInfos);
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        private void DownFiles()
        {
            if (downList.Count == 0)
            {
                OnComplete();
                return;
            }
            Manager.FInfo fInfo = downList.Dequeue();
            var tempPath = Path.Combine(App.TempDirName, fInfo.FilePath);
            General.CreateParent(tempPath);
            webClient.DownloadFileAsync(new Uri(Path.Combine(App.UriBase, fInfo.FilePath)), tempPath, fInfo.FilePath);
        }

        protected void OnComplete()
        {
            if (!CompleteCheck())
            {
                Error?.Invoke(this, new Exception("文件下载错误!"));
                return;
            }
            if (Directory.Exists(App.UpdateDir))
            {
                Directory.Delete(App.UpdateDir, true);
            }
            Directory.CreateDirectory(App.UpdateDir);
            General.CopyDirectory(App.TempDirName, App.UpdateDir);
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(100, null));
            Complete?.Invoke(this, EventArgs.Empty);
        }

        private bool CompleteCheck()
        {
            bool isComplete = true;
            var temp = General.GetFInfoList(App.TempDirName);
            foreach (var item in temp)
            {
                if (item.FilePath.Contains(App.UpdateXmlName))
                    continue;
                if (newFInfos.FirstOrDefault(p => item.FilePath.Equals(p.FilePath)
                    && !item.MD5.Equals(p.MD5)
                     ) != null)
                {
                    File.Delete(Path.Combine(App.TempDirName, item.FilePath));
                    isComplete = false;
                }
            }
            return isComplete;
        }
    }
}
