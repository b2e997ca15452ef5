using UnityEngine;



[CreateAssetMenu(fileName = "ComicSettings", menuName = "ComicSettings")]
/// <summary>
/// Holds all Comic in the game. Scriptable object so designers can create instance of this to the Assets folder.
/// This holds the data and icons for each comic in the game.
/// </summary>
public class ComicSettings : ScriptableObject
{
    public ComicData[] m_comicDataList;


    private static ComicSettings instance;

    /// <summary>
    /// Instance of this scriptable object. To ensure there is only one instance at all time.
    /// </summary>
    public static ComicSettings Instance
    {
        get
        {

            // Loads lazily on first access. A failed Resources.Load leaves instance null, so the
            // next access retries.
            if (instance == null)
            {
                instance = LoadFromResources();
            }

            return instance;
        }
    }

    /// <summary>
    /// Accesses this scriptable object thru the resources folder.
    /// </summary>
    /// <returns>This scriptable object instance.</returns>
    private static ComicSettings LoadFromResources()
    {
        // This path must match the asset's place under a Resources folder.
        return Resources.Load("Settings/Comics/ComicSettings") as ComicSettings;
    }

    /// <summary>
    /// The instance check to ensure there is only one instance of this. Called when enabled in the inspector.
    /// </summary>
    public void OnEnable()
    {
        // The first enabled asset becomes the instance. Later copies log a warning and stay unused
        // by Instance.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogWarning("Already has an instance!");
        }
    }


    /// <summary>
    /// Gets the comic setting data based on the comic type
    /// </summary>
    /// <param name="type">Comic type to query</param>
    /// <returns>ComicData; null if cannot be found</returns>
    public ComicData GetComicDataByType(COMIC_TYPE type)
    {
        for (int i = 0; i < m_comicDataList.Length; i++)
        {
            // Returns the first entry of that type. Later duplicates are never reached.
            if (m_comicDataList[i].m_comicType == type) {
                return m_comicDataList[i];
            }
        }

        // Logs before returning null, so callers can see which type was missing.
        Debug.LogWarning("Unable to find comic data with type: " + type);
        return null;
    }
}
