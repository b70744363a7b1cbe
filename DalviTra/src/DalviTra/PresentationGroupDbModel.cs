using System;

namespace DalviTra
{
    /// <summary>
    /// 课件组（文件夹）：本地课件库 presentation_group 表的一行，也是服务器课件组数据的格式
    /// </summary>
    public class PresentationGroupDbModel : PresentitionItemBaseModel
    {
        /// <summary>
        /// 课件组Id（由服务器分配，0 为根目录）
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 上级课件组
        /// </summary>
        public int parent_id { get; set; }
        /// <summary>
        /// 课件组名
        /// </summary>
        public string group_name { get; set; }
        /// <summary>
        /// 更新时间(秒时间戳)
        /// </summary>
        public int update_time { get; set; }
        /// <summary>
        /// 所属账户
        /// </summary>
        public int user_id { get; set; }
        /// <summary>
        /// 是否在回收站（RecycleEnum）
        /// </summary>
        public int is_recycle { get; set; }

        public override bool IfGroup
        {
            get { return true; }
        }

        public override string NameText
        {
            get { return group_name; }
            set { group_name = value; }
        }

        public override string TimeText
        {
            get { return TimeHelper.GetTimeFormatStringFromTimeStamp(update_time); }
        }

        /// <summary>
        /// 新建课件组的数据（Id 在提交到服务器后得到，之后才写入本地课件库）
        /// </summary>
        /// <param name="parentId">上级课件组</param>
        /// <param name="isNew">是否进入名称编辑</param>
        public static PresentationGroupDbModel GetDefaultPresentationGroupDbModel(int parentId, bool isNew)
        {
            return new PresentationGroupDbModel()
            {
                parent_id = parentId,
                group_name = "新建文件夹",
                update_time = Convert.ToInt32(TimeHelper.GetTimeStamp(true)),
                user_id = UserInfo.User == null ? 0 : UserInfo.User.user_id,
                IsNew = isNew
            };
        }
    }
}
