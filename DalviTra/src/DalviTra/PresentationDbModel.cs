using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace DalviTra
{
    /// <summary>
    /// 课件信息：本地课件库 presentation 表的一行，也是服务器课件数据的格式
    /// </summary>
    public class PresentationDbModel : PresentitionItemBaseModel
    {
        /// <summary>
        /// 课件Id
        /// </summary>
        public string sid { get; set; }
        /// <summary>
        /// 课件名
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 大小(KB)
        /// </summary>
        public int size { get; set; }
        /// <summary>
        /// 更新时间(秒时间戳)
        /// </summary>
        public int update_time { get; set; }
        /// <summary>
        /// 课件目录
        /// </summary>
        public string unzip_path { get; set; }
        /// <summary>
        /// 外部课件保存成的 .qj 文件
        /// </summary>
        public string zip_path { get; set; }
        /// <summary>
        /// 所属账户
        /// </summary>
        public int user_id { get; set; }
        /// <summary>
        /// 作者
        /// </summary>
        public string author { get; set; }
        /// <summary>
        /// 所在课件组
        /// </summary>
        public int group_id { get; set; }
        /// <summary>
        /// 课件版本
        /// </summary>
        public int version { get; set; }
        /// <summary>
        /// 保存课件的程序版本
        /// </summary>
        public int app_version { get; set; }
        /// <summary>
        /// 是否已同步到网络（PresentationSynchroEnum）
        /// </summary>
        public int is_synchro { get; set; }
        /// <summary>
        /// 是否在回收站（RecycleEnum）
        /// </summary>
        public int is_recycle { get; set; }
        /// <summary>
        /// 资源列表文件(resource)的MD5
        /// </summary>
        public string resource_md5 { get; set; } = string.Empty;
        /// <summary>
        /// 资源列表
        /// </summary>
        public List<PresentationResource> resource { get; set; } = new List<PresentationResource>();

        public override bool IsNeedSync
        {
            get { return is_synchro == (int)PresentationSynchroEnum.NoSync; }
        }

        public override string NameText
        {
            get { return name; }
            set { name = value; }
        }

        public override string TimeText
        {
            get { return TimeHelper.GetTimeFormatStringFromTimeStamp(update_time); }
        }

        /// <summary>
        /// 是否为外部打开的课件（不在本地课件库中，没有课件Id）
        /// </summary>
        public bool IsOutFile()
        {
            return string.IsNullOrEmpty(sid);
        }

        /// <summary>
        /// 从课件目录下的 resource 文件重新读取资源列表和它的MD5
        /// </summary>
        public void ResetResourceInfo()
        {
            string path = Path.Combine(unzip_path ?? string.Empty, "resource");
            if (!File.Exists(path))
            {
                resource = new List<PresentationResource>();
                resource_md5 = string.Empty;
                return;
            }
            string text = File.ReadAllText(path);
            resource = JsonConvert.DeserializeObject<List<PresentationResource>>(text) ?? new List<PresentationResource>();
            resource_md5 = DataHelper.Md5(text);
        }

        /// <summary>
        /// 新建课件：创建课件目录并写入本地课件库，失败时返回null
        /// </summary>
        /// <param name="groupId">所在课件组</param>
        public static PresentationDbModel GetDefaultPresentationDbModel(int groupId)
        {
            PresentationDbModel model = new PresentationDbModel()
            {
                sid = TimeHelper.GetTimeStamp(false).ToString(),
                name = "新建课件",
                user_id = UserInfo.User == null ? 0 : UserInfo.User.user_id,
                author = UserInfo.User == null ? string.Empty : UserInfo.User.real_name,
                group_id = groupId,
                version = 1,
                is_synchro = (int)PresentationSynchroEnum.NoSync,
                IsNew = true
            };
            try
            {
                model.unzip_path = FileManager.CreateNewPresentationPath();
            }
            catch (Exception e)
            {
                LogHelper.Log(e);
                return null;
            }
            return PresentationDbCommand.AddPresentationToDb(model, false, true) ? model : null;
        }
    }
}
