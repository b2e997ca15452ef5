/*
 * Holds a dictionary from enum values to StatisticProgress objects. It sends updates, reads and
 * resets to the entry for a key, and treats unknown keys as no-ops, returning false, 0 or null.
 * Entries are added explicitly or one per enum value. The whole set can be exported to a JSON
 * dictionary of key to current value, and imported back, with unknown keys skipped.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

public class StatisticsSystem<T> where T : struct, IConvertible
{

    Dictionary<T, StatisticProgress> statisticsDictionary;

    public StatisticsSystem()
    {
        // The generic constraints cannot require an enum, so the check happens at runtime, and
        // constructing with a non-enum type throws.
        if (!typeof(T).IsEnum)
        {
            throw new ArgumentException("T must be an enumerated type");
        }

        statisticsDictionary = new Dictionary<T, StatisticProgress>();
    }

    public void InitStatisticsFromEnum()
    {
        // Adds one Cumulative entry per enum value; values already registered are skipped.
        foreach (T eround in Enum.GetValues(typeof(T)))
        {
            AddStatisticProgress(eround);
        }
    }

    public bool AddStatisticProgress(T key, StatisticProgress statisticProgress)
    {
        // The first registration of a key wins; a duplicate returns false and leaves the existing
        // entry as it is.
        if (!statisticsDictionary.ContainsKey(key))
        {
            statisticsDictionary.Add(key, statisticProgress);
            return true;
        }

        return false;
    }

    public bool AddStatisticProgress(T key, StatisticProgressType statisticProgressType)
    {
        // Checking first avoids building a StatisticProgress that would only be thrown away.
        if (!statisticsDictionary.ContainsKey(key))
        {
            StatisticProgress statisticProgress = new StatisticProgress(statisticProgressType);
            return AddStatisticProgress(key, statisticProgress);
        }

        return false;
    }

    public bool AddStatisticProgress(T key)
    {
        return AddStatisticProgress(key, StatisticProgressType.Cumulative);
    }

    public StatisticProgress GetStatisticProgress(T key)
    {
        if (statisticsDictionary.ContainsKey(key))
        {
            // Callers get null for unknown keys and must check for it.
            return statisticsDictionary[key];
        }

        return null;
    }

    public bool UpdateProgress(T key, double newProgress)
    {
        if (statisticsDictionary.ContainsKey(key))
        {
            // Forwards to the entry and returns its result; an unknown key gives false.
            return statisticsDictionary[key].UpdateProgress(newProgress);
        }

        return false;
    }

    public void SetProgress(T key, double newProgress)
    {
        if (statisticsDictionary.ContainsKey(key))
        {
            statisticsDictionary[key].SetProgress(newProgress);
        }
    }

    public double GetProgress(T key)
    {
        if (statisticsDictionary.ContainsKey(key))
        {
            // An unknown key reads as 0, the same as a fresh entry.
            return statisticsDictionary[key].GetProgress();
        }

        return 0;
    }

    public void ResetProgress(T key)
    {
        if (statisticsDictionary.ContainsKey(key))
        {
            statisticsDictionary[key].ResetProgress();
        }
    }

    public void ResetSystem()
    {
        foreach (KeyValuePair<T, StatisticProgress> kv in statisticsDictionary)
        {
            // Only values are reset; the entries and their progress types stay.
            kv.Value.ResetProgress();
        }
    }

    //=================//
    // Save Game About //
    //=================//
    public string ExportStatistics()
    {
        // Takes a snapshot of each key's current value and serializes it with the custom contract
        // resolver.
        Dictionary<T, double> returnDict = new Dictionary<T, double>();

        foreach (KeyValuePair<T, StatisticProgress> kv in statisticsDictionary)
        {
            returnDict.Add(kv.Key, kv.Value.GetProgress());
        }

        return JsonConvert.SerializeObject(returnDict, Formatting.None, new JsonSerializerSettings()
        {
            ContractResolver = new CustomStatisticsDictionaryResolver()
        });
    }

    public void ImportStatistics(string import)
    {
        Dictionary<T, double> newDict = JsonConvert.DeserializeObject<Dictionary<T, double>>(import);
        foreach (KeyValuePair<T, double> kv in newDict)
        {
            // Keys in the import that are not registered here are ignored, so statistics removed
            // from the enum do not cause a failure.
            if (statisticsDictionary.ContainsKey(kv.Key))
            {
                statisticsDictionary[kv.Key].SetProgress(kv.Value);
            }
        }
    }
}
