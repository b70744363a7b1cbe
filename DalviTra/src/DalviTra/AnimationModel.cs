namespace DalviTra
{
    public class AnimationModel : BaseVM
    {
        /// <summary>
        /// 动画唯一标识
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 视频资源
        /// </summary>
        public string VideoResource { get; set; }
    }
}
