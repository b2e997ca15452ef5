// Stand-in for the game's Parse server: an in-process store of objects by class name and a registry of cloud functions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Parse
{
    // Everything runs on the caller's thread: each call is answered at once and its task is returned already completed
    // (result or fault), so the game's coroutines that poll task.IsCompleted see it on their next step.
    // Values cross the "wire" in JSON shapes: numbers as long/double, objects as Dictionary<string, object>,
    // arrays as List<object>, dates as DateTime (UTC), ParseObjects by reference.
    public static class ParseServer
    {
        internal const int DefaultQueryLimit = 100;

        private static readonly Dictionary<string, Func<IDictionary<string, object>, object>> s_functions = new Dictionary<string, Func<IDictionary<string, object>, object>>();
        private static readonly Dictionary<string, List<Dictionary<string, object>>> s_classes = new Dictionary<string, List<Dictionary<string, object>>>();
        private static long s_lastId;

        // The server's clock; a test moves it on to stand for time away.
        public static TimeSpan ClockOffset;
        public static DateTime Now { get { return DateTime.UtcNow + ClockOffset; } }

        static ParseServer()
        {
            CloudCode.Register();
        }

        // A handler gets the call's parameters (never null) and returns the result, or throws to fail the call
        // (the message reaches the game as the ParseException's Message, as a cloud code error would).
        public static void RegisterFunction(string name, Func<IDictionary<string, object>, object> handler)
        {
            s_functions[name] = handler;
        }

        // The live rows of a class: fields plus "objectId", "createdAt" and "updatedAt". A class starts with the rows that
        // the server's data file, server.json in the save folder ({ "<class>": [ { fields }, ... ] }), holds for it, if any.
        public static List<Dictionary<string, object>> Objects(string className)
        {
            List<Dictionary<string, object>> rows;
            if (!s_classes.TryGetValue(className, out rows))
            {
                rows = new List<Dictionary<string, object>>();
                s_classes.Add(className, rows);
                string file = Path.Combine(UnityEngine.Application.persistentDataPath, "server.json");
                JToken seed = File.Exists(file) ? JObject.Parse(File.ReadAllText(file))[className] : null;
                foreach (JToken fields in seed ?? new JArray())
                {
                    Add(className, fields.ToObject<Dictionary<string, object>>());
                }
            }
            return rows;
        }

        // Stores a new object of the class and returns its row (a data file's row may give its own objectId, for other rows to refer to).
        public static Dictionary<string, object> Add(string className, IDictionary<string, object> fields)
        {
            DateTime now = Now;
            var row = new Dictionary<string, object>();
            foreach (var pair in fields)
            {
                row[pair.Key] = Encode(pair.Value);
            }
            if (!row.ContainsKey("objectId"))
            {
                row["objectId"] = (++s_lastId).ToString("x10");
            }
            row["createdAt"] = now;
            row["updatedAt"] = now;
            Objects(className).Add(row);
            return row;
        }

        public static void Reset()
        {
            s_functions.Clear();
            s_classes.Clear();
            ClockOffset = TimeSpan.Zero;
            CloudCode.Register();
        }

        internal static object Call(string name, IDictionary<string, object> parameters)
        {
            Func<IDictionary<string, object>, object> handler;
            if (!s_functions.TryGetValue(name, out handler))
            {
                throw new ParseException(ParseException.ErrorCode.ScriptFailed, "Invalid function: \"" + name + "\"");
            }
            try
            {
                return Encode(handler((IDictionary<string, object>)Encode(parameters ?? new Dictionary<string, object>())));
            }
            catch (ParseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new ParseException(ParseException.ErrorCode.ScriptFailed, e.Message, e);
            }
        }

        internal static Dictionary<string, object> Save(string className, string objectId, IDictionary<string, object> fields)
        {
            if (objectId == null)
            {
                return Add(className, fields);
            }
            Dictionary<string, object> row = Objects(className).Find(r => (string)r["objectId"] == objectId);
            if (row == null)
            {
                throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Object not found.");
            }
            foreach (var pair in fields)
            {
                row[pair.Key] = Encode(pair.Value);
            }
            row["updatedAt"] = Now;
            return row;
        }

        internal static object Encode(object value)
        {
            if (value == null || value is string || value is bool || value is ParseObject)
            {
                return value;
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToUniversalTime();
            }
            // a data file's nested values come as JSON tokens
            if (value is JValue)
            {
                return Encode(((JValue)value).Value);
            }
            if (value is JObject)
            {
                return Encode(((JObject)value).ToObject<Dictionary<string, object>>());
            }
            if (IsNumber(value))
            {
                return value is float || value is double || value is decimal ? (object)Convert.ToDouble(value) : Convert.ToInt64(value);
            }
            var dictionary = value as IDictionary;
            if (dictionary != null)
            {
                var result = new Dictionary<string, object>();
                foreach (DictionaryEntry entry in dictionary)
                {
                    result[entry.Key.ToString()] = Encode(entry.Value);
                }
                return result;
            }
            var list = value as IEnumerable;
            if (list != null)
            {
                var result = new List<object>();
                foreach (object item in list)
                {
                    result.Add(Encode(item));
                }
                return result;
            }
            throw new ArgumentException("Invalid type for value: " + value.GetType());
        }

        internal static T ConvertTo<T>(object value)
        {
            if (value is T)
            {
                return (T)value;
            }
            if (value == null && default(T) == null)
            {
                return default(T);
            }
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (IsNumber(value) && (type.IsPrimitive && type != typeof(bool) && type != typeof(char) || type == typeof(decimal)))
            {
                return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            throw new InvalidCastException("Cannot convert " + (value == null ? "null" : value.GetType().ToString()) + " to " + typeof(T));
        }

        internal static bool ValuesEqual(object a, object b)
        {
            if (IsNumber(a) && IsNumber(b))
            {
                return Convert.ToDouble(a) == Convert.ToDouble(b);
            }
            return Equals(a, b);
        }

        private static bool IsNumber(object value)
        {
            return value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint
                || value is long || value is ulong || value is float || value is double || value is decimal;
        }
    }
}
