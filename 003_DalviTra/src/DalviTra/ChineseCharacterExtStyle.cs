using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DalviTra
{
    /// <summary>
    /// 拼音汉字的特效属性
    /// </summary>
    public class ChineseCharacterExtStyle : ExtensionStyle
    {
        /// <summary>
        /// 所属元素的id
        /// </summary>
        public int id { get; set; }

        private ObservableCollection<ChineseCharacterModel> characters;
        public ObservableCollection<ChineseCharacterModel> Characters
        {
            get { return characters; }
            set
            {
                characters = value;
                RaisePropertyChanged("Characters");
            }
        }
    }

    /// <summary>
    /// 一个汉字
    /// </summary>
    public class ChineseCharacterModel
    {
        /// <summary>
        /// 笔顺动画，课件里的文件
        /// </summary>
        public string animation_local_path { get; set; }

        public List<ChineseCharacterPinyinModel> pinyin { get; set; }
    }

    /// <summary>
    /// 汉字的一个读音
    /// </summary>
    public class ChineseCharacterPinyinModel
    {
        /// <summary>
        /// 读音音频，课件里的文件
        /// </summary>
        public string audio_local_path { get; set; }
    }
}
