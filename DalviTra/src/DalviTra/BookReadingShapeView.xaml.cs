using System.Linq;
using System.Windows.Controls;

namespace DalviTra
{
    /// <summary>
    /// BookReadingShapeView.xaml 的交互逻辑：阅读页的滚动、选中和进度随 ReadPageVM 的消息变化
    /// </summary>
    public partial class BookReadingShapeView : UserControl
    {
        public BookReadingShapeView()
        {
            InitializeComponent();

            this.Loaded += (a, b) =>
            {
                //回到第一句
                MessengerHelper.Register(this, MsgID.ReadFingListGoTop, (MsgBase msg) =>
                {
                    if (fingList.Items.Count > 0)
                    {
                        fingList.ScrollIntoView(fingList.Items[0]);
                    }
                });
                //取消选中的句子
                MessengerHelper.Register(this, MsgID.ReadFingListRecoverSelect, (MsgBase msg) =>
                {
                    fingList.SelectedIndex = -1;
                });
                //滚动到正在朗读的句子
                MessengerHelper.Register(this, MsgID.ReadToWordChanged, (MsgBase msg) =>
                {
                    foreach (BookReadingReadPageSectionModel section in fingList.Items)
                    {
                        if (section.words != null && section.words.Any(w => w.IsReaded))
                        {
                            fingList.ScrollIntoView(section);
                            break;
                        }
                    }
                });
                //朗读进度
                MessengerHelper.Register(this, MsgID.ReadProgressChanged, (MsgBase msg) =>
                {
                    readProgress.Value = (float)msg.data;
                });
            };

            this.Unloaded += (a, b) =>
            {
                MessengerHelper.UnRegister(this);
            };
        }
    }
}
