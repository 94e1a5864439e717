// Stand-in for Unity's serializer when reading Resources/*.json: fields, private [SerializeField] too (engine not available here).
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine.StandIn
{
    internal static class Json
    {
        private class Resolver : DefaultContractResolver
        {
            /// <summary>
            /// The base list holds Json.NET's default members, which include public properties, so
            /// the JSON can set those too. Unity's serializer reads fields only. Private fields
            /// marked [SerializeField] are then added from each class up the hierarchy, skipping
            /// any name already in the list.
            /// </summary>
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var props = base.CreateProperties(type, memberSerialization);
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!f.IsDefined(typeof(SerializeField), true)) continue;
                        bool known = false;
                        foreach (var p in props) if (p.UnderlyingName == f.Name) known = true;
                        if (known) continue;
                        var jp = CreateProperty(f, memberSerialization);
                        jp.Readable = jp.Writable = true;
                        props.Add(jp);
                    }
                return props;
            }
        }

        /// <summary>An asset field read from a string is a Resources path; scene references are left for the filling.</summary>
        private class AssetConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }
            public override bool CanWrite { get { return false; } }
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { throw new NotSupportedException(); }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var token = JToken.Load(reader);
                if (objectType == typeof(GameObject) || typeof(Component).IsAssignableFrom(objectType)) return existingValue;
                if (token.Type == JTokenType.String) return Resources.Load((string)token, objectType) ?? Resources.Blank(objectType, (string)token);
                if (token is JObject o)
                {
                    // "$type" names a subclass of the declared asset type (a list of ItemInfo holds FoodItemInfo...).
                    var named = o["$type"] != null ? FindType((string)o["$type"]) : null;
                    if (named != null && existingValue == null && objectType.IsAssignableFrom(named)) objectType = named;
                    var asset = existingValue ?? (typeof(ScriptableObject).IsAssignableFrom(objectType) ? ScriptableObject.CreateQuiet(objectType) : Resources.Blank(objectType, ""));
                    if (asset != null) serializer.Populate(o.CreateReader(), asset);
                    return asset;
                }
                return existingValue;
            }
        }

        internal static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new Resolver(),
            Converters = { new AssetConverter() },
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
        });

        internal static void Populate(object target, string json)
        {
            using (var reader = new JsonTextReader(new System.IO.StringReader(json)))
                Serializer.Populate(reader, target);
        }

        internal static object ToObject(JToken token, Type type) { return token.ToObject(type, Serializer); }

        /// <summary>A type by "Full.Name" or "Full.Name, Assembly", searched in every loaded assembly.</summary>
        internal static Type FindType(string name)
        {
            var t = Type.GetType(name);
            if (t != null) return t;
            var full = name.Split(',')[0].Trim();
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                t = a.GetType(full);
                if (t != null) return t;
            }
            return null;
        }
    }
}
