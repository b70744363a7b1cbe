using System.Reflection;

namespace DalviTra
{
    /// <summary>
    /// 浅复制
    /// </summary>
    public static class CloneUtil
    {
        private static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// 复制对象本身，字段引用的对象不复制
        /// </summary>
        public static T LightClone<T>(this T source) where T : class
        {
            return source == null ? null : (T)memberwiseClone.Invoke(source, null);
        }
    }
}
