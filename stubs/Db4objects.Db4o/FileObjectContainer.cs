// Stand-in for db4o: the container that Db4oFactory.OpenFile returns. It keeps the live objects it
// knows, a snapshot of the fields each Store wrote, and writes all snapshots to its XML file after
// every change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace Db4objects.Db4o
{
    internal class FileObjectContainer : IObjectContainer
    {
        private static readonly string[] FrameworkAssemblyPrefixes = { "System", "Microsoft", "Presentation", "Windows", "mscorlib", "netstandard" };

        private readonly string _path;
        private readonly object _lock = new object();
        private readonly List<object> _objects = new List<object>();
        private readonly Dictionary<object, Dictionary<string, object>> _stored =
            new Dictionary<object, Dictionary<string, object>>(ReferenceEqualityComparer.Instance);
        private readonly Dictionary<Type, List<FieldInfo>> _fields = new Dictionary<Type, List<FieldInfo>>();

        public FileObjectContainer(string path)
        {
            _path = Path.GetFullPath(path);
            if (File.Exists(_path))
            {
                Load();
            }
        }

        public IList<T> Query<T>()
        {
            lock (_lock)
            {
                return _objects.OfType<T>().ToList();
            }
        }

        public IObjectSet QueryByExample(object template)
        {
            lock (_lock)
            {
                var example = Snapshot(template, false).Where(field => !IsEmpty(field.Value)).ToList();
                var result = new ObjectSet();
                result.AddRange(_objects.Where(o => o.GetType() == template.GetType()
                    && example.All(field => Equals(_stored[o].GetValueOrDefault(field.Key), field.Value))));
                return result;
            }
        }

        /// <summary>
        /// Each Store rewrites the whole file at once with no transaction, whereas db4o keeps
        /// changes in a transaction until Commit or Close.
        /// </summary>
        public void Store(object obj)
        {
            lock (_lock)
            {
                Write(obj);
                Save();
            }
        }

        public void Delete(object obj)
        {
            lock (_lock)
            {
                if (obj != null && _stored.Remove(obj))
                {
                    _objects.RemoveAt(_objects.FindIndex(o => ReferenceEquals(o, obj)));
                    Save();
                }
            }
        }

        /// <summary>
        /// The container stays usable after Close, whereas db4o throws DatabaseClosedException on
        /// any later call to a closed container.
        /// </summary>
        public bool Close()
        {
            lock (_lock)
            {
                Save();
                return true;
            }
        }

        public void Dispose()
        {
            Close();
        }

        private void Write(object obj)
        {
            if (!_stored.ContainsKey(obj))
            {
                // Known before its fields are read, so a reference back to it is not stored twice.
                _objects.Add(obj);
                _stored[obj] = null;
            }
            _stored[obj] = Snapshot(obj, true);
        }

        private Dictionary<string, object> Snapshot(object obj, bool storeNewReferences)
        {
            var values = new Dictionary<string, object>();
            foreach (var field in StoredFields(obj.GetType()))
            {
                var value = field.GetValue(obj);
                if (storeNewReferences && value != null && !IsValue(value.GetType()) && !_stored.ContainsKey(value))
                {
                    Write(value);
                }
                values[Key(field)] = value;
            }
            return values;
        }

        /// <summary>
        /// Every instance field of the class and its bases, but those marked [Transient] and those
        /// whose type is neither a value kept here nor a class of the program's own.
        /// </summary>
        private List<FieldInfo> StoredFields(Type type)
        {
            if (_fields.TryGetValue(type, out var cached))
            {
                return cached;
            }
            var fields = new List<FieldInfo>();
            for (var t = type; t != null; t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsDefined(typeof(TransientAttribute), false))
                    {
                        continue;
                    }
                    Type fieldType;
                    try
                    {
                        fieldType = field.FieldType;
                    }
                    catch (Exception)
                    {
                        // The type's assembly cannot be loaded here, so the field is not stored.
                        continue;
                    }
                    // Fields typed as an interface, as a struct not listed in IsValue, or as a
                    // framework class such as List<T> are left out, so collections are never
                    // stored; db4o stores them.
                    if (IsValue(fieldType) || (fieldType.IsClass && !IsFrameworkType(fieldType)))
                    {
                        fields.Add(field);
                    }
                }
            }
            _fields[type] = fields;
            return fields;
        }

        private static bool IsValue(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(Guid)
                || type == typeof(DateTime) || type == typeof(Uri) || type == typeof(byte[]);
        }

        private static bool IsFrameworkType(Type type)
        {
            var assemblyName = type.Assembly.GetName().Name;
            return FrameworkAssemblyPrefixes.Any(prefix => assemblyName.StartsWith(prefix, StringComparison.Ordinal));
        }

        private static bool IsEmpty(object value)
        {
            return value == null || (value.GetType().IsValueType && value.Equals(Activator.CreateInstance(value.GetType())));
        }

        private static string Key(FieldInfo field)
        {
            return field.DeclaringType.FullName + "." + field.Name;
        }

        private void Save()
        {
            var ids = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
            for (int i = 0; i < _objects.Count; i++)
            {
                ids[_objects[i]] = i;
            }
            var root = new XElement("objects");
            foreach (var obj in _objects)
            {
                var element = new XElement("object", new XAttribute("type", obj.GetType().FullName + ", " + obj.GetType().Assembly.GetName().Name));
                foreach (var field in _stored[obj])
                {
                    if (field.Value != null && IsValue(field.Value.GetType()))
                    {
                        element.Add(new XElement("field", new XAttribute("name", field.Key), Format(field.Value)));
                    }
                    else if (field.Value != null && ids.TryGetValue(field.Value, out var id))
                    {
                        element.Add(new XElement("field", new XAttribute("name", field.Key), new XAttribute("ref", id)));
                    }
                }
                root.Add(element);
            }
            var directory = Path.GetDirectoryName(_path);
            Directory.CreateDirectory(directory);
            var temporary = _path + ".tmp";
            new XDocument(root).Save(temporary);
            File.Move(temporary, _path, true);
        }

        /// <summary>
        /// Objects are never bound through IActivatable.Bind, on load or on store, whereas db4o
        /// binds them to its activator when transparent activation is configured.
        /// </summary>
        private void Load()
        {
            var elements = XDocument.Load(_path, LoadOptions.PreserveWhitespace).Root.Elements("object").ToList();
            // Objects come back without their constructors running.
            var objects = elements.Select(e => RuntimeHelpers.GetUninitializedObject(Type.GetType((string)e.Attribute("type"), true))).ToList();
            for (int i = 0; i < objects.Count; i++)
            {
                var fields = StoredFields(objects[i].GetType()).ToDictionary(Key);
                foreach (var element in elements[i].Elements("field"))
                {
                    if (!fields.TryGetValue((string)element.Attribute("name"), out var field))
                    {
                        continue;
                    }
                    var reference = element.Attribute("ref");
                    field.SetValue(objects[i], reference != null ? objects[(int)reference] : Parse(element.Value, field.FieldType));
                }
                _objects.Add(objects[i]);
            }
            foreach (var obj in _objects)
            {
                _stored[obj] = Snapshot(obj, false);
            }
        }

        private static string Format(object value)
        {
            switch (value)
            {
                case string text: return text;
                case byte[] bytes: return Convert.ToBase64String(bytes);
                case DateTime date: return date.ToString("o", CultureInfo.InvariantCulture);
                case Uri uri: return uri.OriginalString;
                case Enum member: return Convert.ToInt64(member, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                default: return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        private static object Parse(string text, Type type)
        {
            if (type == typeof(string)) return text;
            if (type == typeof(byte[])) return Convert.FromBase64String(text);
            if (type == typeof(Guid)) return Guid.Parse(text);
            if (type == typeof(DateTime)) return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (type == typeof(Uri)) return new Uri(text, UriKind.RelativeOrAbsolute);
            if (type.IsEnum) return Enum.ToObject(type, long.Parse(text, CultureInfo.InvariantCulture));
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private class ObjectSet : List<object>, IObjectSet
        {
        }
    }
}
