using System.Collections.Generic;

/// <summary>
/// Event mission save data.
/// </summary>
public class EventMissionManagerSave
{
    public List<EventSave> m_eventSaveList = new List<EventSave>();
}

public class EventSave
{
    public string m_eventData;
}
