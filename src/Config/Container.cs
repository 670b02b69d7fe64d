/*
 * Keeps a tree of values where each level holds an ordered key list and a dictionary, and
 * "/"-separated paths are walked through nested Containers: SetValue creates missing levels, while
 * TryFind fails on them. Values are stored as they are given or as read, and are converted only
 * when read, through TryConvert and Convert. Convert unwraps value handlers, parses text with the
 * invariant culture, or builds a handler found by reflection. Deserialize reads elements
 * recursively through ReadItem, and Serialize writes them back through WriteTo with type
 * attributes that ReadItem understands. Type-name lookups and the map of handlers are cached in
 * static dictionaries that are guarded by locks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Config
{
    /// <summary>
    /// A tree of typed values addressed by "/"-separated paths ("Levels/World_1/Unlocked"). It is
    /// read from and written to XML whose root's child elements are the keys:
    /// - an element with child elements and no "type" attribute is a sub-Container;
    /// - an element with a "type" attribute holds a value of that type: int, long, float, double,
    ///   bool, DateTime, Type, ObscuredInt, ObscuredFloat, Container, or a value handler
    ///   (see Value&lt;T&gt;) named by its own type or by the type it makes;
    /// - any other element is plain text, converted to the type asked for when it is read.
    /// Key names that are not valid XML names are written encoded (XmlConvert.EncodeLocalName).
    /// Keys keep their order. A key appearing twice under the same parent is an error.
    /// </summary>
    public class Container
    {
        /// <summary>
        /// Empty segments are dropped by SplitKey, so "a//b/" and "/a/b" address the same value as
        /// "a/b".
        /// </summary>
        private const char SEPARATOR = '/';
        private const string TYPE_ATTRIBUTE = "type";
        private const string CONTAINER_TYPE = "Container";

        /// <summary>
        /// Names used in the type attribute for types parsed straight from text. WriteTo uses the
        /// same table in reverse to pick the attribute for a value, and FindHandlerType locks on
        /// it.
        /// </summary>
        private static readonly Dictionary<string, Type> s_builtinTypes = new Dictionary<string, Type>
        {
            { "int", typeof(int) },
            { "long", typeof(long) },
            { "float", typeof(float) },
            { "double", typeof(double) },
            { "bool", typeof(bool) },
            { "string", typeof(string) },
            { "DateTime", typeof(DateTime) },
            { "Type", typeof(Type) },
            { "ObscuredInt", typeof(ObscuredInt) },
            { "ObscuredFloat", typeof(ObscuredFloat) },
        };

        /// <summary>
        /// Caches every ResolveType answer, including null for a name that was not found, so a
        /// failed name is not searched again. It is guarded by locking on itself.
        /// </summary>
        private static readonly Dictionary<string, Type> s_typesByName = new Dictionary<string, Type>();
        /// <summary>
        /// Built on the first FindHandlerType call, while s_builtinTypes is locked.
        /// </summary>
        private static Dictionary<Type, Type> s_handlersByValueType;

        /// <summary>
        /// Put keeps m_keys and m_values in step, so every key appears once in the list and has an
        /// entry in the dictionary.
        /// </summary>
        private readonly List<string> m_keys = new List<string>();
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        /// <summary>
        /// Raised with the key after every SetValue and ShiftValue on this container (not on
        /// loading, and not for changes made through a sub-Container).
        /// </summary>
        public event Action<string> OnContainerContentChanged;

        /// <summary>
        /// The values of this level in key order: plain values, sub-Containers, and value handlers
        /// as the handler objects themselves.
        /// </summary>
        public List<object> ValuesAsList
        {
            get { return m_keys.Select(key => m_values[key]).ToList(); }
        }

        public T GetValue<T>(string key)
        {
            // A missing key gives default(T), for example 0 for int.
            return GetValue(key, default(T));
        }

        /// <summary>
        /// A missing key, or a value that does not convert to T, gives defaultValue (the latter
        /// is logged).
        /// </summary>
        public T GetValue<T>(string key, T defaultValue)
        {
            object stored;
            // A lookup never creates levels, so reading a missing path leaves the tree unchanged.
            if (!TryFind(key, out stored))
            {
                return defaultValue;
            }
            T result;
            // For example, the text "1" stored under "Levels/World_1/Unlocked" and read as bool is
            // parsed by ParseText to true.
            return TryConvert(stored, key, out result) ? result : defaultValue;
        }

        public void SetValue<T>(string key, T value)
        {
            var parts = SplitKey(key);
            // A null key, or a key made only of separators, splits to no parts.
            if (parts.Length == 0)
            {
                throw new ArgumentException("Empty config key");
            }
            var current = this;
            // Walks every part but the last. A level that is missing, or that holds a value that
            // is not a Container, is replaced by a new empty Container, so a plain value stored
            // there is lost.
            for (int i = 0; i < parts.Length - 1; i++)
            {
                object next;
                var sub = current.m_values.TryGetValue(parts[i], out next) ? next as Container : null;
                if (sub == null)
                {
                    sub = new Container();
                    current.Put(parts[i], sub);
                }
                current = sub;
            }
            // The value is stored as given, with no conversion. Overwriting an existing key keeps
            // its position in the order.
            current.Put(parts[parts.Length - 1], value);

            // The handler is copied to a local first, so an unsubscribe cannot empty it between
            // the check and the call. Listeners get the key as passed, extra separators included.
            var handler = OnContainerContentChanged;
            if (handler != null)
            {
                handler(key);
            }
        }

        /// <summary>
        /// Adds delta to the number under key (a missing key counts as 0) and stores the sum as an
        /// ObscuredInt.
        /// </summary>
        public void ShiftValue(string key, ObscuredInt delta)
        {
            // A stored ObscuredInt is not an int, so Convert writes it as text and parses it back.
            // For example, a stored 5 with a delta of -2 reads as 5 and stores 3. A value that
            // does not convert is logged and counts as 0.
            int current = GetValue(key, 0);
            SetValue<ObscuredInt>(key, current + (int)delta);
        }

        public bool IsValueExists(string key)
        {
            object stored;
            // True even when the key holds null or a sub-Container.
            return TryFind(key, out stored);
        }

        /// <summary>
        /// Each child's value converted to T, by key. Children that don't convert are logged and
        /// left out.
        /// </summary>
        public Dictionary<string, T> ValuesAsDictionary<T>()
        {
            var result = new Dictionary<string, T>();
            foreach (var key in m_keys)
            {
                T value;
                // Keys are unique at one level, so Add cannot meet a duplicate.
                if (TryConvert(m_values[key], key, out value))
                {
                    result.Add(key, value);
                }
            }
            return result;
        }

        public string Serialize(string rootName)
        {
            // Keys are encoded the same way in WriteTo, and Deserialize decodes them.
            var root = new XElement(XmlConvert.EncodeLocalName(rootName));
            WriteTo(root);
            return root.ToString();
        }

        /// <summary>
        /// Replaces the contents with the children of root. Throws on a duplicate key or a value
        /// that can't be read, and then leaves the container empty.
        /// </summary>
        public void Deserialize(XElement root)
        {
            m_keys.Clear();
            m_values.Clear();
            if (root == null)
            {
                return;
            }
            // Children are first read into a separate Container and copied only after all of them
            // succeed, so a throw copies nothing.
            var read = new Container();
            foreach (var element in root.Elements())
            {
                // Reverses the EncodeLocalName applied by WriteTo.
                var key = XmlConvert.DecodeName(element.Name.LocalName);
                if (read.m_values.ContainsKey(key))
                {
                    throw new FormatException(string.Format("Duplicate key '{0}' in <{1}>", key, root.Name.LocalName));
                }
                // ReadItem calls Deserialize for nested elements, so duplicates are checked at
                // every level.
                read.Put(key, ReadItem(element));
            }
            m_keys.AddRange(read.m_keys);
            foreach (var pair in read.m_values)
            {
                m_values.Add(pair.Key, pair.Value);
            }
        }

        private void Put(string key, object value)
        {
            // A new key goes to the end. A key that already exists is replaced in place.
            if (!m_values.ContainsKey(key))
            {
                m_keys.Add(key);
            }
            m_values[key] = value;
        }

        private static string[] SplitKey(string key)
        {
            // RemoveEmptyEntries drops the empty strings that leading, trailing or doubled
            // separators would make.
            return key == null ? new string[0] : key.Split(new[] { SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
        }

        private bool TryFind(string key, out object value)
        {
            value = null;
            var parts = SplitKey(key);
            if (parts.Length == 0)
            {
                return false;
            }
            var current = this;
            for (int i = 0; i < parts.Length - 1; i++)
            {
                object next;
                // An intermediate part that holds a plain value ends the search as not found.
                if (!current.m_values.TryGetValue(parts[i], out next) || !(next is Container))
                {
                    return false;
                }
                current = (Container)next;
            }
            // Can return true with a null value.
            return current.m_values.TryGetValue(parts[parts.Length - 1], out value);
        }

        #region Reading and writing items

        /// <summary>
        /// Checks in order: no type attribute gives a sub-Container if the element has children,
        /// otherwise text. "Container" gives a sub-Container even when it is empty. A built-in name
        /// is parsed now. Any other name must resolve to a type: a handler type is used itself, a
        /// made type is looked up through its Value&lt;T&gt; subclass, and any other type is parsed
        /// from text.
        /// </summary>
        private static object ReadItem(XElement element)
        {
            var typeAttribute = element.Attribute(TYPE_ATTRIBUTE);
            if (typeAttribute == null)
            {
                if (element.HasElements)
                {
                    var sub = new Container();
                    sub.Deserialize(element);
                    return sub;
                }
                // With no child elements this is the element's own text. It stays a string until
                // GetValue converts it.
                return element.Value;
            }

            var typeName = typeAttribute.Value.Trim();
            if (typeName == CONTAINER_TYPE)
            {
                var sub = new Container();
                // This is how the empty-Container marker written by WriteTo reads back as a
                // Container and not as an empty string.
                sub.Deserialize(element);
                return sub;
            }
            Type type;
            if (s_builtinTypes.TryGetValue(typeName, out type))
            {
                return ParseText(element.Value, type);
            }
            type = ResolveType(typeName);
            if (type == null)
            {
                throw new FormatException(string.Format("Unknown type '{0}' of <{1}>", typeName, element.Name.LocalName));
            }
            var handlerType = typeof(IConfigDeserializableFromTextItem).IsAssignableFrom(type) ? type : FindHandlerType(type);
            if (handlerType != null)
            {
                var handler = (IConfigDeserializableFromTextItem)Factory.CreateByHandlerType(handlerType);
                // The handler gets the whole element markup, attributes included and unformatted,
                // while Convert's handler path passes it only the text.
                handler.Deserialize(element.ToString(SaveOptions.DisableFormatting));
                return handler;
            }
            // Reached for a resolved type that has no handler, such as an enum, which ParseText
            // reads with case ignored.
            return ParseText(element.Value, type);
        }

        private void WriteTo(XElement parent)
        {
            foreach (var key in m_keys)
            {
                var value = m_values[key];
                var element = new XElement(XmlConvert.EncodeLocalName(key));
                var sub = value as Container;
                var handler = value as IConfigValue;
                if (sub != null)
                {
                    // An empty sub-Container would otherwise be an element with no children and no
                    // type attribute, which ReadItem reads back as an empty string.
                    if (sub.m_keys.Count == 0)
                    {
                        element.SetAttributeValue(TYPE_ATTRIBUTE, CONTAINER_TYPE);
                    }
                    sub.WriteTo(element);
                }
                else if (handler != null)
                {
                    // The handler's full type name, which ResolveType finds on reading so the
                    // handler is built again.
                    element.SetAttributeValue(TYPE_ATTRIBUTE, handler.GetType().FullName);
                    element.Value = handler.ValueAsText ?? string.Empty;
                }
                else if (value != null)
                {
                    // A Type value's runtime type is a subclass of Type, so value.GetType() alone
                    // would not match the "Type" entry.
                    var valueType = value is Type ? typeof(Type) : value.GetType();
                    // When no entry matches, FirstOrDefault returns a default pair whose Key is
                    // null.
                    var typeName = s_builtinTypes.FirstOrDefault(pair => pair.Value == valueType).Key;
                    // Strings and types that are not in the table are written without an attribute
                    // and come back as text, converted on reading. A null value writes an empty
                    // element that reads back as an empty string.
                    if (typeName != null && valueType != typeof(string))
                    {
                        element.SetAttributeValue(TYPE_ATTRIBUTE, typeName);
                    }
                    element.Value = ToText(value);
                }
                parent.Add(element);
            }
        }

        #endregion

        #region Conversions

        private static bool TryConvert<T>(object stored, string key, out T result)
        {
            // Any exception from Convert is logged with the key and the name of T, and is turned
            // into false.
            try
            {
                result = Convert<T>(stored);
                return true;
            }
            catch (Exception e)
            {
                Sellevo.Core.Logger.LogErrorFormat("Config: value of '{0}' can't be read as {1}: {2}", key, typeof(T).Name, e.Message);
                result = default(T);
                return false;
            }
        }

        private static T Convert<T>(object stored)
        {
            // A value already of type T, including a handler object asked for by its own type, is
            // returned unchanged.
            if (stored is T)
            {
                return (T)stored;
            }
            var handler = stored as IConfigValue;
            if (handler != null)
            {
                stored = handler.ValueAsObject;
                if (stored is T)
                {
                    return (T)stored;
                }
            }
            // A null value, whether stored or held by a handler, gives default(T) without an
            // error.
            if (stored == null)
            {
                return default(T);
            }
            if (stored is Container)
            {
                throw new InvalidCastException("the key holds a sub-tree");
            }
            var text = stored as string;
            // An element with no children and no attribute reads back as empty text, so asking for
            // a Container here gives an empty one.
            if (text != null && typeof(T) == typeof(Container) && text.Trim().Length == 0)
            {
                return (T)(object)new Container();
            }
            if (text != null)
            {
                // Text asked for as a T that has a Value<T> subclass is handed to a new instance
                // of that handler.
                var handlerType = FindHandlerType(typeof(T));
                if (handlerType != null)
                {
                    var created = Factory.CreateByHandlerType(handlerType);
                    ((IConfigDeserializableFromTextItem)created).Deserialize(text);
                    return (T)((IConfigValue)created).ValueAsObject;
                }
            }
            // Values that are not text are written to invariant text and parsed again. For
            // example, a stored float 1.5 read as double becomes "1.5" and then 1.5.
            return (T)ParseText(text ?? ToText(stored), typeof(T));
        }

        private static object ParseText(string text, Type type)
        {
            var culture = CultureInfo.InvariantCulture;
            if (type == typeof(string))
            {
                // Strings are returned untrimmed. Every other type is trimmed before parsing.
                return text;
            }
            text = text.Trim();
            if (type == typeof(int))
            {
                return int.Parse(text, NumberStyles.Integer, culture);
            }
            if (type == typeof(long))
            {
                return long.Parse(text, NumberStyles.Integer, culture);
            }
            if (type == typeof(float))
            {
                return float.Parse(text, NumberStyles.Float, culture);
            }
            if (type == typeof(double))
            {
                return double.Parse(text, NumberStyles.Float, culture);
            }
            if (type == typeof(bool))
            {
                // "1" gives true and "0" gives false. Anything else goes to bool.Parse, which
                // accepts "true" or "false" in any case and throws otherwise.
                return text == "1" || (text != "0" && bool.Parse(text));
            }
            if (type == typeof(ObscuredInt))
            {
                return (ObscuredInt)int.Parse(text, NumberStyles.Integer, culture);
            }
            if (type == typeof(ObscuredFloat))
            {
                return (ObscuredFloat)float.Parse(text, NumberStyles.Float, culture);
            }
            if (type == typeof(DateTime))
            {
                // RoundtripKind keeps the DateTimeKind carried by the "o" format that ToText
                // writes.
                return DateTime.Parse(text, culture, DateTimeStyles.RoundtripKind);
            }
            if (type == typeof(Type))
            {
                var resolved = ResolveType(text);
                if (resolved == null)
                {
                    throw new FormatException("unknown type '" + text + "'");
                }
                return resolved;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            // The last resort: ChangeType throws for a type it cannot convert to, and TryConvert
            // logs that.
            return System.Convert.ChangeType(text, type, culture);
        }

        private static string ToText(object value)
        {
            var culture = CultureInfo.InvariantCulture;
            if (value == null)
            {
                return string.Empty;
            }
            if (value is string)
            {
                return (string)value;
            }
            if (value is bool)
            {
                return (bool)value ? "true" : "false";
            }
            if (value is ObscuredInt)
            {
                return ((int)(ObscuredInt)value).ToString(culture);
            }
            if (value is ObscuredFloat)
            {
                // "R" gives round-trip text, so parsing it again yields the same float.
                return ((float)(ObscuredFloat)value).ToString("R", culture);
            }
            if (value is float)
            {
                return ((float)value).ToString("R", culture);
            }
            if (value is double)
            {
                return ((double)value).ToString("R", culture);
            }
            if (value is DateTime)
            {
                // The "o" format keeps the kind and full precision for ParseText.
                return ((DateTime)value).ToString("o", culture);
            }
            if (value is Type)
            {
                return ((Type)value).FullName;
            }
            var formattable = value as IFormattable;
            // Other formattable values, such as enums or decimals, use the invariant culture.
            // Everything else uses plain ToString.
            return formattable != null ? formattable.ToString(null, culture) : value.ToString();
        }

        #endregion

        #region Type lookup

        /// <summary>
        /// Finds a type by full or short name: in the game's assembly first, then in every loaded
        /// one.
        /// </summary>
        private static Type ResolveType(string name)
        {
            lock (s_typesByName)
            {
                Type result;
                if (s_typesByName.TryGetValue(name, out result))
                {
                    return result;
                }
                // Type.GetType finds assembly-qualified names, and full names in the calling
                // assembly or in mscorlib.
                result = Type.GetType(name, false);
                if (result == null)
                {
                    var gameAssembly = typeof(Container).Assembly;
                    // The game's assembly is searched first, so a short name prefers a game type
                    // over a type with the same name elsewhere.
                    var assemblies = new[] { gameAssembly }.Concat(AppDomain.CurrentDomain.GetAssemblies().Where(a => a != gameAssembly));
                    foreach (var assembly in assemblies)
                    {
                        // Tries the full name first, then the first type whose short Name matches.
                        result = assembly.GetType(name, false) ?? LoadableTypes(assembly).FirstOrDefault(t => t.Name == name);
                        if (result != null)
                        {
                            break;
                        }
                    }
                }
                // Null is cached too, so a later call with the same name returns null without
                // searching again.
                s_typesByName[name] = result;
                return result;
            }
        }

        /// <summary>
        /// The non-abstract Value&lt;T&gt; subclass of the game's assembly that makes valueType,
        /// or null.
        /// </summary>
        private static Type FindHandlerType(Type valueType)
        {
            lock (s_builtinTypes)
            {
                if (s_handlersByValueType == null)
                {
                    s_handlersByValueType = new Dictionary<Type, Type>();
                    // Only the game's assembly is scanned, so Value<T> subclasses in other
                    // assemblies are never found.
                    foreach (var type in LoadableTypes(typeof(Container).Assembly))
                    {
                        if (type.IsAbstract || type.IsGenericTypeDefinition)
                        {
                            continue;
                        }
                        // Walking the base chain lets indirect subclasses of Value<T> count as
                        // well.
                        for (var baseType = type.BaseType; baseType != null; baseType = baseType.BaseType)
                        {
                            if (baseType.IsGenericType && baseType.GetGenericTypeDefinition() == typeof(Value<>))
                            {
                                var made = baseType.GetGenericArguments()[0];
                                // When two handlers make the same type, the first one in GetTypes
                                // order is kept.
                                if (!s_handlersByValueType.ContainsKey(made))
                                {
                                    s_handlersByValueType.Add(made, type);
                                }
                                break;
                            }
                        }
                    }
                }
                Type result;
                return s_handlersByValueType.TryGetValue(valueType, out result) ? result : null;
            }
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // Types that failed to load appear as null in e.Types and are dropped, and the
                // rest are still searched.
                return e.Types.Where(t => t != null);
            }
        }

        #endregion
    }
}
