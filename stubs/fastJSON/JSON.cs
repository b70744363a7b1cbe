/*
 * Stand-in for the fastJSON library's JSON class (fastJSON is not served here): the members that
 * DalviTra calls, handing on to Newtonsoft.Json.
 * - Public fields and properties are written; a member marked with an attribute named
 *   JsonIgnoreAttribute (PPTParse's own or Newtonsoft's) or XmlIgnoreAttribute is skipped.
 * - An object whose runtime type differs from the type it is declared as (an ExtensionStyle
 *   subclass, a value in an object-typed slot) starts with "$type": "Namespace.Type, Assembly".
 *   Collections, generic types and primitives never carry one, so every name written passes the
 *   .qj import check (UserCoursewareVM.IsOwnTypeName).
 * - Reading honours those "$type"s, and "$types" tables whose ids a "$type" names. An object-typed
 *   slot without "$type" gets Dictionary<string, object>, List<object> or a primitive, as Parse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace fastJSON
{
    public static class JSON
    {
        private const string TypeKey = "$type";
        private const string TypesKey = "$types";

        private static readonly IContractResolver Resolver = new MemberResolver();

        /// <summary>
        /// Characters outside ASCII are written as \u escapes.
        /// </summary>
        public static string ToJSON(object obj)
        {
            return Write(obj, StringEscapeHandling.EscapeNonAscii);
        }

        /// <summary>
        /// As ToJSON, with characters outside ASCII written as they are.
        /// </summary>
        public static string ToJsonWithUnEscaped(object obj)
        {
            return Write(obj, StringEscapeHandling.Default);
        }

        public static T ToObject<T>(string json)
        {
            return (T)ReadValue(ResolveTypeIds(ParseToken(json)), typeof(T), CreateSerializer());
        }

        /// <summary>
        /// The JSON text as Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, long, double,
        /// bool or null nodes; "$type" and "$types" stay plain entries.
        /// </summary>
        public static object Parse(string json)
        {
            return ToPlain(ParseToken(json));
        }

        /// <summary>
        /// A copy through JSON: ignored members keep the defaults of a new object, and a value
        /// declared as a base type comes back as its own subclass.
        /// </summary>
        public static T DeepCopy<T>(T obj)
        {
            if (obj == null)
            {
                return default(T);
            }
            JsonSerializer serializer = CreateSerializer();
            using (JTokenWriter writer = new JTokenWriter())
            {
                WriteValue(writer, obj, typeof(T), serializer);
                return (T)ReadValue(writer.Token, typeof(T), serializer);
            }
        }

        private static JsonSerializer CreateSerializer()
        {
            return JsonSerializer.Create(new JsonSerializerSettings
            {
                ContractResolver = Resolver,
                DateParseHandling = DateParseHandling.None,
                ObjectCreationHandling = ObjectCreationHandling.Replace,
            });
        }

        private static string Write(object obj, StringEscapeHandling escape)
        {
            using (StringWriter text = new StringWriter(CultureInfo.InvariantCulture))
            {
                using (JsonTextWriter writer = new JsonTextWriter(text) { StringEscapeHandling = escape })
                {
                    CreateSerializer().Serialize(writer, obj);
                }
                return text.ToString();
            }
        }

        private static JToken ParseToken(string json)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                return JToken.ReadFrom(reader);
            }
        }

        private static void WriteValue(JsonWriter writer, object value, Type declaredType, JsonSerializer serializer)
        {
            Type type = value.GetType();
            if (type != declaredType && !type.IsGenericType && serializer.ContractResolver.ResolveContract(type) is JsonObjectContract)
            {
                JObject obj = JObject.FromObject(value, serializer);
                obj.AddFirst(new JProperty(TypeKey, type.FullName + ", " + type.Assembly.GetName().Name));
                obj.WriteTo(writer);
            }
            else
            {
                serializer.Serialize(writer, value);
            }
        }

        private static object ReadValue(JToken token, Type declaredType, JsonSerializer serializer)
        {
            if (token.Type == JTokenType.Null)
            {
                return declaredType.IsValueType ? Activator.CreateInstance(declaredType) : null;
            }
            JValue name = (token as JObject)?[TypeKey] as JValue;
            Type type = name != null && name.Type == JTokenType.String ? FindType((string)name) : null;
            if (type == null || !declaredType.IsAssignableFrom(type))
            {
                if (declaredType == typeof(object))
                {
                    return ToPlain(token);
                }
                type = declaredType;
            }
            return token.ToObject(type, serializer);
        }

        /// <summary>
        /// "Namespace.Type, Assembly[, Version=...]" to its type, from the loaded assemblies first.
        /// </summary>
        private static Type FindType(string name)
        {
            int comma = name.IndexOf(',');
            if (comma < 0 || name.IndexOf('[') >= 0)
            {
                return null;
            }
            string typeName = name.Substring(0, comma).Trim();
            string assemblyName = name.Substring(comma + 1).Split(',')[0].Trim();
            Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName);
            return assembly != null ? assembly.GetType(typeName) : Type.GetType(typeName + ", " + assemblyName, false);
        }

        /// <summary>
        /// A root "$types" table names each type once, and a "$type" may give its id instead of
        /// the name: the ids are turned back into names.
        /// </summary>
        private static JToken ResolveTypeIds(JToken root)
        {
            JObject rootObject = root as JObject;
            JObject types = rootObject?[TypesKey] as JObject;
            if (types == null)
            {
                return root;
            }
            rootObject.Remove(TypesKey);
            Dictionary<string, string> names = new Dictionary<string, string>();
            foreach (JProperty type in types.Properties())
            {
                names[type.Value.ToString()] = type.Name;
            }
            foreach (JProperty typeRef in rootObject.Descendants().OfType<JProperty>().Where(p => p.Name == TypeKey).ToList())
            {
                if (names.TryGetValue(typeRef.Value.ToString(), out string typeName))
                {
                    typeRef.Value = typeName;
                }
            }
            return root;
        }

        private static object ToPlain(JToken token)
        {
            JObject obj = token as JObject;
            if (obj != null)
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                foreach (JProperty property in obj.Properties())
                {
                    dict[property.Name] = ToPlain(property.Value);
                }
                return dict;
            }
            JArray array = token as JArray;
            if (array != null)
            {
                return array.Select(ToPlain).ToList();
            }
            return ((JValue)token).Value;
        }

        /// <summary>
        /// Skips the ignored members and routes every value whose declared type could hold a
        /// subclass (object, abstract and other unsealed classes, interfaces; not collections)
        /// through DeclaredTypeConverter, for members, list items and dictionary values alike.
        /// </summary>
        private sealed class MemberResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                string[] ignoreNames = { "JsonIgnoreAttribute", "XmlIgnoreAttribute" };
                if (member.GetCustomAttributes(true).Any(a => ignoreNames.Contains(a.GetType().Name)))
                {
                    property.Ignored = true;
                }
                else if (property.Converter == null && IsOpen(property.PropertyType))
                {
                    property.Converter = new DeclaredTypeConverter(property.PropertyType);
                }
                return property;
            }

            protected override JsonArrayContract CreateArrayContract(Type objectType)
            {
                JsonArrayContract contract = base.CreateArrayContract(objectType);
                if (IsOpen(contract.CollectionItemType))
                {
                    contract.ItemConverter = new DeclaredTypeConverter(contract.CollectionItemType);
                }
                return contract;
            }

            protected override JsonDictionaryContract CreateDictionaryContract(Type objectType)
            {
                JsonDictionaryContract contract = base.CreateDictionaryContract(objectType);
                if (IsOpen(contract.DictionaryValueType))
                {
                    contract.ItemConverter = new DeclaredTypeConverter(contract.DictionaryValueType);
                }
                return contract;
            }

            private static bool IsOpen(Type type)
            {
                return type != null && !type.IsValueType && !type.IsSealed && !typeof(IEnumerable).IsAssignableFrom(type);
            }
        }

        private sealed class DeclaredTypeConverter : JsonConverter
        {
            private readonly Type declaredType;

            public DeclaredTypeConverter(Type declaredType)
            {
                this.declaredType = declaredType;
            }

            public override bool CanConvert(Type objectType)
            {
                return true;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                WriteValue(writer, value, declaredType, serializer);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                return ReadValue(JToken.Load(reader), declaredType, serializer);
            }
        }
    }
}
