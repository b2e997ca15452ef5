using System;
using System.Collections.Generic;
using UnityEngine;


[CreateAssetMenu(fileName = "CreatureSettings", menuName = "CreatureSettings")]
/// <summary>
/// Holds all CreatureSettings in the game. Scriptable object so designers can create instance of this to the Assets folder.
/// This holds the Player's Creatures and Auto Creatures.
/// </summary>
public class CreatureSettings : ScriptableObject
{
    public PlayerCreatureSlotBaseSetting[] m_playerCreatures;
    public PlayerSkillData[] m_playerSkills;
    public PlayerRandomSkillData[] m_randomSkills;

    public AutoCreatureSlotBaseSetting[] m_autoCreatures;

    public tk2dSpriteData[] m_autoCreatureIconBg;
    public tk2dSpriteData[] m_autoCreatureIconEvolveBg;
    public tk2dSpriteData m_autoCreatureGreyIconBg;

    public tk2dSpriteData m_defaultAuraIcon;

    public int m_playerCreatureBonusRelicLevel;

    public int m_autoCreatureDiggingLevel;
    public float m_autoCreatureDiggingTime;

    public EvmevanCrabBaseSetting m_evmevanCrabSetting;


    [Header("Lumi Evolve")]
    public tk2dSpriteData m_autoCreatureEvolveIcon;
    public int m_autoCreatureEvolveLevel;

    [HideInInspector]
    public tk2dSpriteData tempSpriteIcon;




    private static CreatureSettings instance;

    /// <summary>
    /// Instance of this scriptable object. To ensure there is only one instance at all time.
    /// </summary>
    public static CreatureSettings Instance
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

    /// <summary>
    /// Accesses this scriptable object thru the resources folder.
    /// </summary>
    /// <returns>This scriptable object instance.</returns>
    private static CreatureSettings LoadFromResources()
    {
        return Resources.Load("Settings/Creatures/CreatureSettings") as CreatureSettings;
    }

    /// <summary>
    /// The instance check to ensure there is only one instance of this. Called when enabled in the inspector.
    /// </summary>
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

    /// <summary>
    /// Retrieve the PlayerSkillData based on id
    /// </summary>
    /// <param name="id">PlayerSkillData ID</param>
    /// <returns>PlayerSkillData; null if cannot be found</returns>
    public PlayerSkillData GetPlayerSkillData(int id)
    {
        for (int i=0; i < m_playerSkills.Length; i++)
        {
            if (m_playerSkills[i].m_id == id)
            {
                return m_playerSkills[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Reteieve the next skill max level. Used to display widths on the skill bar.
    /// </summary>
    /// <param name="currentSkillLevel">Skill ID</param>
    /// <returns>Int LevelReq of the next skill, 0 after the last skill. The level up bar will then be divided by this number (levelrequirement)</returns>
    public int NextSkillLevelReqNeeded(int currentSkillLevel)
    {
        int returnValue = 0;

        if (currentSkillLevel > 0)
        {
            int nowLevelReq = GetPlayerSkillData(currentSkillLevel).m_levelReq;
            PlayerSkillData nextSkill = GetPlayerSkillData(currentSkillLevel + 1);

            if (nextSkill != null)
            {
                returnValue = nextSkill.m_levelReq - nowLevelReq;
            }
        }
        else
        {
            returnValue = GetPlayerSkillData(1).m_levelReq;
        }



        return returnValue;
    }


    /// <summary>
    /// Get the skill level based on creature lvl.
    /// </summary>
    /// <param name="creatureLvl">Creature Level Experience</param>
    /// <returns>Skill level</returns>
    public int GetSkillLevel(int creatureLvl)
    {
        int returnValue = 0;

        for (int i=0; i<m_playerSkills.Length; i++)
        {
            if (creatureLvl >= m_playerSkills[i].m_levelReq)
            {
                returnValue++;
            }
        }

        if (returnValue > m_playerSkills.Length)
        {
            returnValue = m_playerSkills.Length;
        }

        return returnValue;

    }

    #region PlayerRandomSkillData functions
    /// <summary>
    /// Retrieve PlayerRandomSkillData based on skill id
    /// </summary>
    /// <param name="id">Skill ID</param>
    /// <returns>PlayerRandomSkillData; null if cannot be found</returns>
    public PlayerRandomSkillData GetPlayerRandomSkillData(int id)
    {
        for (int i = 0; i < m_randomSkills.Length; i++)
        {
            if (m_randomSkills[i].m_id == id)
            {
                return m_randomSkills[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Generates 3 random skills (for every tapped) and coorelates it to the player's creatures
    /// </summary>
    /// <returns>PlayerRandomSkillData</returns>
    public PlayerRandomSkillData[] GeneratePlayerRamdomSkillDataList()
    {
        List<PlayerRandomSkillData> finalList = new List<PlayerRandomSkillData>();
        List<PlayerRandomSkillData> baseList = new List<PlayerRandomSkillData>();
        List<PlayerRandomSkillData> targetList = new List<PlayerRandomSkillData>();

        int randomNumber = 0;

        for (int i = 0; i < m_randomSkills.Length; i++)
        {
            baseList.Add(m_randomSkills[i]);
        }


        for (int i = 0; i < 3; i++)
        {

            CREATURE_TYPE enumIndex = (CREATURE_TYPE)(i + 1);
            for (int j = 0; j < baseList.Count; j++)
            {
                if (baseList[j].m_targetType == enumIndex || baseList[j].m_targetType == CREATURE_TYPE.INVALID_TYPE)
                {
                    targetList.Add(baseList[j]);
                }
            }

            randomNumber = UnityEngine.Random.Range(0, targetList.Count);

            finalList.Add(targetList[randomNumber]);
            baseList.Remove(targetList[randomNumber]);

            targetList.Clear();
        }


        return finalList.ToArray();
    }
    #endregion


    /// <summary>
    /// Gets the sprite name of specific auto creature icon bg. Will check the creature's type to get the bg
    /// </summary>
    /// <param name="type">Creture type (A,B,C)</param>
    /// <param name="evolved">Evolved or not</param>
    /// <returns>m_autoCreatureIconEvolveBg if evolved, else using m_autoCreatureIconBg</returns>
    public string GetSpriteNameAutoCreatureIcon(CREATURE_TYPE type, bool evolved)
    {
        int index = 0;

        //0=A, 1=B, 2=C
        if (type == CREATURE_TYPE.TypeA)
        {
            index = 0;
        }
        else if (type == CREATURE_TYPE.TypeB)
        {
            index = 1;
        }
        else if (type == CREATURE_TYPE.TypeC)
        {
            index = 2;
        }

        if (evolved)
        {
            return m_autoCreatureIconEvolveBg[index].SpriteName;
        }
        else
        {
            return m_autoCreatureIconBg[index].SpriteName;
        }


    }


    /// <summary>
    /// Gets the PlayerCreatureBaseSetting based on creature id.
    /// </summary>
    /// <param name="id">PlayerCreatureSlotBaseSetting id</param>
    /// <returns>PlayerCreatureSlotBaseSetting; null if cannot be found</returns>
    public PlayerCreatureSlotBaseSetting GetPlayerCreatureBaseSetting(int id)
    {
        foreach (var iSetting in CreatureSettings.Instance.m_playerCreatures)
        {
            if (id == iSetting.m_id)
            {
                return iSetting;
            }
        }

        return null;
    }

    /// <summary>
    /// Gets the AutoCreatureBaseSetting based on creature id
    /// </summary>
    /// <param name="id">AutoCreatureSlotBaseSetting id</param>
    /// <returns>AutoCreatureSlotBaseSetting; null if cannot be found</returns>
    public AutoCreatureSlotBaseSetting GetAutoCreatureBaseSetting(int id)
    {
        foreach (var iSetting in CreatureSettings.Instance.m_autoCreatures)
        {
            if (id == iSetting.m_id)
            {
                return iSetting;
            }
        }

        return null;
    }
}
