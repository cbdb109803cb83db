// Stand-in for the Parse SDK (namespace Parse): ParseObject and its subclass attributes, the fetch extension
// and ParseException. Objects are saved to and read from the local store in ParseStore.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;

namespace Parse
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ParseClassNameAttribute : Attribute
    {
        public ParseClassNameAttribute(string className) { ClassName = className; }
        public string ClassName { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ParseFieldNameAttribute : Attribute
    {
        public ParseFieldNameAttribute(string fieldName) { FieldName = fieldName; }
        public string FieldName { get; }
    }

    public class ParseException : Exception
    {
        public enum ErrorCode
        {
            OtherCause = -1,
            ObjectNotFound = 101,
            ScriptFailed = 141,
            UsernameMissing = 200,
            PasswordMissing = 201,
            UsernameTaken = 202,
            EmailTaken = 203,
            EmailMissing = 204,
            EmailNotFound = 205,
            SessionMissing = 206,
            InvalidLinkedSession = 251,
        }

        public ParseException(ErrorCode code, string message, Exception inner = null) : base(message, inner)
        {
            Code = code;
        }

        public ErrorCode Code { get; }
    }

    /// <summary>A field that points at another object, as read from the store, until someone asks for it.</summary>
    internal sealed class PointerRef
    {
        public string ClassName;
        public string ObjectId;
    }

    public class ParseObject
    {
        private static readonly Dictionary<string, Type> Subclasses = new Dictionary<string, Type>();

        internal readonly Dictionary<string, object> Fields = new Dictionary<string, object>();
        internal bool HasData = true; // false for a pointer that has not been fetched yet

        public ParseObject(string className)
        {
            ClassName = className;
        }

        public string ClassName { get; }
        public string ObjectId { get; internal set; }

        public static void RegisterSubclass<T>() where T : ParseObject, new()
        {
            lock (Subclasses) Subclasses[ClassNameOf(typeof(T))] = typeof(T);
        }

        internal static string ClassNameOf(Type type)
        {
            if (typeof(ParseUser).IsAssignableFrom(type)) return ParseUser.UserClassName;
            var attr = type.GetCustomAttribute<ParseClassNameAttribute>();
            if (attr == null) throw new ArgumentException(type.Name + " has no [ParseClassName]");
            return attr.ClassName;
        }

        /// <summary>An empty object of the class: the registered subclass, else `wanted` if it is that class.</summary>
        internal static ParseObject Create(string className, Type wanted)
        {
            Type type;
            lock (Subclasses) Subclasses.TryGetValue(className, out type);
            if (type == null && className == ParseUser.UserClassName) type = typeof(ParseUser);
            if (type == null && wanted != null && typeof(ParseObject).IsAssignableFrom(wanted) && wanted != typeof(ParseObject)
                && wanted.GetCustomAttribute<ParseClassNameAttribute>()?.ClassName == className)
                type = wanted;
            return type == null ? new ParseObject(className) : (ParseObject)Activator.CreateInstance(type);
        }

        public object this[string key]
        {
            get { return Get<object>(key); }
            set { Fields[key] = value; }
        }

        public bool ContainsKey(string key)
        {
            return Fields.ContainsKey(key);
        }

        public T Get<T>(string key)
        {
            if (!Fields.ContainsKey(key)) throw new KeyNotFoundException("No field \"" + key + "\" on " + ClassName);
            return Convert<T>(key);
        }

        protected T GetProperty<T>(string key)
        {
            return Fields.ContainsKey(key) ? Convert<T>(key) : default(T);
        }

        protected void SetProperty<T>(T value, string key)
        {
            Fields[key] = value;
        }

        public Task SaveAsync()
        {
            // Unlike the SDK, which saves to a server, this writes the object to the local store
            // file. The work runs at once under the store's lock, so the task returned is already
            // finished. A ParseException comes back as a faulted task. Any other exception is
            // thrown straight to the caller.
            return ParseStore.Run(store => store.Save(this));
        }

        private T Convert<T>(string key)
        {
            object value = Fields[key];
            var pointer = value as PointerRef;
            if (pointer != null)
            {
                // First access to a stored pointer: an unfetched object of the registered subclass.
                var obj = Create(pointer.ClassName, typeof(T));
                obj.ObjectId = pointer.ObjectId;
                obj.HasData = false;
                Fields[key] = value = obj;
            }
            if (value == null) return default(T);
            if (value is T) return (T)value;
            Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (target.IsEnum && value is string) return (T)Enum.Parse(target, (string)value);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                return (T)System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            throw new InvalidCastException("Field \"" + key + "\" of " + ClassName + " is a " + value.GetType().Name + ", not a " + typeof(T).Name);
        }

        internal void Fill(IDictionary<string, object> values)
        {
            Fields.Clear();
            foreach (var kv in values) Fields[kv.Key] = kv.Value;
            HasData = true;
        }
    }

    public static class ParseExtensions
    {
        /// <summary>Fills an object known only by its id (a pointer read from another object) from the store.</summary>
        public static Task<T> FetchIfNeededAsync<T>(this T obj) where T : ParseObject
        {
            // The object is filled from the local store, not fetched from a server. The task is
            // complete when it is returned. An id with no saved row and no server row gives a task
            // faulted with ObjectNotFound.
            if (obj.HasData) return Task.FromResult(obj);
            return ParseStore.Run(store =>
            {
                store.Fetch(obj);
                return obj;
            });
        }
    }
}
