/*
 * Root of a presentation document: the ordered slides plus sizing, version and a content hash used
 * to tell whether the slide data has changed.
 */
using System.Collections.ObjectModel;

namespace DalviTra
{
    //演示文档
    public class Presentation
    {
        public PresentationType SpecialType { get; set; }

        //版本
        public int version { get; set; }

        //资源宽度,演示区域的初始宽度
        public int width { get; set; }

        //宽高比
        public float ratio { get; set; }

        public string contentMd5 { get; set; }

        //数据内容
        public ObservableCollection<Slide> slides { get; set; }

        //上次编辑的页面的索引
        public int lastPageIndex { get; set; } 

        //获取资源高度
        public float GetHeight()
        {
            // Height is derived: width 1280 with ratio 1.6 gives 800. A ratio of 0 gives infinity,
            // because the division is done in float.
            return width / ratio;
        }

        public string GetNewContentMd5()
        {
            // Hashes the JSON of slides together with ratio. Changes to width, version or
            // lastPageIndex therefore leave the result unchanged, and it can be compared with
            // contentMd5.
            return DataHelper.Md5(fastJSON.JSON.ToJSON(this.slides) + this.ratio.ToString());
        }
    }
}
