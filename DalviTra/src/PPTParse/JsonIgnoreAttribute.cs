using System;
using System.Linq;

namespace PPTParse
{
    /// <summary>
    /// json解析忽略该属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property| AttributeTargets.All)]
    public class JsonIgnoreAttribute : Attribute
    {
    }
}
