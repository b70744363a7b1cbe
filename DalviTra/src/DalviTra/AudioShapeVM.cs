using GalaSoft.MvvmLight.Command;
using System;
using System.Windows;

namespace DalviTra
{
    /// <summary>
    /// 音频：点击播放或停止，上课时可以自动播放
    /// </summary>
    public class AudioShapeVM : ShapeBaseVM
    {
        bool ifPlaying;
        /// <summary>
        /// 是否正在播放
        /// </summary>
        public bool IfPlaying
        {
            get { return ifPlaying; }
            set { ifPlaying = value; RaisePropertyChanged("IfPlaying"); }
        }

        RelayCommand playClick;
        /// <summary>
        /// 播放或停止
        /// </summary>
        public RelayCommand PlayClick
        {
            get
            {
                return playClick ?? (playClick = new RelayCommand(() =>
                {
                    if (IfPlaying)
                    {
                        AudioPlayer.Stop(Shape.media);
                        IfPlaying = false;
                    }
                    else
                    {
                        Play();
                    }
                }));
            }
        }

        //按音频属性的次数和音量播放
        private void Play()
        {
            var ext = Shape.extensionStyle as AudioExtStyle;
            string media = Shape.media;
            Action end = () =>
            {
                if (Shape.media == media)
                {
                    IfPlaying = false;
                }
            };
            IfPlaying = true;
            AudioPlayer.Play(media, ext != null ? ext.RepeatCount : 1, 0, end, end, null, ext != null ? ext.Volume : 1);
        }

        public override void OnDataLoaded()
        {
            base.OnDataLoaded();
            IfPlaying = false;
            //上课时自动播放（等换页停止原来的声音之后）
            if (MainWindowVM.Instance.CurrentPage == PageType.PlayPage && Shape.extensionStyle is AudioExtStyle ext && ext.AutoPlay)
            {
                var shape = Shape;
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (IfCanUse && Shape == shape)
                    {
                        Play();
                    }
                }));
            }
        }

        public override void OnUnUsed()
        {
            if (IfPlaying)
            {
                AudioPlayer.Stop(Shape.media);
                IfPlaying = false;
            }
            base.OnUnUsed();
        }
    }
}
