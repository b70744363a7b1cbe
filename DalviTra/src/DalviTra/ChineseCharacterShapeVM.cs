using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DalviTra
{
    /// <summary>
    /// 拼音汉字形状：每个格子一个汉字，输入后查询拼音，下载笔顺动画和读音到课件
    /// 视图发来的消息以格子的汉字（ChineseCharacterModel）为 data，发给视图的消息也一样
    /// </summary>
    public class ChineseCharacterShapeVM : ShapeBaseVM
    {
        /// <summary>
        /// 正在播放笔顺动画的汉字
        /// </summary>
        ChineseCharacterModel animationModel;

        public ChineseCharacterShapeVM()
        {
            Register(new List<ushort>
            {
                (ushort)PrepareEvents.ChineseTextChange,
                (ushort)PrepareEvents.ChineseTextRemove,
                (ushort)PrepareEvents.ChineseTextKeyBack,
                (ushort)PrepareEvents.ChineseTextKeyLeft,
                (ushort)PrepareEvents.ChineseTextKeyRight,
                (ushort)PrepareEvents.ChineseWebLoaded,
                (ushort)PrepareEvents.ChineseWebUnloaded,
            });
        }

        ObservableCollection<ChineseCharacterModel> Characters
        {
            get { return (Shape.extensionStyle as ChineseCharacterExtStyle).Characters; }
        }

        public override void ProcessEvent(MsgBase msg)
        {
            if (!IfCanUse || Shape == null)
                return;
            var model = msg.data as ChineseCharacterModel;
            int index = Characters.IndexOf(model);
            //不是这个形状的格子
            if (index < 0)
                return;
            switch ((PrepareEvents)msg.msgId)
            {
                //输入文字：空格子填入第一个字，其余的字依次插在后面
                case PrepareEvents.ChineseTextChange:
                    foreach (char c in msg.tag as string)
                    {
                        if (!CommonUtils.IsHaveChinese(c.ToString()))
                            continue;
                        if (!string.IsNullOrEmpty(Characters[index].character))
                        {
                            Shape.shapeStyle.Width += Shape.shapeStyle.Width / Characters.Count;
                            Characters.Insert(++index, new ChineseCharacterModel());
                        }
                        Characters[index].character = c.ToString();
                        LookUp(Characters[index]);
                    }
                    Send((ushort)PrepareEvents.ChineseInputFocusIndexChange, Characters[index]);
                    break;
                //退格删除这个字，焦点移到左边；Delete删除这个字，焦点留在原位
                case PrepareEvents.ChineseTextKeyBack:
                case PrepareEvents.ChineseTextRemove:
                    if (Characters.Count > 1)
                    {
                        Shape.shapeStyle.Width -= Shape.shapeStyle.Width / Characters.Count;
                        Characters.RemoveAt(index);
                    }
                    else
                    {
                        Characters[0] = new ChineseCharacterModel();
                    }
                    index = msg.msgId == (ushort)PrepareEvents.ChineseTextKeyBack ? index - 1 : index;
                    Send((ushort)PrepareEvents.ChineseInputFocusIndexChange, Characters[Math.Max(0, Math.Min(index, Characters.Count - 1))]);
                    break;
                case PrepareEvents.ChineseTextKeyLeft:
                    if (index > 0)
                        Send((ushort)PrepareEvents.ChineseFocusLeft, Characters[index - 1]);
                    break;
                case PrepareEvents.ChineseTextKeyRight:
                    if (index < Characters.Count - 1)
                        Send((ushort)PrepareEvents.ChineseFocusRight, Characters[index + 1]);
                    break;
                //笔顺动画加载结果（tag 为是否成功）
                case PrepareEvents.ChineseWebLoaded:
                    if (!(bool)msg.tag)
                        TipManager.Tips("笔顺动画加载失败");
                    break;
                case PrepareEvents.ChineseWebUnloaded:
                    if (animationModel == model)
                        animationModel = null;
                    break;
            }
        }

        /// <summary>
        /// 查询汉字的拼音（查不到时提示服务器的消息），把笔顺动画和每个读音的音频下载到课件
        /// </summary>
        void LookUp(ChineseCharacterModel model)
        {
            string character = model.character;
            HttpHelper.Post(HttpParam.GetChineseCharacterInfo(character), (data, response) =>
            {
                var info = response.GetData<ChineseCharacterModel>();
                //已经改成别的字
                if (info == null || model.character != character)
                    return;
                model.animation_url = info.animation_url;
                model.pinyin = info.pinyin ?? new List<ChineseCharacterPinyinModel>();
                HttpDownloadHelper.DownloadFileToPresentation(info.animation_url, (name, ifSuccess) =>
                {
                    if (ifSuccess)
                        model.animation_local_path = name;
                });
                foreach (var pinyin in model.pinyin)
                {
                    HttpDownloadHelper.DownloadFileToPresentation(pinyin.audio_url, (name, ifSuccess) =>
                    {
                        if (ifSuccess)
                            pinyin.audio_local_path = name;
                    });
                }
            });
        }

        RelayCommand<ChineseCharacterPinyinModel> playPinyinClick;
        /// <summary>
        /// 点击拼音播放读音
        /// </summary>
        public RelayCommand<ChineseCharacterPinyinModel> PlayPinyinClick
        {
            get { return playPinyinClick ?? (playPinyinClick = new RelayCommand<ChineseCharacterPinyinModel>(pinyin => AudioPlayer.Play(pinyin.audio_local_path))); }
        }

        RelayCommand<ChineseCharacterModel> animationClick;
        /// <summary>
        /// 播放、停止一个字的笔顺动画
        /// </summary>
        public RelayCommand<ChineseCharacterModel> AnimationClick
        {
            get
            {
                return animationClick ?? (animationClick = new RelayCommand<ChineseCharacterModel>(model =>
                {
                    if (animationModel != null)
                    {
                        bool ifSame = animationModel == model;
                        Send((ushort)PrepareEvents.ChineseAnimationStop, animationModel);
                        animationModel = null;
                        if (ifSame)
                            return;
                    }
                    if (string.IsNullOrEmpty(model.animation_local_path))
                    {
                        TipManager.Tips("这个字还没有笔顺动画");
                        return;
                    }
                    animationModel = model;
                    Send((ushort)PrepareEvents.ChineseAnimationPlay, model, null, new Uri(FileManager.GetPresentationPath(model.animation_local_path)).AbsoluteUri);
                }));
            }
        }

        public override void OnUnUsed()
        {
            if (animationModel != null)
            {
                Send((ushort)PrepareEvents.ChineseAnimationStop, animationModel);
                animationModel = null;
            }
            base.OnUnUsed();
        }
    }
}
