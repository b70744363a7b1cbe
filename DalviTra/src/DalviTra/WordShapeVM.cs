/*
 * View model for word card shapes. It reads the word data from the shape's extension style and
 * offers commands that play the word's audio or its first sentence audio. OnUnUsed stops both
 * sounds.
 */
using GalaSoft.MvvmLight.Command;

namespace DalviTra
{
    public class WordShapeVM : ShapeBaseVM
    {
        public WordShapeVM()
        {
        }

        public WordModel WordData
        {
            get
            {
                // Reads through on every access. The shape's extensionStyle must be a
                // WordExtStyle, since the as-cast result is dereferenced directly.
                return (Shape.extensionStyle as WordExtStyle).wordData;
            }
        }

        private RelayCommand wordShapeAudioBtn;
        public RelayCommand WordShapeAudioBtn
        {
            get
            {
                if (wordShapeAudioBtn == null)
                {
                    wordShapeAudioBtn = new RelayCommand(WordShapeAudioBtnEvent);
                }

                return wordShapeAudioBtn;
            }
        }
        private void WordShapeAudioBtnEvent()
        {
            AudioPlayer.Play(WordData.audio_url);

        }

        private RelayCommand sentenceShapeAudioBtn;
        public RelayCommand SentenceShapeAudioBtn
        {
            get
            {
                if (sentenceShapeAudioBtn == null)
                {
                    sentenceShapeAudioBtn = new RelayCommand(SentenceShapeAudioBtnEvent);
                }

                return sentenceShapeAudioBtn;
            }
        }
        private void SentenceShapeAudioBtnEvent()
        {
            // Only the first sentence audio is played, and nothing happens when the list is null
            // or empty.
            if (WordData.sentence_audio_url != null && WordData.sentence_audio_url.Count > 0)
            {
                AudioPlayer.Play(WordData.sentence_audio_url[0]);
            }
        }

        public override void OnDataLoaded()
        {
            base.OnDataLoaded();
            RaisePropertyChanged("WordData");
        }

        public override void OnUnUsed()
        {
            base.OnUnUsed();
            // Stops exactly the two sources the commands can start, checking the same conditions
            // they rely on.
            if (WordData != null && WordData.audio_url != null)
            {
                AudioPlayer.Stop(WordData.audio_url);
            }
            if (WordData != null && WordData.sentence_audio_url != null && WordData.sentence_audio_url.Count > 0)
            {
                AudioPlayer.Stop(WordData.sentence_audio_url[0]);
            }
        }
    }


}
