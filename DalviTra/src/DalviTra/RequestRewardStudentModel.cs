/*
 * Incoming reward request; the whole model, not only sname, is broadcast to listeners.
 */
namespace DalviTra
{
    /// <summary>
    /// 奖励学生请求Model
    /// </summary>
    public class RequestRewardStudentModel : RequestBaseModel
    {
        public string sname { get; set; }

        public string reward_type_name { get; set; }

        public int reward_count { get; set; }
    }
}
