/*
 * Holds one download task record: the resource, its source url, its local path, type, progress,
 * state and owning account. Update copies another record into this one and reduces its progress to
 * finished or failed.
 */
using System;

namespace DalviTra
{
    public class DownloadDBModel
    {
        /// <summary>
        /// 任务Id
        /// </summary>
        public string id { get; set; } = DataHelper.Md5(Guid.NewGuid().ToString());
        /// <summary>
        /// 资源Id
        /// </summary>
        public string sid { get; set; }
        /// <summary>
        /// 资源名字
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 资源地址
        /// </summary>
        public string url { get; set; }
        /// <summary>
        /// 下载存放路径
        /// </summary>
        public string path { get; set; }
        /// <summary>
        /// 资源类型
        /// </summary>
        public int type { get; set; }
        /// <summary>
        /// 任务进度
        /// </summary>
        public int percent { get; set; }
        /// <summary>
        /// 任务状态
        /// </summary>
        public int state { get; set; }
        /// <summary>
        /// 任务账户
        /// </summary>
        public int user_id { get; set; }


        /// <summary>
        /// Copies data into this record and returns this. id changes only when updateId is true,
        /// and sid is kept only when data.type is 7, otherwise cleared. Progress is never copied as
        /// is: 100 gives Success, and any other value gives 0 and Error. A task at 57 percent is
        /// therefore restored as failed.
        /// </summary>
        public DownloadDBModel Update(DownloadDBModel data, bool updateId = false)
        {
            if (updateId)
            {
                id = data.id;
            }
            sid = data.type == 7 ? data.sid : string.Empty;
            if (data.percent != 100)
            {
                percent = 0;
                state = (int)DownloadState.Error;
            }
            else
            {
                percent = 100;
                state = (int)DownloadState.Success;
            }
            name = data.name;
            url = data.url;
            path = data.path;
            type = data.type;
            return this;
        }
    }
}
