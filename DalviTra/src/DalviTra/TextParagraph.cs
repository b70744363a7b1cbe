/*
 * A paragraph is a list of styled runs; Shape.TextRange reads the first run of the first
 * paragraph.
 */
using System.Collections.Generic;

namespace DalviTra
{
    public class TextParagraph
    {
        public List<TextRange> textRangeList;
    }
}
