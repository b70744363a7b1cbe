using System.Collections.Generic;

namespace DalviTra
{
    public class QuizItemModel : BaseVM
    {
        /// <summary>
        /// 题目唯一标识
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 题干
        /// </summary>
        public string Question { get; set; }
        /// <summary>
        /// 答案选项
        /// </summary>
        public List<string> AnswerOption { get; set; }
        /// <summary>
        /// 音频资源
        /// </summary>
        public string AudioResource { get; set; }
    }
}
