namespace DalviTra
{
    /// <summary>
    /// 书本资源对话框（BookResourceDialogView）的VM
    /// </summary>
    public class BookResourceDialogManagerVM : BaseVM
    {
    }
}
