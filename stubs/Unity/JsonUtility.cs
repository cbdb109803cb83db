// Stand-in for the Unity engine (UnityEngine): plain in-memory objects, no rendering.
// JsonUtility: public and [SerializeField] fields only (not [NonSerialized], static or readonly), enums as ints,
// nested [Serializable] classes/structs, List<T> and T[]; no dictionaries, no properties, no null nested objects
// (written as default objects), null strings written as "". Parsing uses System.Text.Json's JsonDocument.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly object Skip = new object();
        static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        // ---------------- fields ----------------

        static bool IsEngineObjectType(Type t)
        {
            return typeof(Object).IsAssignableFrom(t) && t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal);
        }

        static FieldInfo[] Fields(Type type)
        {
            lock (_fields)
            {
                if (_fields.TryGetValue(type, out var f)) return f;
            }
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType) && !IsEngineObjectType(t); t = t.BaseType)
                chain.Insert(0, t);
            var list = new List<FieldInfo>();
            foreach (var t in chain)
            {
                foreach (var fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (fi.IsInitOnly || fi.IsLiteral || fi.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!fi.IsPublic && !fi.IsDefined(typeof(SerializeField), false)) continue;
                    if (!IsSupported(fi.FieldType)) continue;
                    list.Add(fi);
                }
            }
            var arr = list.ToArray();
            lock (_fields) _fields[type] = arr;
            return arr;
        }

        static bool IsSupported(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElementSupported(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElementSupported(t.GetGenericArguments()[0]);
            if (t.IsGenericType) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System", StringComparison.Ordinal);
        }

        static bool IsElementSupported(Type t)
        {
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))) return false;
            return IsSupported(t);
        }

        // ---------------- writing ----------------

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var t = obj.GetType();
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum || t.IsArray || obj is IList)
                return "{}";
            var sb = new StringBuilder();
            WriteObject(sb, obj, prettyPrint, 0, 0);
            return sb.ToString();
        }

        static void Indent(StringBuilder sb, bool pretty, int level)
        {
            if (!pretty) return;
            sb.Append('\n');
            sb.Append(' ', level * 4);
        }

        static void WriteObject(StringBuilder sb, object obj, bool pretty, int level, int depth)
        {
            sb.Append('{');
            bool first = true;
            foreach (var f in Fields(obj.GetType()))
            {
                if (!first) sb.Append(',');
                first = false;
                Indent(sb, pretty, level + 1);
                WriteString(sb, f.Name);
                sb.Append(pretty ? ": " : ":");
                WriteValue(sb, f.GetValue(obj), f.FieldType, pretty, level + 1, depth + 1);
            }
            if (!first) Indent(sb, pretty, level);
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, object v, Type t, bool pretty, int level, int depth)
        {
            if (t == typeof(string)) { WriteString(sb, (string)v ?? ""); return; }
            if (t.IsEnum) { sb.Append(Convert.ToInt64(v, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)); return; }
            if (t == typeof(bool)) { sb.Append((bool)v ? "true" : "false"); return; }
            if (t == typeof(float)) { WriteFloat(sb, (float)v); return; }
            if (t == typeof(double)) { WriteDouble(sb, (double)v); return; }
            if (t == typeof(char)) { sb.Append(((int)(char)v).ToString(CultureInfo.InvariantCulture)); return; }
            if (t.IsPrimitive) { sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
            if (typeof(Object).IsAssignableFrom(t))
            {
                var o = v as Object;
                sb.Append("{\"instanceID\":").Append(o == null ? 0 : o.GetInstanceID()).Append('}');
                return;
            }
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                sb.Append('[');
                bool first = true;
                if (v is IList list)
                {
                    foreach (var item in list)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        Indent(sb, pretty, level + 1);
                        WriteValue(sb, item, et, pretty, level + 1, depth + 1);
                    }
                }
                if (!first) Indent(sb, pretty, level);
                sb.Append(']');
                return;
            }
            // nested serializable class/struct (null written as a default object, as Unity; depth-limited)
            if (depth > 10) { sb.Append("{}"); return; }
            if (v == null) v = NewInstance(t);
            WriteObject(sb, v, pretty, level, depth);
        }

        static void WriteFloat(StringBuilder sb, float f)
        {
            if (float.IsNaN(f) || float.IsInfinity(f)) { sb.Append('0'); return; }
            sb.Append(f.ToString("R", CultureInfo.InvariantCulture));
        }

        static void WriteDouble(StringBuilder sb, double d)
        {
            if (double.IsNaN(d) || double.IsInfinity(d)) { sb.Append('0'); return; }
            sb.Append(d.ToString("R", CultureInfo.InvariantCulture));
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("X4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        // ---------------- reading ----------------

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (string.IsNullOrWhiteSpace(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsPrimitive || type == typeof(string) || type.IsEnum || type.IsArray || typeof(IList).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            using (var doc = Parse(json))
            {
                var obj = NewInstance(type);
                if (doc.RootElement.ValueKind == JsonValueKind.Object) Fill(doc.RootElement, ref obj);
                return obj;
            }
        }

        static JsonDocument Parse(string json)
        {
            try { return JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }); }
            catch (JsonException ex) { throw new ArgumentException("JSON parse error: " + ex.Message, ex); }
        }

        static object NewInstance(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        static void Fill(JsonElement e, ref object target)
        {
            foreach (var f in Fields(target.GetType()))
            {
                if (!e.TryGetProperty(f.Name, out var pe)) continue;
                var v = ReadValue(pe, f.FieldType, f.GetValue(target));
                if (!ReferenceEquals(v, Skip)) f.SetValue(target, v);
            }
        }

        static object ReadValue(JsonElement e, Type t, object existing)
        {
            var kind = e.ValueKind;
            if (t == typeof(string))
            {
                if (kind == JsonValueKind.String) return e.GetString();
                if (kind == JsonValueKind.Number) return e.GetRawText();
                if (kind == JsonValueKind.True) return "true";
                if (kind == JsonValueKind.False) return "false";
                return Skip;
            }
            if (t == typeof(bool))
            {
                if (kind == JsonValueKind.True) return true;
                if (kind == JsonValueKind.False) return false;
                if (kind == JsonValueKind.Number) return e.GetDouble() != 0;
                return Skip;
            }
            if (t.IsEnum)
            {
                if (kind == JsonValueKind.Number && e.TryGetInt64(out var l)) return Enum.ToObject(t, l);
                if (kind == JsonValueKind.String)
                {
                    try { return Enum.Parse(t, e.GetString(), true); } catch (ArgumentException) { return Skip; }
                }
                return Skip;
            }
            if (t.IsPrimitive)
            {
                double d;
                if (kind == JsonValueKind.Number) d = e.GetDouble();
                else if (kind == JsonValueKind.String && double.TryParse(e.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) { }
                else if (kind == JsonValueKind.True) d = 1;
                else if (kind == JsonValueKind.False) d = 0;
                else return Skip;
                try
                {
                    if (t == typeof(float)) return (float)d;
                    if (t == typeof(double)) return d;
                    if (t == typeof(long) && kind == JsonValueKind.Number && e.TryGetInt64(out var li)) return li;
                    if (t == typeof(ulong) && kind == JsonValueKind.Number && e.TryGetUInt64(out var ul)) return ul;
                    if (t == typeof(char)) return (char)(int)d;
                    return Convert.ChangeType(Math.Truncate(d), t, CultureInfo.InvariantCulture);
                }
                catch (OverflowException) { return Skip; }
            }
            if (typeof(Object).IsAssignableFrom(t)) return Skip;
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                if (kind != JsonValueKind.Array) return Skip;
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = new List<object>();
                foreach (var item in e.EnumerateArray())
                {
                    var v = ReadValue(item, et, null);
                    items.Add(ReferenceEquals(v, Skip) ? (et.IsValueType ? Activator.CreateInstance(et) : null) : v);
                }
                if (t.IsArray)
                {
                    var arr = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                    return arr;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (var it in items) list.Add(it);
                return list;
            }
            if (kind != JsonValueKind.Object) return Skip;
            var obj = NewInstance(t);
            Fill(e, ref obj);
            return obj;
        }
    }
}
