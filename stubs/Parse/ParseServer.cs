// Stand-in for the game's Parse server: an in-process store of objects by class name and a registry of cloud functions.
// It keeps what it holds in server.json in the save folder, { "<class>": [ { fields }, ... ], "clock": time }: read at the store's
// first use (a hand-written file loads the same way), written back when the store changes, and with the time its clock reached
// when the server stops (the process ends; a test's Reset). Its clock moves with the engine's simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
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
        // the data file the store was read from; the rows as last read or written (null until the store is read)
        private static string s_file, s_written;
        // the clock's time when the engine's simulated time (Time.realtimeSinceStartup, the game's own clock) was s_engineTime
        private static DateTime s_clock;
        private static double s_engineTime;

        // The server's clock: from the real time or the time its data file reached, whichever is later, it moves with the
        // engine's simulated time; a test moves it on to stand for time away.
        public static TimeSpan ClockOffset;
        public static DateTime Now
        {
            get
            {
                Load();
                double time = UnityEngine.Time.realtimeSinceStartup;
                // the engine started again under the same server (a test's restart of the game): its time goes on from 0
                s_clock = s_clock.AddSeconds(time < s_engineTime ? time : time - s_engineTime);
                s_engineTime = time;
                return s_clock + ClockOffset;
            }
        }

        static ParseServer()
        {
            CloudCode.Register();
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => Write(true);
        }

        // A handler gets the call's parameters (never null) and returns the result, or throws to fail the call
        // (the message reaches the game as the ParseException's Message, as a cloud code error would).
        public static void RegisterFunction(string name, Func<IDictionary<string, object>, object> handler)
        {
            s_functions[name] = handler;
        }

        // The live rows of a class: fields plus "objectId", "createdAt" and "updatedAt".
        public static List<Dictionary<string, object>> Objects(string className)
        {
            Load();
            List<Dictionary<string, object>> rows;
            if (!s_classes.TryGetValue(className, out rows))
            {
                rows = new List<Dictionary<string, object>>();
                s_classes.Add(className, rows);
            }
            return rows;
        }

        // Reads the data file once: its rows, new ids going on from its highest, its clock.
        private static void Load()
        {
            if (s_file != null)
            {
                return;
            }
            s_file = Path.Combine(UnityEngine.Application.persistentDataPath, "server.json");
            JObject data = File.Exists(s_file) ? JObject.Parse(File.ReadAllText(s_file)) : new JObject();
            DateTime reached = data["clock"] != null ? ((DateTime)data["clock"]).ToUniversalTime() : DateTime.MinValue;
            s_clock = reached > DateTime.UtcNow ? reached : DateTime.UtcNow;
            s_engineTime = UnityEngine.Time.realtimeSinceStartup;
            foreach (JToken id in data.SelectTokens("*[*].objectId"))
            {
                long number;
                if (long.TryParse((string)id, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out number))
                {
                    s_lastId = Math.Max(s_lastId, number);
                }
            }
            foreach (JProperty rows in data.Properties().Where(p => p.Value is JArray))
            {
                foreach (JToken fields in rows.Value)
                {
                    Add(rows.Name, fields.ToObject<Dictionary<string, object>>());
                }
            }
            s_written = JsonConvert.SerializeObject(s_classes);
        }

        // Writes the store back to its data file when its rows changed, or on stopping with the time the clock reached.
        internal static void Write(bool stopping = false)
        {
            string rows = s_written != null ? JsonConvert.SerializeObject(s_classes) : null;
            if (rows == null || rows == s_written && !stopping)
            {
                return;
            }
            s_written = rows;
            Dictionary<string, object> data = s_classes.ToDictionary(c => c.Key, c => (object)c.Value);
            data["clock"] = Now;
            File.WriteAllText(s_file + ".tmp", JsonConvert.SerializeObject(data, Formatting.Indented));
            File.Move(s_file + ".tmp", s_file, true);
        }

        // Stores a new object of the class and returns its row (a data file's row may give its own objectId, for other rows to refer to, and keeps its dates).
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
                // A new objectId is the next number in ten hex digits, one above the highest held,
                // unlike Parse Server, which gives a random ten-character alphanumeric id.
                row["objectId"] = (++s_lastId).ToString("x10");
            }
            row["createdAt"] = row.GetValueOrDefault("createdAt") ?? now;
            row["updatedAt"] = row.GetValueOrDefault("updatedAt") ?? now;
            Objects(className).Add(row);
            Write();
            return row;
        }

        // A new process's server (tests): this one stops, and the next reads the data file of the save folder it is first used in.
        public static void Reset()
        {
            Write(true);
            s_functions.Clear();
            s_classes.Clear();
            s_file = s_written = null;
            s_lastId = 0;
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
                object result = Encode(handler((IDictionary<string, object>)Encode(parameters ?? new Dictionary<string, object>())));
                Write();
                return result;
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
            // Fields are written with no schema check, so a field may change type from one save to
            // the next, unlike Parse Server, which refuses a value whose type differs from the one
            // its class's schema holds for that field.
            foreach (var pair in fields)
            {
                row[pair.Key] = Encode(pair.Value);
            }
            row["updatedAt"] = Now;
            Write();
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
