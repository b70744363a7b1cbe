/*
 * Empty abstract base from which GridTableExtStyle, NetPadExtStyle, ReadingExtStyle and
 * WordExtStyle derive.
 */
namespace DalviTra
{
    public abstract class ExtensionStyle : BaseModel
    {
    }
}
