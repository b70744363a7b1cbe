namespace DalviTra
{
    /// <summary>
    /// 四线三格：写英文字母的四条横线和文字
    /// </summary>
    public class FourLineShapeVM : ShapeBaseVM
    {
    }
}
