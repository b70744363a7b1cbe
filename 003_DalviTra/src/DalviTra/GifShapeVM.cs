namespace DalviTra
{
    /// <summary>
    /// 动图：和图片一样显示、缩放（保持宽高比）
    /// </summary>
    public class GifShapeVM : ImageShapeVM
    {
    }
}
