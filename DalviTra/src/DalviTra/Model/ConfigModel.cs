/*
 * Plain data holder pairing a name string with a value string.
 */
namespace DalviTra.Model
{
    public class ConfigModel
    {
        #region Property
        public string name { get; set; }
        public string value { get; set; }
        #endregion
    }

}
