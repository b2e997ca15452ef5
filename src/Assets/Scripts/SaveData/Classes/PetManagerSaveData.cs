/*
 * Saves the previewed pet and each pet's id, ownership and level, where the level starts at 1. It
 * also keeps a tutorial intro flag and the last auto-tap regen timestamp.
 */
using System;
using System.Collections.Generic;

public class PetManagerSaveData
{
    public PetSaveData m_currPet; //For saving preview pet
    public List<PetSaveData> m_petSaveDataList = new List<PetSaveData>();
    public bool m_introToGetTapperFairy;
    public DateTime m_lastAutoTapRegenTimeStamp;
}

public class PetSaveData
{
    public int m_id;
    public bool m_owned;
    public int m_level = 1;
}
