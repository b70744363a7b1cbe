/*
 * Describes exercise books as nested data: a type group holds books, a book holds pages, and a
 * page holds questions. The lower-case properties are plain auto-properties without notifications,
 * while BookGrade and IfPicked raise change notifications so bindings pick up grade labels and
 * selection changes.
 */
using System.Collections.Generic;

namespace DalviTra
{
    /// <summary>
    /// Numeric type code of the group; type_name carries its display name.
    /// </summary>
    public class ExerciseBookTypeModel : BaseModel
    {
        public int type { get; set; }
        /// <summary>
        /// 分组名
        /// </summary>
        public string type_name { get; set; }
        /// <summary>
        /// 教材列表
        /// </summary>
        public List<ExerciseBookModel> books { get; set; }

    }
    public class ExerciseBookModel : BaseModel
    {
        public int id { get; set; }
        public string name { get; set; }
        public int grade_id { get; set; }
        public int volume { get; set; }
        public int book_type { get; set; }
        public int exercise_type { get; set; }
        public string exercise_type_name { get; set; }
        public string cover_image_thum_url { get; set; }
        public List<ExerciseBookPageModel> pages { get; set; }

        /// <summary>
        /// Backing field for BookGrade, a display string kept apart from the numeric grade_id.
        /// </summary>
        private string bookGrade;

        /// <summary>
        /// 年纪
        /// </summary>
        public string BookGrade
        {
            set { bookGrade = value; RaisePropertyChanged("BookGrade"); }
            get { return bookGrade; }
        }
        private bool ifPicked;

        /// <summary>
        /// 是否被选中
        /// </summary>
        public bool IfPicked
        {
            set { ifPicked = value; RaisePropertyChanged("IfPicked"); }
            get { return ifPicked; }
        }
    }
    public class ExerciseBookPageModel : BaseModel
    {
        public int id { get; set; }
        public int natural_code { get; set; }
        public string manual_code { get; set; }
        public string content { get; set; }
        /// <summary>
        /// Unit-node marker stored as an int, not a bool.
        /// </summary>
        public int if_unit_node { get; set; }
        public List<ExerciseQModel> questions { get; set; }
    }
}
