/*
 * One slide: its shapes, a base64 thumbnail, its own animation, and a timeline of element
 * animations linked to shapes by id. The background colour setter never stores an empty value.
 * Helpers return a shape's animations and the text boxes marked for voice evaluation.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DalviTra
{
    public class Slide : BaseModel
    {
        //页面标号
        public int id { get; set; }

        //内部元素列表
        public ObservableCollection<Shape> shapes { get; set; }

        //本页的缩略图，base64格式
        public string thumbnailBase64 { get; set; }

        //一页ppt的动画资源
        public ZAnimation slideAnimation { get; set; }

        //元素动画
        public ObservableCollection<ZAnimation> timeLine { get; set; }

        //通过元素获取动画链条
        public List<ZAnimation> GetZAnimationByShape(Shape shape)
        {
            // Collects timeline entries whose shapeId matches shape.id, in timeline order.
            // timeLine must not be null, or the foreach throws.
            List<ZAnimation> list = new List<ZAnimation>();
            foreach (ZAnimation zAnimation in timeLine)
            {
                if (zAnimation.shapeId == shape.id)
                {
                    list.Add(zAnimation);
                }
            }
            return list;
        }

        private string backgroundColor = "#ffffff";
        //颜色 '#ff08cc';rrggbb
        public string BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                // Null or empty input is replaced by white, so the getter never returns an empty
                // string.
                backgroundColor = value;

                if(string.IsNullOrEmpty(backgroundColor))
                {
                    backgroundColor = "#ffffff";
                }

                RaisePropertyChanged("BackgroundColor");
            }
        }

        private string backgroundImage = "";
        //背景图片资源本地路径
        public string BackgroundImage
        {
            get
            {
                return backgroundImage;
            }
            set {
                backgroundImage = value;
                RaisePropertyChanged("BackgroundImage");
            }
        }

        /// <summary>
        /// 获取本页中的语音测评类对象
        /// </summary>
        /// <returns></returns>
        public List<Shape> GetVoiceEvaluationList()
        {
            List<Shape> list = new List<Shape>();
            if (shapes != null)
            {
                foreach (Shape shape in shapes)
                {
                    // Only text boxes are checked, and each must have at least one run, because
                    // shape.TextRange returns null otherwise and the property access would throw.
                    if (shape.shapeType == ShapeType.msoTextBox && shape.TextRange.IfVoiceEvaluation)
                    {
                        list.Add(shape);
                    }
                }
            }
            return list;
        }
    }
}
