/*
 * Extension style that only carries a WordModel in wordData.
 */
namespace DalviTra
{
    public class WordExtStyle : ExtensionStyle
    {
        public WordModel wordData { get; set; }
    }
}
