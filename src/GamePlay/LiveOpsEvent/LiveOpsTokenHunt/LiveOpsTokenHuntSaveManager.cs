/*
 * Plain public fields holding one event's token hunt spawn count, queue position, charge progress,
 * spawn queue and notify flag.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class LiveOpsTokenHuntSaveManager
{
	public string m_eventId = string.Empty;
	public int m_spawnCount;
	public int m_spawnQueueIndex;
	public float m_chargeProgress;
	public List<bool> m_bulbySpawnQueue = new List<bool>();
	public bool m_isNotifySet;
}
