/*
 * Base class for an event mission keyed by an event code, with an unlock stage and started and
 * completed flags. Its start, quit, save and load hooks do nothing here, so subclasses supply the
 * behaviour, and Init simply forwards to the protected InitInternal.
 */
using UnityEngine;

public class EventMission
{
    public string m_eventCode;

    public int m_eventStageUnlock;

    public bool m_missionComplete;

    public bool m_eventStarted;

    public EventMission(string eventCode)
    {
        m_eventCode = eventCode;
    }

    public void Init()
    {
        InitInternal();
    }

    protected virtual void InitInternal()
    {
    }

    public virtual void NewStart()
    {
    }

    public virtual void QuitEvent()
    {
    }

    public virtual string GetSave()
    {
        return string.Empty;
    }

    public virtual void Load(string loadData)
    {
    }
}
