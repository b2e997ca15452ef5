/*
 * Helpers for cloud calls. One turns a task's end state into a logged pass or fail. The other
 * normalises the date forms a server may return into a UTC DateTime.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class ParseUtils
{
    // true when the cloud call ended in time and without error
    public static bool CheckTaskSuccess(string functionName, Task task, Timeout timeout)
    {
        // Checked before IsCompleted because faulted and cancelled tasks also report IsCompleted
        // as true.
        if (task.IsFaulted || task.IsCanceled)
        {
            Debug.LogError(functionName + " failed: " + (task.Exception != null ? task.Exception.GetBaseException().Message : "cancelled"));
            return false;
        }

        if (!task.IsCompleted)
        {
            Debug.LogWarning(functionName + (timeout != null && timeout.HasReached ? " timed out" : " is not finished"));
            return false;
        }

        return true;
    }

    // a date from the server: a DateTime, an ISO string or a Parse date object {"__type": "Date", "iso": "..."}
    public static DateTime ToDateTime(object value)
    {
        if (value is DateTime)
        {
            DateTime date = (DateTime)value;
            // Local times are converted to UTC; Unspecified and Utc values are relabelled as Utc
            // without shifting the clock value.
            return date.Kind == DateTimeKind.Local ? date.ToUniversalTime() : DateTime.SpecifyKind(date, DateTimeKind.Utc);
        }

        if (value is JValue)
        {
            // Wrapped values recurse on their inner value, and date objects recurse on their iso
            // field.
            return ToDateTime(((JValue)value).Value);
        }

        if (value is JObject)
        {
            return ToDateTime(((JObject)value)["iso"]);
        }

        IDictionary<string, object> dict = value as IDictionary<string, object>;
        if (dict != null)
        {
            return ToDateTime(dict["iso"]);
        }

        // Strings without an offset are read as UTC, and those with one are converted to it;
        // unparsable text throws FormatException.
        return DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
    }
}
