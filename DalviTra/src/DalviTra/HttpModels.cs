namespace DalviTra
{
    /// <summary>
    /// 奖励学生金币
    /// </summary>
    public class RewardModel
    {
        public string sid { get; set; }
        public int gold_count { get; set; }
        public int class_id { get; set; }
        public long add_time { get; set; }
    }

    /// <summary>
    /// 学生点评
    /// </summary>
    public class EvaluateModel
    {
        public string sid { get; set; }
        public int class_id { get; set; }
        public int type_id { get; set; }
        public int score { get; set; }
        public long add_time { get; set; }
    }
}
