using UnityEngine;

[CreateAssetMenuAttribute(fileName = "PetSettings", menuName = "PetSettings")]
public class PetSettings : ScriptableObject 
{
    public PetSkinData[] m_petSkinDatas;
    public Color[] m_glowColor;

    private static PetSettings instance;

    #region properties
    public static PetSettings Instance
    {
        get
        {
            if (instance == null)
            {
                instance = LoadFromResources();
            }

            return instance;
        }
    }
    #endregion

    #region methods
    // If you have to specify a path because the scriptable object is not in the default folder.
    static PetSettings LoadFromResources()
    {
        return Resources.Load("Settings/Pets/PetSettings") as PetSettings;
    }

    // This is used to make sure a static member is set even when no instance was created but other objects expect it to be set.
    public void OnEnable()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogWarning("Already has an instance!");
        }
    }

    public PetSkinData GetPetSkinById(int id)
    {
        for (int i = 0; i < m_petSkinDatas.Length; i++)
        {
            if (m_petSkinDatas[i].m_id == id)
            {
                return m_petSkinDatas[i];
            }
        }

        return null;
    }

    public Color GetGlowColorBasedOnType(PetSkinData.TYPE type)
    {
        Color returnVal = Color.white;
        switch (type)
        {
            case PetSkinData.TYPE.Red:
                returnVal = m_glowColor[0];
            break;
            case PetSkinData.TYPE.Green:
                returnVal = m_glowColor[1];
            break;
            case PetSkinData.TYPE.Blue:
                returnVal = m_glowColor[2];
            break;
        }

        return returnVal;
    }
    #endregion
}
