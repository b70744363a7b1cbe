namespace DalviTra
{
    /// <summary>
    /// 拼音汉字形状
    /// </summary>
    public class ChineseCharacterShapeVM : ShapeBaseVM
    {
    }
}
