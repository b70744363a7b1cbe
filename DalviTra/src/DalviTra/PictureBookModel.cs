/*
 * Plain data for a picture catalogue hierarchy: a shelf holds catalogues, each catalogue carries a
 * URL for loading its categories, and a category holds pictures with a full and a small image URL.
 * The catalogs and pictures lists are public fields rather than properties.
 */
using System.Collections.Generic;

namespace DalviTra
{
    //图鉴书架
    public class PictureBookModel
    {
        public int id { get; set; }

        public string name { get; set; }

        /// <summary>
        /// 图鉴书
        /// </summary>
        public List<PictureCatalogModel> catalogs;
    }
    //图鉴目录
    public class PictureCatalogModel
    {
        public int id { get; set; }

        public string name { get; set; }
        /// <summary>
        /// 图鉴Url获取分类器
        /// </summary>
        public string typesUrl { get; set; }
    }
    //图鉴类别
    public class PicturTypeModel
    {
        public int id { get; set; }

        public string name { get; set; }
        /// <summary>
        /// 图鉴图片
        /// </summary>
        public List<PictureModel> pictures;
    }
    //图片
    public class PictureModel
    {
        public int id { get; set; }
        public string name { get; set; }
        public string url { get; set; }
        /// <summary>
        /// 小图
        /// </summary>
        public string urlSmall { get; set; }

    }
}
