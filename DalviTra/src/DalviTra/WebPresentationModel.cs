using System.Collections.Generic;

namespace DalviTra
{
    /// <summary>
    /// 服务器返回的一个课件组的内容
    /// </summary>
    public class WebPresentationModel
    {
        /// <summary>
        /// 课件
        /// </summary>
        public List<PresentationDbModel> course_ware_list { get; set; }
        /// <summary>
        /// 课件组
        /// </summary>
        public List<PresentationGroupDbModel> folder_list { get; set; }
    }
}
