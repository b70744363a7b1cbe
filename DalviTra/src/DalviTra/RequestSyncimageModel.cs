/*
 * Incoming image request; an empty image_url is logged but not broadcast.
 */
namespace DalviTra
{
    /// <summary>
    /// 展示图片请求Model
    /// </summary>
    public class RequestSyncimageModel : RequestBaseModel
    {
        public string image_url { get; set; }
    }
}
