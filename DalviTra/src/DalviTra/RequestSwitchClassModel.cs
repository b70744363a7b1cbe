/*
 * Request carrying a class id, wrapped in the shared request envelope.
 */
namespace DalviTra
{
    /// <summary>
    /// 切换班级请求Model
    /// </summary>
    public class RequestSwitchClassModel : RequestBaseModel
    {
        public int current_class_id { get; set; }
    }
}
