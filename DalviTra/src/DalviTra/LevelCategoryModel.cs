/*
 * Plain data record for a level category, with grade and reading age kept as strings.
 */
namespace DalviTra
{
    public class LevelCategoryModel
    {
        public int id { get; set; }
        public string cat_name { get; set; }
        public string grade { get; set; }
        public string read_age { get; set; }
    }
}
