// Stand-in for the Parse SDK (Parse): objects and queries over ParseServer's store.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseObject
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();
        private readonly string m_className;

        internal ParseObject(string className)
        {
            m_className = className;
        }

        public string ObjectId { get; private set; }

        public object this[string key]
        {
            get { return m_values[key]; }
            set { m_values[key] = value; }
        }

        public T Get<T>(string key)
        {
            return ParseServer.ConvertTo<T>(m_values[key]);
        }

        public Task SaveAsync()
        {
            try
            {
                // The save happens before the task is returned, so the task is already finished;
                // the Parse SDK saves over the network.
                Load(ParseServer.Save(m_className, ObjectId, m_values));
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }

        public static ParseQuery<ParseObject> GetQuery(string className)
        {
            return new ParseQuery<ParseObject>(className, new KeyValuePair<string, object>[0]);
        }

        internal void Load(Dictionary<string, object> row)
        {
            foreach (var pair in row)
            {
                // createdAt and updatedAt are dropped from the row, so this object keeps no
                // creation or update time, unlike the SDK's ParseObject, which exposes CreatedAt
                // and UpdatedAt.
                if (pair.Key != "objectId" && pair.Key != "createdAt" && pair.Key != "updatedAt")
                {
                    m_values[pair.Key] = pair.Value;
                }
            }
            ObjectId = (string)row["objectId"];
        }
    }

    public class ParseQuery<T> where T : ParseObject
    {
        private readonly string m_className;
        private readonly KeyValuePair<string, object>[] m_equalTo;

        internal ParseQuery(string className, KeyValuePair<string, object>[] equalTo)
        {
            m_className = className;
            m_equalTo = equalTo;
        }

        public ParseQuery<T> WhereEqualTo(string key, object value)
        {
            var constraint = new KeyValuePair<string, object>(key, ParseServer.Encode(value));
            return new ParseQuery<T>(m_className, m_equalTo.Concat(new[] { constraint }).ToArray());
        }

        public Task<IEnumerable<T>> FindAsync()
        {
            return Task.FromResult<IEnumerable<T>>(Find(ParseServer.DefaultQueryLimit));
        }

        public Task<T> FirstOrDefaultAsync()
        {
            return Task.FromResult(Find(1).FirstOrDefault());
        }

        private List<T> Find(int limit)
        {
            var found = new List<T>();
            foreach (Dictionary<string, object> row in ParseServer.Objects(m_className))
            {
                if (found.Count < limit && m_equalTo.All(c => row.ContainsKey(c.Key) && ParseServer.ValuesEqual(row[c.Key], c.Value)))
                {
                    var obj = new ParseObject(m_className);
                    obj.Load(row);
                    found.Add((T)(object)obj);
                }
            }
            return found;
        }
    }
}
