namespace DalviTra
{
    /// <summary>
    /// 上课选择的班级
    /// </summary>
    public class ClassModel
    {
        public int class_id { get; set; }
    }

    /// <summary>
    /// 当前选择的班级，没有选择时为null
    /// </summary>
    public static class SelectClassManager
    {
        public static ClassModel CurrentClass { get; set; }
    }
}
