/*
 * Drives a read-along page shape: each click_data entry has a sort key, an optional local audio
 * path and optional chinese_text. Choosing an entry checks it, plays its audio and shows its text
 * while translation is on. With IfReadingAll set, the first callback passed to AudioPlayer.Play
 * chains each playback to the next entry until none is left. CurrentSort, currentAudioName and
 * shouldTranslateText carry state between these calls; OnDataLoaded and OnUnUsed reset them.
 */
using GalaSoft.MvvmLight.Command;
using System.Collections.ObjectModel;
using System.Windows;
using fastJSON;


namespace DalviTra
{
    public class ReadingShapeVM : ShapeBaseVM
    {

        /// <summary>
        /// -1 means no entry is current, so reading all starts from the first entry in click_data.
        /// </summary>
        int CurrentSort=-1;
        /// <summary>
        /// Kept so playback can be stopped by name when reading stops or the shape is unused.
        /// </summary>
        string currentAudioName = "";

        public ReadingShapeVM()
        {
            ThumbVisibilities[2] = System.Windows.Visibility.Hidden;
            ThumbVisibilities[4] = System.Windows.Visibility.Hidden;
            ThumbVisibilities[6] = System.Windows.Visibility.Hidden;
            ThumbVisibilities[8] = System.Windows.Visibility.Hidden;
        }


        #region 交互

        private bool ifTranslate= false;
        /// <summary>
        /// Turning it on shows the text remembered for the current entry, if any; turning it off,
        /// or on with nothing remembered, hides the translation.
        /// </summary>
        public bool IfTranslate
        {
            get { return ifTranslate; }
            set
            {
                ifTranslate = value;
                this.RaisePropertyChanged("IfTranslate");
                if(IfTranslate && !string.IsNullOrEmpty(shouldTranslateText))
                {
                    ShowTranslate(shouldTranslateText);
                }else
                {
                    HideTranslate();
                }

            }
        }


        private bool ifReadingAll = false;
        /// <summary>
        /// The early return on an unchanged value keeps repeated sets from stopping audio or
        /// restarting playback. Turning it on with no click entries sets it back off, which stops
        /// audio, and shows a tip; otherwise reading resumes at CurrentSort, or at the first
        /// entry's sort when that is -1.
        /// </summary>
        public bool IfReadingAll
        {
            get { return ifReadingAll; }
            set
            {
                if(ifReadingAll == value)
                {
                    return;
                }
                ifReadingAll = value;
                this.RaisePropertyChanged("IfReadingAll");
                if(!ifReadingAll)
                {
                    AudioPlayer.Stop(currentAudioName);
                    HideTranslate();

                }
                else 
                {
                    if (extStyle.pageInfo.click_data.Count == 0)
                    {
                        IfReadingAll = false;
                        TipManager.Tips("当前页面没有可点读区域");
                    }
                    else
                    {
                        if (CurrentSort == -1)
                        {
                            CurrentSort = extStyle.pageInfo.click_data[0].sort;
                        }
                        ChooseClickEvent(CurrentSort);
                    }

                }
            }
        }


        /// <summary>
        /// Text of the current entry, kept so IfTranslate can show it when translation is switched
        /// on later.
        /// </summary>
        private string shouldTranslateText ="";
        /// <summary>
        /// The key ends in Shape.id, so HideTranslate closes only this shape's text; empty text
        /// shows nothing.
        /// </summary>
        public void ShowTranslate(string text)
        {
            if(!string.IsNullOrEmpty(text))
            {
                LoadingManager.Show(text,false,20, "ReadingShapeTranslate" + Shape.id);
            }

        }

        public void HideTranslate()
        {
            LoadingManager.Hide("ReadingShapeTranslate" + Shape.id);
        }

     

        /// <summary>
        /// While reading all, the first callback chooses the first entry in click_data order whose
        /// sort is greater and whose ifJump is false. Example: sorts 1, 2, 3 with entry 2 marked
        /// ifJump play 1 and then 3.
        /// </summary>
        public void PlayAudio(PageClickModel model)
        {
            currentAudioName = model.audio_local_path;
            AudioPlayer.Play(model.audio_local_path, extStyle.Times, (int)extStyle.Space,
                   () =>
                   {
                       if (IfReadingAll)
                       {
                           foreach (var item in extStyle.pageInfo.click_data)
                           {
                               if (item.sort > model.sort && item.ifJump==false)
                               {
                                   ChooseClickEvent(item.sort);
                                   return;
                               }
                           }
                           //如果没有下个点读区域，设置为结束状态，下次全部点读从头开始
                           CurrentSort = -1;
                           IfReadingAll = false;
                       }
                   }, () =>
                   {
                   });
        }

        private RelayCommand<int> chooseClick;
        public RelayCommand<int> ChooseClick
        {
            get
            {
                if (chooseClick == null)
                {
                    chooseClick = new RelayCommand<int>(ChooseClickEvent);
                }
                return chooseClick;
            }
        }
        /// <summary>
        /// Checks the entries with this sort and unchecks the rest. The text is remembered even
        /// when translation is off, and audio plays only when the entry has a local path. With no
        /// matching sort nothing is checked, the translation is hidden and CurrentSort keeps its
        /// value.
        /// </summary>
        void ChooseClickEvent(int sort)
        {
            string translateText = "";
            PageClickModel currentValue = null;
            foreach (var item in extStyle.pageInfo.click_data)
            {
                if (item.sort == sort)
                {
                    CurrentSort = sort;
                    item.IsChecked = true;
                    if (!string.IsNullOrEmpty(item.chinese_text))
                    {
                        translateText = item.chinese_text;
                    }
                    if(!string.IsNullOrEmpty(item.audio_local_path))
                    {
                        currentValue = item;
                    }
                }else
                {
                    item.IsChecked = false;
                }
            }
            shouldTranslateText = translateText;
            if(!string.IsNullOrEmpty(translateText) && IfTranslate)
            {
                ShowTranslate(translateText);
            }
            else
            {
                HideTranslate();
            }
            if(currentValue != null)
            {
                PlayAudio(currentValue);
               
            }
        }
        #endregion
        ReadingExtStyle extStyle;
        /// <summary>
        /// Resets reading and translation before taking the new extension style; the false branch
        /// of IfReadingAll does not read extStyle, so it can run first. A null click_data is
        /// replaced by an empty collection so the loops over it can run.
        /// </summary>
        public override void OnDataLoaded()
        {
            base.OnDataLoaded();
            IfReadingAll = false;
            IfTranslate = false;
            shouldTranslateText = "";
            extStyle = Shape.extensionStyle as ReadingExtStyle;
            if(extStyle.pageInfo.click_data ==null)
            {
                extStyle.pageInfo.click_data = new ObservableCollection<PageClickModel>();
            }
            foreach (var item in extStyle.pageInfo.click_data)
            {
                item.IsChecked = false;
            }
            CurrentSort = -1;
        }

        /// <summary>
        /// Stops audio directly too, because IfReadingAll returns early when already false, so
        /// audio from a single chosen entry would not be stopped through it.
        /// </summary>
        public override void OnUnUsed()
        {
            base.OnUnUsed();
            IfReadingAll = false;
            IfTranslate = false;
            shouldTranslateText = "";
            AudioPlayer.Stop(currentAudioName);
            HideTranslate();
        }
    }
}
