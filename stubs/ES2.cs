// Stand-in for the save-file plug-in (ES2), on Json.NET. An id is "file?tag=name" or a plain file
// name; each file under Application.persistentDataPath is a JSON object of tags. Plain objects are
// written with all their fields, shared objects stay shared, and of a script only its own public
// fields that hold no engine objects or scripts; engine objects themselves are never written.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

public static class ES2 {
    class Fields : DefaultContractResolver {
        protected override List<MemberInfo> GetSerializableMembers(Type type) {
            if (type.Namespace != null && type.Namespace.StartsWith("System")) return base.GetSerializableMembers(type);
            bool script = typeof(UnityEngine.Object).IsAssignableFrom(type);
            var flags = BindingFlags.Instance | BindingFlags.Public | (script ? 0 : BindingFlags.NonPublic);
            // A plain object's field may hold a script, whose own fields are written; engine objects never are.
            return type.GetFields(flags)
                .Where(f => f.DeclaringType.Assembly != typeof(ES2).Assembly)
                .Where(f => !typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType.GetElementType() ?? f.FieldType)
                    || !script && f.FieldType.Assembly != typeof(ES2).Assembly)
                .Cast<MemberInfo>().ToList();
        }
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization) {
            var p = base.CreateProperty(member, memberSerialization);
            p.Readable = p.Writable = true;
            return p;
        }
        protected override JsonObjectContract CreateObjectContract(Type type) {
            var c = base.CreateObjectContract(type);
            if (c.DefaultCreator == null && !type.IsAbstract) c.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(type);
            return c;
        }
    }

    static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings {
        ContractResolver = new Fields(), PreserveReferencesHandling = PreserveReferencesHandling.Objects
    });

    static void Split(string id, out string file, out string tag) {
        var parts = id.Split(new[] { "?tag=" }, 2, StringSplitOptions.None);
        file = Path.Combine(UnityEngine.Application.persistentDataPath, parts[0]);
        tag = parts.Length > 1 ? parts[1] : "";
    }

    static JObject Read(string file) { return File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject(); }

    public static void Save<T>(T value, string id) {
        string file, tag;
        Split(id, out file, out tag);
        var tags = Read(file);
        tags[tag] = JToken.FromObject(value, serializer);
        File.WriteAllText(file, tags.ToString());
    }

    /// <summary>Throws when the file or the tag is missing.</summary>
    public static T Load<T>(string id) {
        string file, tag;
        Split(id, out file, out tag);
        var value = Read(file)[tag];
        if (value == null) throw new IOException("ES2: nothing saved as " + id);
        return value.ToObject<T>(serializer);
    }

    public static T[] LoadArray<T>(string id) { return Load<T[]>(id); }

    public static bool Exists(string id) {
        string file, tag;
        Split(id, out file, out tag);
        return File.Exists(file) && (id.IndexOf("?tag=") < 0 || Read(file)[tag] != null);
    }

    /// <summary>Deletes one tag, or the whole file for a plain name.</summary>
    public static void Delete(string id) {
        string file, tag;
        Split(id, out file, out tag);
        if (id.IndexOf("?tag=") < 0) { File.Delete(file); return; }
        var tags = Read(file);
        tags.Remove(tag);
        File.WriteAllText(file, tags.ToString());
    }
}
