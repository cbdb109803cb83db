// Stand-in for the Unity engine (UnityEngine): plain in-memory objects, no rendering.
// Reflection helpers: MonoBehaviour messages found by name on any visibility, and Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> _cache = new Dictionary<(Type, string, int), MethodInfo>();

        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>Finds an instance method by name and parameter count, on the type or its bases, any visibility.</summary>
        public static MethodInfo Find(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            lock (_cache)
            {
                if (_cache.TryGetValue(key, out var m)) return m;
            }
            MethodInfo found = null;
            for (var t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (var mi in t.GetMethods(Flags))
                {
                    if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length == argc) { found = mi; break; }
                }
            }
            lock (_cache) _cache[key] = found;
            return found;
        }

        /// <summary>Calls a parameterless message if the behaviour declares it; exceptions are logged.</summary>
        public static void Call0(MonoBehaviour mb, string name)
        {
            var m = Find(mb.GetType(), name, 0);
            if (m == null) return;
            var r = InvokeLogged(mb, m, null);
            // IEnumerator Start() runs as a coroutine, as in Unity
            if (r is IEnumerator e && !mb._destroyed && mb._gameObject.activeInHierarchy)
                Engine.StartCoroutine(mb, e);
        }

        public static object InvokeLogged(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException ex) { Engine.Report(ex.InnerException ?? ex); }
            catch (Exception ex) { Engine.Report(ex); }
            return null;
        }
    }

    /// <summary>Instantiate: a deep copy of the object's hierarchy. Fields that Unity serializes (public or
    /// [SerializeField], not [NonSerialized]) are copied; lists, arrays and [Serializable] classes are copied
    /// element by element; references to Objects inside the copied hierarchy point at the copy, other
    /// references are shared. Other fields keep the values the new instance's constructor gives them.</summary>
    internal static class Cloner
    {
        static readonly object Skip = new object();
        static readonly Dictionary<Type, FieldInfo[]> _fieldCache = new Dictionary<Type, FieldInfo[]>();

        public static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject rootGo = original as GameObject ?? (original as Component)?.gameObject;
            if (rootGo == null)
            {
                // Anything that is not a GameObject or a Component is copied with MemberwiseClone
                // here, so every field is copied, serialized or not, and reference-typed fields
                // stay shared with the original; Unity instead builds such a copy through
                // serialization, so fields it does not serialize keep their defaults.
                var copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            var cloneRoot = CreateStructure(rootGo, null, map, pairs);
            cloneRoot._name = rootGo.name + "(Clone)";

            var visited = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map, visited);

            var t = cloneRoot._transform;
            if (parent != null)
            {
                Vector3 wp = t.position; Quaternion wr = t.rotation;
                t.SetParentRaw(parent);
                if (worldPositionStays) { t.position = wp; t.rotation = wr; }
            }
            foreach (var p in pairs) Engine.RegisterComponent(p.Value);
            if (cloneRoot.activeInHierarchy) Engine.Activated(cloneRoot);
            return (Object)map[original];
        }

        static GameObject CreateStructure(GameObject src, Transform cloneParent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(true);
            go._name = src._name;
            go.tag = src.tag;
            go.layer = src.layer;
            go._activeSelf = src._activeSelf;
            map[src] = go;
            foreach (var c in src._components)
            {
                if (c._destroyed) continue;
                Component nc;
                if (c is Transform)
                {
                    nc = (Component)Activator.CreateInstance(c.GetType(), true);
                    go._transform = (Transform)nc;
                }
                else nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc._gameObject = go;
                go._components.Add(nc);
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            if (cloneParent != null) go._transform.SetParentRaw(cloneParent);
            foreach (var ch in src._transform._children)
                if (!ch._gameObject._destroyed) CreateStructure(ch._gameObject, go._transform, map, pairs);
            return go;
        }

        static FieldInfo[] SerializedFields(Type type)
        {
            lock (_fieldCache)
            {
                if (_fieldCache.TryGetValue(type, out var cached)) return cached;
            }
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral) continue;
                    if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    bool engineType = t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal);
                    if (f.IsPublic || engineType || f.IsDefined(typeof(SerializeField), false)) list.Add(f);
                }
            }
            var arr = list.ToArray();
            lock (_fieldCache) _fieldCache[type] = arr;
            return arr;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, Dictionary<object, object> visited)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                var v = CloneValue(f.GetValue(src), map, visited);
                if (!ReferenceEquals(v, Skip)) f.SetValue(dst, v);
            }
        }

        static object CloneValue(object v, Dictionary<object, object> map, Dictionary<object, object> visited)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var type = v.GetType();
            if (type.IsPrimitive || type.IsEnum || v is string || v is decimal) return v;
            if (type.IsValueType)
            {
                if (!type.IsDefined(typeof(SerializableAttribute), false) || type.Namespace == "UnityEngine") return v;
                var boxed = RuntimeHelpers.GetUninitializedObject(type);
                foreach (var f in SerializedFields(type))
                {
                    var fv = CloneValue(f.GetValue(v), map, visited);
                    f.SetValue(boxed, ReferenceEquals(fv, Skip) ? f.GetValue(v) : fv);
                }
                return boxed;
            }
            if (visited.TryGetValue(v, out var done)) return done;
            if (v is Array arr)
            {
                var na = Array.CreateInstance(type.GetElementType(), arr.Length);
                visited[v] = na;
                for (int i = 0; i < arr.Length; i++)
                {
                    var ev = CloneValue(arr.GetValue(i), map, visited);
                    na.SetValue(ReferenceEquals(ev, Skip) ? null : ev, i);
                }
                return na;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var src = (IList)v;
                var nl = (IList)Activator.CreateInstance(type);
                visited[v] = nl;
                foreach (var item in src)
                {
                    var ev = CloneValue(item, map, visited);
                    nl.Add(ReferenceEquals(ev, Skip) ? null : ev);
                }
                return nl;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type)
                && !(type.Namespace != null && type.Namespace.StartsWith("System", StringComparison.Ordinal)))
            {
                object nv;
                try { nv = Activator.CreateInstance(type, true); }
                catch (MissingMethodException) { nv = RuntimeHelpers.GetUninitializedObject(type); }
                visited[v] = nv;
                CopyFields(v, nv, map, visited);
                return nv;
            }
            return Skip;
        }
    }
}
