/*
 * One shape id with its trimmed plain text, sent in the current page list reply.
 */
namespace DalviTra
{
    /// <summary>
    /// 视频评分对读词
    /// </summary>
    public class ResponseVideoTextModel
    {
        public int id { get; set; }
        public string text { get; set; }
    }
}
