using System.Collections.Generic;

namespace DalviTra
{
    /// <summary>
    /// 图形：线条、箭头、矩形、圆形、三角形等，线条的颜色和粗细取自文本的背景色和字号
    /// </summary>
    public class GraphicShapeVM : ShapeBaseVM
    {
        public GraphicShapeVM()
        {
            Register(new List<ushort> { (ushort)Mediator.PrepareEditor_RefreshMedia });
        }

        public override void ProcessEvent(MsgBase msg)
        {
            base.ProcessEvent(msg);
            //撤销、恢复替换了图形的属性
            if (IfCanUse && msg.msgId == (ushort)Mediator.PrepareEditor_RefreshMedia)
            {
                RaisePropertyChanged("PathData");
            }
        }

        /// <summary>
        /// 图形的路径（100×100，显示时拉伸到形状大小）
        /// </summary>
        public string PathData
        {
            get
            {
                var ext = Shape == null ? null : Shape.extensionStyle as GraphicExtStyle;
                switch (ext == null ? GraphicExtType.Rect : ext.type)
                {
                    case GraphicExtType.Line:
                        return "M0,0 L100,100";
                    case GraphicExtType.LineArrow:
                        return "M0,0 L100,100 M100,100 L88,96 M100,100 L96,88";
                    case GraphicExtType.Circle:
                    case GraphicExtType.CircleDialog:
                        return "M0,50 A50,50 0 1 1 100,50 A50,50 0 1 1 0,50 Z";
                    case GraphicExtType.TriangleIsosceles:
                        return "M50,0 L100,100 L0,100 Z";
                    case GraphicExtType.TriangleRightAngled:
                        return "M0,0 L0,100 L100,100 Z";
                    case GraphicExtType.LadderType:
                        return "M25,0 L75,0 L100,100 L0,100 Z";
                    case GraphicExtType.Parallelogram:
                        return "M25,0 L100,0 L75,100 L0,100 Z";
                    default:
                        return "M0,0 L100,0 L100,100 L0,100 Z";
                }
            }
        }

        public override void OnDataLoaded()
        {
            base.OnDataLoaded();
            RaisePropertyChanged("PathData");
        }
    }
}
