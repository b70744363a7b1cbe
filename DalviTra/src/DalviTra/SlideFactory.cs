/*
 * Creates slides: a blank white one, a deep copy of an existing slide, and one parsed from
 * clipboard JSON, each with a fresh id from TimeHelper.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace DalviTra
{
    public class SlideFactory
    {
        /// <summary>
        /// 空白部件
        /// </summary>
        public static Slide BlankSlide()
        {
            return new Slide()
            {
                id = TimeHelper.GetOneId(),
                BackgroundColor = "#ffffff",
                shapes = new ObservableCollection<Shape>(),
                timeLine = new ObservableCollection<ZAnimation>()
            };
        }

        public static Slide CopySlide(Slide slide)
        {
            // Only the slide id is replaced; the copied shapes and timeline entries keep the ids
            // from the source slide.
            var newSlide = fastJSON.JSON.DeepCopy<Slide>(slide);
            //reset new id
            newSlide.id = TimeHelper.GetOneId();
            return newSlide;
        }

        public static Slide SlideFromClipboard(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                // Null or empty text yields null; if parsing gives null, that null is returned
                // with no id assigned.
                return null;
            }
            var slide = fastJSON.JSON.ToObject<Slide>(text);
            if (slide != null)
            {
                slide.id = TimeHelper.GetOneId();
            }
            return slide;
        }

    }
}
