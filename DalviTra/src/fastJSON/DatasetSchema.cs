using System.Collections.Generic;

namespace fastJSON
{
    /// <summary>
    /// A plain holder for a name and a list of strings, with no behaviour of its own.
    /// </summary>
    public sealed class DatasetSchema
    {
        public List<string> Info;
        public string Name;
    }
}
