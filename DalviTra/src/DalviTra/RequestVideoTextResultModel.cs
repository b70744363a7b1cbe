/*
 * Models a voice evaluation result that arrives as a JSON string inside a request, and turns it
 * into colored rich text. The yzs property parses yzsdata on every read. YZSModel holds lines of
 * scored words, and GetRtf finds each marked word in the sample text from left to right and
 * assigns it a color by result type and score. The collected ranges and colors go to RtfHelper,
 * which builds the RTF.
 */
using System;
using System.Collections.Generic;

namespace DalviTra
{
    public class RequestVideoTextResultModel : RequestBaseModel
    {
        public string yzsdata { get; set; }

        /// <summary>
        /// 由收到的评测数据转换得到的YZSModel
        /// </summary>
        public YZSModel yzs
        {
            // Parses yzsdata again on each access, so two reads give separate objects and changes
            // to one are not kept. A null or empty string gives null.
            get
            {
                if (!string.IsNullOrEmpty(this.yzsdata))
                {
                    return fastJSON.JSON.ToObject<YZSModel>(yzsdata);
                }
                return null;
            }
        }
    }

    /// <summary>
    /// 语音评测模型
    /// </summary>
    public class YZSModel
    {
        /// <summary>
        /// word:单词评测 sentence:短句评测 paragraph:段落评测 chn_present:中文朗读，包括字和词 en_present:英文朗读，包括词和句 chn_retell:中文珍
        /// 述 en_retell:英文珍述 chn_open:中文自由说 en_open:英语自由说 retell:句子珍述
        /// </summary>
        public string EvalType { get; set; }
        /// <summary>
        /// 评测后的分行列表
        /// </summary>
        public List<YZSLineModel> lines { get; set; }

        /// <summary>
        /// 总评测结果 ,百分制
        /// </summary>
        public double score { get; set; }

        /// <summary>
        /// 获取按评测结果着色的富文本
        /// </summary>
        public string GetRtf(string sample)
        {
            // An empty sample gives an empty string. lines must be non-null for the loop below.
            if (string.IsNullOrEmpty(sample))
            {
                return "";
            }
            // Colors are hex strings passed to RtfHelper; the medium tier is white.
            string colorError = "#ff0000";
            string colorMedium = "#ffffff";
            string colorGood = "#00ff00";
            string lastColor = null;
            // lastTextRangeResult holds the previous matched span. Its next_location is where the
            // next search starts, so words are matched left to right and never before the previous
            // match.
            SubTextRange lastTextRangeResult = new SubTextRange();
            List<string> colors = new List<string>();
            List<SubTextRange> textranges = new List<SubTextRange>();
            //{"a":"你听到的句子对吗？请回答对或者错？"}
            foreach (var line in lines)
            {
                // For a line whose sample contains Chinese and starts with {"a", the first marked
                // word is dropped when its text is exactly "a". The loop stops at the first marked
                // word either way, and the break after Remove keeps the foreach from continuing
                // over the changed list.
                if (CommonUtils.IsHaveChinese(line.sample) && line.sample.StartsWith("{\"a\""))
                {
                    foreach (var word in line.words)
                    {
                        if (word.type == (int)ReadResultType.True || word.type == (int)ReadResultType.False)
                        {
                            if (word.text == "a")
                            {
                                line.words.Remove(word);
                                break;
                            }
                            break;
                        }
                    }
                }
                // Only words marked True or False are colored; all other types are ignored.
                List<YZSWordModel> markTextList = new List<YZSWordModel>();
                foreach (var word in line.words)
                {
                    if (word.type == (int)ReadResultType.False || word.type == (int)ReadResultType.True)
                    {
                        markTextList.Add(word);
                    }
                }
                for (int i = 0; i < markTextList.Count; i++)
                {
                    var item = markTextList[i];
                    // Tildes are turned into spaces before the word is searched in the sample.
                    string value = item.text.Replace("~", " ");

                    SubTextRange tempTextRange = new SubTextRange();
                    tempTextRange.length = value.Length;
                    // Case-insensitive search from the end of the previous match to the end of the
                    // sample. A word not found gives -1 and is skipped without moving the search
                    // position.
                    tempTextRange.location = sample.IndexOf(value, lastTextRangeResult.next_location, sample.Length - lastTextRangeResult.next_location, StringComparison.CurrentCultureIgnoreCase);

                    if (tempTextRange.location >= 0)
                    {
                        // The gap between the previous match and this one takes the previous
                        // word's color, so spaces and punctuation follow the word before them.
                        // Before the first match lastColor is null, so leading text gets no range.
                        if (lastTextRangeResult.length != 0 && lastColor != null)
                        {
                            if (tempTextRange.location > lastTextRangeResult.next_location)
                            {
                                colors.Add(lastColor);
                                textranges.Add(new SubTextRange()
                                {
                                    location = lastTextRangeResult.next_location,
                                    length = tempTextRange.location - lastTextRangeResult.next_location,
                                });
                            }
                        }
                        if (item.type == (int)ReadResultType.False)
                        {
                            lastColor = colorError;
                        }
                        else if (item.type == (int)ReadResultType.True)
                        {
                            // True words start with the error color and are raised by score: 8.0
                            // gives good, 6.5 gives medium, 5.0 stays error.
                            lastColor = colorError;
                            if (item.score >= 7.5)
                                lastColor = colorGood;
                            else if (item.score >= 6.0)
                                lastColor = colorMedium;
                        }

                        colors.Add(lastColor);
                        textranges.Add(tempTextRange);
                        lastTextRangeResult = tempTextRange;
                    }
                }
            }
            // Text after the last match takes the last word's color.
            if (lastTextRangeResult.length != 0 && lastColor != null)
            {
                if (sample.Length > lastTextRangeResult.next_location)
                {
                    colors.Add(lastColor);
                    textranges.Add(new SubTextRange()
                    {
                        location = lastTextRangeResult.next_location,
                        length = sample.Length - lastTextRangeResult.next_location,
                    });
                }
            }
            // colors and textranges are always added in pairs, so the two lists have equal length
            // and matching indexes when passed with the size 60 and the font name.
            return RtfHelper.GetMutiColorRtf(sample, 60, colors, textranges, "微软雅黑");
        }

    }

    /// <summary>
    /// 每句话评测数据
    /// </summary>
    public class YZSLineModel
    {
        /// <summary>
        /// 句子的开始时间
        /// </summary>
        public double begin { get; set; }

        /// <summary>
        /// 句子的结束时间
        /// </summary>
        public double end { get; set; }

        /// <summary>
        /// 流利度，百分制
        /// </summary>
        public double fluency { get; set; }

        /// <summary>
        /// 完整度，百分制
        /// </summary>
        public double integrity { get; set; }

        /// <summary>
        /// 发音准确度，百分制
        /// </summary>
        public double pronunciation { get; set; }

        /// <summary>
        /// 原句在ABAB文件里面的标准文本
        /// </summary>
        public string sample { get; set; }

        /// <summary>
        /// 总评测结果 ,百分制
        /// </summary>
        public double score { get; set; }

        /// <summary>
        /// 用户句子
        /// </summary>
        public string usertext { get; set; }

        /// <summary>
        /// 每个评测单词
        /// </summary>
        public List<YZSWordModel> words { get; set; }
    }

    /// <summary>
    /// 每个单词评测数据
    /// </summary>
    public class YZSWordModel
    {
        /// <summary>
        /// 单词在句子里的截取开始时间
        /// </summary>
        public double begin { get; set; }

        /// <summary>
        /// 单词在句子里的截取结束时间
        /// </summary>
        public double end { get; set; }

        /// <summary>
        /// 百分制得分
        /// </summary>
        public double score { get; set; }

        /// <summary>
        /// 原句在ABAB文件里面的标准文本
        /// </summary>
        public string text { get; set; }

        /// <summary>
        /// 音量大小。音量的取值范围：0~32768
        /// </summary>
        public double volume { get; set; }

        /// <summary>
        /// 类型 0：语音评测 1：正确 2：错误 3：省略(不用)
        /// </summary>
        public double type { get; set; }
    }
}
