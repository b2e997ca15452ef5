/// <summary>
/// Saves only the id of the player's current quest.
/// </summary>
public class QuestManagerSave
{
    public int m_currQuestId;
}
