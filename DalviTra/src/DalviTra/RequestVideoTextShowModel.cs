namespace DalviTra
{
    /// <summary>
    /// 語音測評顯示語音文字內容model
    /// </summary>
    public class RequestVideoTextShowModel : RequestBaseModel
    {
        /// <summary>
        /// 编辑区内的对象id
        /// </summary>
        public int id { get; set; }
    }
}
