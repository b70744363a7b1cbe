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
    /// 一个汉字（教育接口 character 的返回）
    /// </summary>
    public class ChineseCharacterModel : BaseModel
    {
        private string _character;
        /// <summary>
        /// 汉字，空格子为空
        /// </summary>
        public string character
        {
            get { return _character; }
            set { _character = value; RaisePropertyChanged("character"); }
        }

        /// <summary>
        /// 笔顺动画的地址
        /// </summary>
        public string animation_url { get; set; }

        /// <summary>
        /// 笔顺动画，课件里的文件
        /// </summary>
        public string animation_local_path { get; set; }

        private List<ChineseCharacterPinyinModel> _pinyin;
        /// <summary>
        /// 读音，显示在格子上方
        /// </summary>
        public List<ChineseCharacterPinyinModel> pinyin
        {
            get { return _pinyin; }
            set { _pinyin = value; RaisePropertyChanged("pinyin"); }
        }
    }

    /// <summary>
    /// 汉字的一个读音
    /// </summary>
    public class ChineseCharacterPinyinModel
    {
        /// <summary>
        /// 拼音（带声调）
        /// </summary>
        public string text { get; set; }

        /// <summary>
        /// 读音音频的地址
        /// </summary>
        public string audio_url { get; set; }

        /// <summary>
        /// 读音音频，课件里的文件
        /// </summary>
        public string audio_local_path { get; set; }
    }
}
