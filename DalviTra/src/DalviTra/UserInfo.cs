namespace DalviTra
{
    /// <summary>
    /// 当前登录的用户
    /// </summary>
    public static class UserInfo
    {
        /// <summary>
        /// 登录得到的令牌
        /// </summary>
        public static TokenModel Token;

        /// <summary>
        /// 用户信息
        /// </summary>
        public static UserModel User;

        /// <summary>
        /// 当前学科
        /// </summary>
        public static UserSubject Subject;

        public static bool IfLogin
        {
            get { return Token != null && !string.IsNullOrEmpty(Token.access_token) && User != null; }
        }
    }

    /// <summary>
    /// 用户信息（教师）
    /// </summary>
    public class UserModel
    {
        public int user_id { get; set; }
        public string real_name { get; set; }
        public int business_id { get; set; }
        public int edition_id { get; set; }
        public int book_type { get; set; }
        public int subject_id { get; set; }
    }
}
