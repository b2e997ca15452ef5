/*
 * Wraps a string-keyed dictionary and reads typed values from it. Get converts an entry through a
 * Newtonsoft JToken, while GetJsonDateTime hands the raw entry to ParseUtils.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class JsonObject
{
    private Dictionary<string, object> m_data;

    public JsonObject(Dictionary<string, object> data)
    {
        m_data = data;
    }

    public string ObjectId
    {
        get { return Get<string>("objectId"); }
    }

    // A field Parse left out (undefined) reads as the default value
    public T Get<T>(string key)
    {
        object value;
        if (!m_data.TryGetValue(key, out value) || value == null)
        {
            return default(T);
        }

        // Going through a JToken lets a stored long become an int, or a nested object become a
        // typed class.
        return JToken.FromObject(value).ToObject<T>();
    }

    public DateTime GetJsonDateTime(string key)
    {
        // Unlike Get, a missing key here throws KeyNotFoundException.
        return ParseUtils.ToDateTime(m_data[key]);
    }
}
