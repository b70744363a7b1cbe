using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Update
{
    public class SerializationUtils
    {
        public static T DeserializeXML<T>(string path) where T : class
        {
            try
            {
                T t = default(T);
                using (Stream xmlReader = new FileStream(path, FileMode.Open, FileAccess.Read))
                {

                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    t = (T)serializer.Deserialize(xmlReader);
                }
                return t;
            }
            catch (Exception)
            {
                return null;
            }
        }
        public static void SerializeXML(string path, object t)
        {
            using (var writer = new StreamWriter(path, false, Encoding.UTF8))
            {
                var serializer = new XmlSerializer(t.GetType());
                serializer.Serialize(writer, t);
            }
        }

        public static void SerializeXmlNotRootNamespace(string path, object t)
        {
            using (var writer = new StreamWriter(path))
            {
                var serializeNamespace = new XmlSerializerNamespaces();
                serializeNamespace.Add("", "");
                var serializer = new XmlSerializer(t.GetType());
                serializer.Serialize(writer, t, serializeNamespace);
            }
        }

    }
}
