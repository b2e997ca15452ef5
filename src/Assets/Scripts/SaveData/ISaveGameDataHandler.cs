/// <summary>
/// Lets a save handler supply defaults, export its state string, and restore a versioned string.
/// </summary>
public interface ISaveGameDataHandler
{
    void LoadDefaultData();
    string GetSaveGameData();
    void LoadSaveGameData(int versionNumber, string dataString);
}
