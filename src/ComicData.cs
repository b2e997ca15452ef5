/*
 * Serializable entry that pairs a comic type with its icon sprite and a resource key.
 */
using UnityEngine;
using System;


[Serializable]
public class ComicData
{
    public COMIC_TYPE m_comicType;
    public tk2dSpriteData m_iconSprite;
    public string m_resourceKey;



    public string ResourcePath
    {
        // A key of intro gives UI/intro; the key is appended unchanged.
        get { return "UI/" + m_resourceKey; }
    }
}
