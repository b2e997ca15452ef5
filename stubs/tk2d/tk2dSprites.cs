// Stand-in for 2D Toolkit (tk2d) sprites and sprite collections: they keep their sprite, colour, scale and size; no art, no mesh.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteDefinition
{
    public string name;
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
    // No art: each new name gets the next id, and an id that was never named gets a placeholder name.
    readonly List<tk2dSpriteDefinition> m_definitions = new List<tk2dSpriteDefinition>();
    readonly Dictionary<string, int> m_ids = new Dictionary<string, int>();
    static tk2dSpriteCollectionData s_placeholder;

    // The collection of sprites that were never given one (the scene's collections are not kept).
    public static tk2dSpriteCollectionData Placeholder
    {
        get { return s_placeholder ?? (s_placeholder = new tk2dSpriteCollectionData { name = "tk2dSpriteCollection" }); }
    }

    public Definitions spriteDefinitions { get { return new Definitions(this); } }

    public struct Definitions
    {
        readonly tk2dSpriteCollectionData m_owner;
        public Definitions(tk2dSpriteCollectionData owner) { m_owner = owner; }
        public tk2dSpriteDefinition this[int id] { get { return m_owner.GetDefinition(id); } }
    }

    public int GetSpriteIdByName(string name)
    {
        if (name == null)
        {
            return -1;
        }
        int id;
        if (!m_ids.TryGetValue(name, out id))
        {
            id = m_definitions.Count;
            m_definitions.Add(new tk2dSpriteDefinition { name = name });
            m_ids[name] = id;
        }
        return id;
    }

    tk2dSpriteDefinition GetDefinition(int id)
    {
        while (m_definitions.Count <= id)
        {
            string name = "sprite" + m_definitions.Count;
            if (!m_ids.ContainsKey(name))
            {
                m_ids[name] = m_definitions.Count;
            }
            m_definitions.Add(new tk2dSpriteDefinition { name = name });
        }
        return m_definitions[id];
    }
}

public class tk2dBaseSprite : MonoBehaviour
{
    // Not serialized, so that the scene stand-in does not give every sprite a child collection.
    tk2dSpriteCollectionData m_collection;
    [SerializeField] int _spriteId;
    [SerializeField] Color _color = new Color(1f, 1f, 1f, 1f);
    [SerializeField] Vector3 _scale = new Vector3(1f, 1f, 1f);

    public tk2dSpriteCollectionData Collection
    {
        get { return m_collection ?? tk2dSpriteCollectionData.Placeholder; }
        set { m_collection = value; }
    }

    public int spriteId { get { return _spriteId; } set { _spriteId = value; } }
    public tk2dSpriteDefinition CurrentSprite { get { return Collection.spriteDefinitions[_spriteId]; } }
    public Color color { get { return _color; } set { _color = value; } }
    public Vector3 scale { get { return _scale; } set { _scale = value; } }
    public bool FlipX { get { return _scale.x < 0f; } set { if (value != FlipX) _scale.x = -_scale.x; } }
    public bool FlipY { get { return _scale.y < 0f; } set { if (value != FlipY) _scale.y = -_scale.y; } }

    public bool SetSprite(string spriteName)
    {
        return SetSprite(Collection, spriteName);
    }

    public void SetSprite(int newSpriteId)
    {
        _spriteId = newSpriteId;
    }

    public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
    {
        newCollection = newCollection ?? Collection;
        int id = newCollection.GetSpriteIdByName(spriteName);
        if (id < 0)
        {
            Debug.Log("tk2d: no sprite name given for " + name);
            return false;
        }
        m_collection = newCollection;
        _spriteId = id;
        return true;
    }

    public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
    {
        m_collection = newCollection ?? Collection;
        _spriteId = newSpriteId;
    }

    // Size in local units before scale: a plain sprite has no art, so it is one unit square.
    protected virtual Vector2 UnscaledSize { get { return new Vector2(1f, 1f); } }

    // Local-space bounds around the sprite's pivot, as tk2d gives them.
    public Bounds GetBounds()
    {
        Vector2 size = UnscaledSize;
        return new Bounds(new Vector3(0f, 0f, 0f), new Vector3(Math.Abs(size.x * _scale.x), Math.Abs(size.y * _scale.y), 0f));
    }

    public Bounds GetUntrimmedBounds()
    {
        return GetBounds();
    }
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
    const float PixelsPerUnit = 100f;
    [SerializeField] Vector2 _dimensions = new Vector2(50f, 50f);

    // In pixels, as tk2d has it.
    public Vector2 dimensions { get { return _dimensions; } set { _dimensions = value; } }

    protected override Vector2 UnscaledSize { get { return new Vector2(_dimensions.x / PixelsPerUnit, _dimensions.y / PixelsPerUnit); } }
}

public class tk2dClippedSprite : tk2dBaseSprite
{
    [SerializeField] Vector2 _clipBottomLeft = new Vector2(0f, 0f);
    [SerializeField] Vector2 _clipTopRight = new Vector2(1f, 1f);

    public Vector2 clipTopRight { get { return _clipTopRight; } set { _clipTopRight = value; } }

    public Rect ClipRect
    {
        get { return new Rect(_clipBottomLeft.x, _clipBottomLeft.y, _clipTopRight.x - _clipBottomLeft.x, _clipTopRight.y - _clipBottomLeft.y); }
        set
        {
            _clipBottomLeft = new Vector2(value.x, value.y);
            _clipTopRight = new Vector2(value.x + value.width, value.y + value.height);
        }
    }
}

// A tk2d add-on sprite that shows a part of a circle.
public class tk2dRadialSprite : tk2dBaseSprite
{
    public enum Direction { Clockwise, CounterClockwise }

    [SerializeField] float _visibleAmount = 1f;
    [SerializeField] Direction _rotationDirection;

    public float VisibleAmount { get { return _visibleAmount; } set { _visibleAmount = Math.Clamp(value, 0f, 1f); } }
    public Direction RotationDirection { get { return _rotationDirection; } set { _rotationDirection = value; } }
}
