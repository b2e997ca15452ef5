/*
 * Keeps each registered handler's state as one JSON map of key to string in PlayerPrefs, stored
 * with the save version and the app version. RegisterSaveKey restores a handler straight away,
 * either from its entry in that map or from its defaults. SaveGame reads the map back, overwrites
 * each registered key, and writes the whole map again. Two getters parse player and gift data from
 * the stored map without needing a registered handler.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public static class SaveSystem
{
    /// <summary>
    /// Stored with each save and passed to every handler's LoadSaveGameData when data is restored.
    /// </summary>
    private const int SAVE_VERSION_NUMBER = 25;

    public static float m_lastSaveTime;
    private static Dictionary<string, ISaveGameDataHandler> m_handlerList = new Dictionary<string, ISaveGameDataHandler>();

    public static bool IsSaveEnabled { get; set; } = true;

    private static int SaveVersion
    {
        // Reads 0 when no save version has been written yet.
        get { return PlayerPrefs.GetInt(SaveDataDefination.SAVE_VERSION, 0); }
    }

    public static void RegisterSaveKey(string key, ISaveGameDataHandler handler)
    {
        // Registering a key a second time replaces the earlier handler.
        m_handlerList[key] = handler;

        string dataString;
        // Each call reads and deserializes the whole stored JSON again.
        if (LoadSaveData().TryGetValue(key, out dataString))
        {
            handler.LoadSaveGameData(SaveVersion, dataString);
        }
        else
        {
            handler.LoadDefaultData();
        }
    }

    public static void SaveGame(bool bBackgroundSave = true)
    {
        if (!IsSaveEnabled)
        {
            return;
        }

        // Starting from the stored map keeps the entries of handlers that have not registered in
        // this session.
        Dictionary<string, string> saveData = LoadSaveData();
        foreach (KeyValuePair<string, ISaveGameDataHandler> handler in m_handlerList)
        {
            saveData[handler.Key] = handler.Value.GetSaveGameData();
        }

        PlayerPrefs.SetString(SaveDataDefination.SAVE_KEY, JsonConvert.SerializeObject(saveData));
        PlayerPrefs.SetInt(SaveDataDefination.SAVE_VERSION, SAVE_VERSION_NUMBER);
        PlayerPrefs.SetString(SaveDataDefination.APP_VERSION, Application.version);
        m_lastSaveTime = Time.time;

        // Without PlayerPrefs.Save the values stay in memory until Unity writes them on its own,
        // for example when the application quits.
        if (!bBackgroundSave)
        {
            PlayerPrefs.Save();
        }
    }

    public static void ClearSaveData()
    {
        PlayerPrefs.DeleteKey(SaveDataDefination.SAVE_KEY);
        PlayerPrefs.DeleteKey(SaveDataDefination.SAVE_VERSION);
        PlayerPrefs.DeleteKey(SaveDataDefination.APP_VERSION);
        PlayerPrefs.Save();
    }

    public static PlayerManagerSaveData GetPlayerSaveData()
    {
        string dataString;
        if (!LoadSaveData().TryGetValue(SaveDataDefination.PLAYER_SAVE, out dataString))
        {
            return null;
        }
        return PlayerManager.ParseSaveData(SaveVersion, dataString);
    }

    public static GiftManagerSaveData GetGiftManagerSaveData()
    {
        string dataString;
        if (!LoadSaveData().TryGetValue(SaveDataDefination.GIFT_SAVE, out dataString))
        {
            return null;
        }
        return GiftManager.ParseSaveData(SaveVersion, dataString);
    }

    private static Dictionary<string, string> LoadSaveData()
    {
        string json = PlayerPrefs.GetString(SaveDataDefination.SAVE_KEY, string.Empty);
        if (string.IsNullOrEmpty(json))
        {
            // An empty map makes every handler load its defaults when it registers.
            return new Dictionary<string, string>();
        }
        return JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
    }
}
