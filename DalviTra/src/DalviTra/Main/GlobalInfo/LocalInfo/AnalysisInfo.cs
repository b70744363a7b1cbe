/*
 * Holds an empty data class with only a parameterless constructor.
 */
namespace DalviTra.Main.GlobalInfo.LocalInfo
{
    public class AnalysisInfo
    {
        public AnalysisInfo() { }
    }
}
