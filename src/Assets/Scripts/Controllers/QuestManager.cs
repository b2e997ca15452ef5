/*
 * Takes part in game saving and loading by registering with the save system under a quest key,
 * then handing back quest data as a string and reading saved JSON into a QuestManagerSave.
 */
using UnityEngine;
using Newtonsoft.Json;

public class QuestManager : ManagerBase<QuestManager>, ISaveGameDataHandler
{
    #region Unity Method

    protected override void InitManager()
    {
        // Registration happens at manager initialization, so the save system can reach this
        // handler under this key.
        SaveSystem.RegisterSaveKey("QUEST_KEY", this);
    }

    protected override void StartManager()
    {

    }
    #endregion

    public void CheckQuest()
    {

    }

    public void LoadDefaultData()
    {
        
    }

    #region + Save and Load +

    //Lưu data khi save game
    public string GetSaveGameData()
    {
        return string.Empty;
    }

    //Load data save khi load game
    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        var qs = JsonConvert.DeserializeObject<QuestManagerSave>(dataString);
    }

    #endregion
}
