/*
 * Stacks a list of sections top to bottom inside a tk2d scrollable area. It walks the sections in
 * order and keeps a running vertical offset that grows by each section's height, its margins and
 * the shared spacing. Each section gets a box in the content container's local space and places
 * its own objects in that box. The final offset becomes the scrollable content length.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class AutoVerticalLayout : MonoBehaviour
{
    public tk2dUIScrollableArea scrollableArea;

    public float width;
    public float marginLeft;
    public float marginRight;
    public float marginTop;
    public float marginBottom;
    public float spacing;

    public List<AutoLayoutSection> sections = new List<AutoLayoutSection>();

    /// <summary>
    /// Each call asks every section to create its content again. Prefab and sprite sections
    /// instantiate new objects every time, while a text section reuses its cached mesh.
    /// </summary>
    public void CreateSections()
    {
        // Running distance down from the top of the content. Centre y values are its negation
        // because the content grows downward.
        float tabTotal = marginTop;
        for (int i = 0; i < sections.Count; i++)
        {
            AutoLayoutSection section = sections[i];

            // The first section's own marginTop is never added; only later sections get spacing
            // plus their top margin. Example: marginTop 10, spacing 5, heights 20 and 30 and zero
            // section margins give centres at y -20 and -50 and a content length of 65.
            if (i > 0)
            {
                tabTotal += spacing + section.marginTop;
            }

            // Box width is the layout width minus both layout margins and both section margins,
            // centred half that width past marginLeft; width 100 with margins 10 and 10 gives an
            // 80-wide box centred at x 50. For a text section, reading Height here creates its
            // mesh.
            Bounds sectionBounds = new Bounds(
                    new Vector3((width - marginLeft - marginRight - section.marginLeft - section.marginRight) / 2 + marginLeft, -tabTotal - section.Height / 2, 0),
                    new Vector3(width - marginLeft - marginRight - section.marginLeft - section.marginRight, section.Height, section.Depth));

            section.CreateSection(this, sectionBounds);

            tabTotal += section.Height + section.marginBottom;
        }

        // Includes the last section's marginBottom and sets how far the area can scroll.
        scrollableArea.ContentLength = tabTotal;
    }

    public void AppendSection(AutoLayoutSection section)
    {
        sections.Add(section);
    }

    /// <summary>
    /// The spacer has zero width and no margins, so between two sections the gap becomes spacing,
    /// then space, then spacing again.
    /// </summary>
    public void AppendSpace(float space)
    {
        sections.Add(new EmptyLayoutSection { height = space });
    }

}

/// <summary>
/// Base for one vertical slot. Side margins narrow the box, top and bottom margins add vertical
/// gaps, and CreateSections reads only Height and Depth.
/// </summary>
[Serializable]
public abstract class AutoLayoutSection
{
    public float marginLeft;
    public float marginRight;
    public float marginTop;
    public float marginBottom;

    public abstract void CreateSection(AutoVerticalLayout parent, Bounds bounds);

    public abstract float Width { get; }
    public abstract float Height { get; }
    public abstract float Depth { get; }
}

[Serializable]
public class EmptyLayoutSection : AutoLayoutSection
{
    public float width;
    public float height;

    public override float Width
    {
        get
        {
            return width;
        }
    }

    public override float Height
    {
        get
        {
            return height;
        }
    }

    public override float Depth
    {
        get
        {
            return 0;
        }
    }

    public override void CreateSection(AutoVerticalLayout parent, Bounds bounds)
    {

    }
}

[Serializable]
public class GameObjectLayoutSection : AutoLayoutSection
{
    public GameObject gameObjectPrefab;
    public float width;
    public float height;

    public override float Width
    {
        get
        {
            return width;
        }
    }

    public override float Height
    {
        get
        {
            return height;
        }
    }

    public override float Depth
    {
        get
        {
            return 0;
        }
    }

    /// <summary>
    /// The prefab is centred in the box but not resized, so only the height field decides how much
    /// room the layout reserves for it.
    /// </summary>
    public override void CreateSection(AutoVerticalLayout parent, Bounds bounds)
    {
        GameObject go = GameObject.Instantiate(gameObjectPrefab) as GameObject;
        go.transform.SetParent(parent.scrollableArea.contentContainer.transform);
        go.transform.localPosition = bounds.center;
    }
}

[Serializable]
public class tk2dTextMeshLayoutSection : AutoLayoutSection
{
    public tk2dTextMesh textMeshPrefab;
    public string text;
    public bool isLocalizedText;
    public string localizationId;
    public string localizationSheetName;
    public TextAnchor textAnchor;

    private tk2dTextMesh _textMesh;

    public override void CreateSection(AutoVerticalLayout parent, Bounds bounds)
    {
        tk2dTextMesh textMesh = GetTextMesh();
        GameObject go = textMesh.gameObject;
        go.transform.SetParent(parent.scrollableArea.contentContainer.transform);

        // Only UpperLeft and MiddleCenter set a position. UpperLeft uses the box's top-left front
        // corner, which is the centre plus (-extents.x, +extents.y, -extents.z). Any other anchor
        // leaves the object where SetParent put it.
        switch (textAnchor)
        {
            case TextAnchor.UpperLeft:
                go.transform.localPosition = bounds.center + new Vector3(-bounds.extents.x, bounds.extents.y, -bounds.extents.z);
                break;
            case TextAnchor.MiddleCenter:
                go.transform.localPosition = bounds.center;
                break;
        }

        textMesh.anchor = textAnchor;
    }

    public override float Width
    {
        get
        {
            return GetTextMesh().GetEstimatedMeshBoundsForString(Text).size.x;
        }
    }

    public override float Height
    {
        get
        {
            return GetTextMesh().GetEstimatedMeshBoundsForString(Text).size.y;
        }
    }

    public override float Depth
    {
        get
        {
            return 0;
        }
    }

    /// <summary>
    /// Resolved on each read: through Language.Get with the id and sheet when isLocalizedText is
    /// set, otherwise from the raw text field.
    /// </summary>
    public string Text
    {
        get
        {
            if (isLocalizedText)
            {
                return Language.Get(localizationId, localizationSheetName);
            }
            else
            {
                return text;
            }
        }
    }

    /// <summary>
    /// Instantiates the prefab once and sets its text only at that moment. Later changes to the
    /// text fields do not reach the existing mesh, but Width and Height still measure the new
    /// string.
    /// </summary>
    public tk2dTextMesh GetTextMesh()
    {
        if (_textMesh == null)
        {
            _textMesh = (GameObject.Instantiate(textMeshPrefab.gameObject) as GameObject).GetComponent<tk2dTextMesh>();

            _textMesh.SetText(Text, true);
        }

        return _textMesh;
    }
}

[Serializable]
public class tk2dSpriteHorizontalListLayoutSection : AutoLayoutSection
{
    public tk2dBaseSprite spritePrefab;
    public tk2dSpriteData[] spriteDataList;

    public float spriteWidth;
    public float spriteHeight;
    public float spacing;
    public float scale = 1f;

    public override void CreateSection(AutoVerticalLayout parent, Bounds bounds)
    {

        // Shifts left by half the row width minus half a sprite, which centres the row. Example: 3
        // sprites, spriteWidth 10 and spacing 2 give Width 34 and centres at -12, 0 and +12.
        Vector3 firstSpritePosition = bounds.center - new Vector3(Width / 2 - spriteWidth / 2, 0, 0);

        for (int i = 0; i < spriteDataList.Length; i++)
        {
            GameObject go = GameObject.Instantiate(spritePrefab.gameObject) as GameObject;
            go.transform.SetParent(parent.scrollableArea.contentContainer.transform);
            go.transform.localPosition = firstSpritePosition + new Vector3(i * (spriteWidth + spacing), 0, 0);
            tk2dBaseSprite sprite = go.GetComponent<tk2dBaseSprite>();
            sprite.SetSprite(spriteDataList[i]);
            sprite.scale = Vector3.one * scale;
        }
    }

    public override float Width
    {
        get
        {
            // n sprites plus n-1 gaps between them.
            return spriteWidth * spriteDataList.Length + spacing * (spriteDataList.Length - 1);
        }
    }

    public override float Height
    {
        get
        {
            return spriteHeight;
        }
    }

    public override float Depth
    {
        get
        {
            return 0;
        }
    }
}
