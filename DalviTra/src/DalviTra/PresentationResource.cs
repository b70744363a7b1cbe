/*
 * Plain records for a server-side resource entry and for which slide and shape ids use a named
 * resource.
 */
using System.Collections.Generic;

namespace DalviTra
{
    public class PresentationResource
    {
        public string name { get; set; }
        public string url { get; set; }
        public int update_time { get; set; }
        public int size { get; set; }
        public string type { get; set; }
        public int ware_id { get; set; }
        public int id { get; set; }
    }

    //资源
    /// <summary>
    /// 表示资源被哪些页面中的哪些shape使用
    /// </summary>
    public class ResourceInfo
    {
        public string name;
        /// <summary>
        /// Starts empty, so items can be added without a null check.
        /// </summary>
        public List<ResourceItem> itemList = new List<ResourceItem>();
    }

    public class ResourceItem
    {
        public int slideId;
        public int shapeId;
    }
}
