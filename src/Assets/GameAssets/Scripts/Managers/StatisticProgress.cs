/*
 * Holds one numeric statistic and merges new values into it by the rule in its
 * StatisticProgressType: add, keep highest, keep lowest, or replace when different. hasProgress
 * records whether a value has been stored, which the lowest rule needs so its first value wins
 * over the default 0. OnProgressUpdated fires when UpdateProgress changes the value and on every
 * reset, not on SetProgress or a type change.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

[Serializable]
public class StatisticProgress
{

    protected StatisticProgressType type;

    protected double progress;

    protected bool hasProgress;


    public StatisticProgress() : this(StatisticProgressType.Cumulative)
    {
    }

    public StatisticProgress(StatisticProgressType type)
    {
        this.type = type;
    }

    public event Action OnProgressUpdated;

    public bool ChangeProgressType(StatisticProgressType type)
    {
        this.type = type;
        return true;
    }

    public bool UpdateProgress(double newProgress)
    {
        bool progressChanged = false;
        switch (type)
        {
            case StatisticProgressType.Cumulative:
                // Cumulative always reports a change, even when adding zero.
                progress += newProgress;
                progressChanged = true;
                break;
            case StatisticProgressType.Highest:
                // The stored value starts at 0, so a negative value is never kept here; after a
                // reset, -5 is ignored.
                if (newProgress > progress)
                {
                    progress = newProgress;
                    progressChanged = true;
                }
                break;
            case StatisticProgressType.Lowest:
                // After a reset the first value is taken; 7 then 9 leaves 7.
                if (!hasProgress || newProgress < progress)
                {
                    progress = newProgress;
                    progressChanged = true;
                }
                break;
            case StatisticProgressType.Record:

                // Any difference larger than Double.Epsilon replaces the value and counts as a
                // change.
                if (Math.Abs(newProgress - progress) > Double.Epsilon)
                {
                    progress = newProgress;
                    progressChanged = true;
                }

                break;
        }

        if (progressChanged)
        {
            hasProgress = true;
        }

        if (progressChanged && this.OnProgressUpdated != null)
        {
            OnProgressUpdated();
        }

        return progressChanged;
    }

    public void SetProgress(double newProgress)
    {
        progress = newProgress;
        hasProgress = true;
    }

    public double GetProgress()
    {
        return progress;
    }

    public void ResetProgress()
    {
        progress = 0;
        hasProgress = false;
        // Fires even if nothing had been stored.
        if (this.OnProgressUpdated != null)
        {
            OnProgressUpdated();
        }
    }
}
