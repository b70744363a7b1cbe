/*
 * Groups level items under a scene name; the constructor starts the book list empty rather than
 * null.
 */
using System.Collections.Generic;

namespace DalviTra
{
    public class ThemeItemModel
    {
        public ThemeItemModel()
        {
            book = new List<LevelItemModel>();
        }
        public string scene { get; set; }
        public List<LevelItemModel> book { get; set; }
    }
}
