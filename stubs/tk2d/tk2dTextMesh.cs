// Stand-in for 2D Toolkit's tk2dTextMesh: keeps its text and look; no font, no mesh.
using System;
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
    // No font: sizes are estimated with nominal monospace metrics, in local units.
    const float GlyphWidth = 0.5f, LineHeight = 1f;

    [SerializeField] string _text = "";
    [SerializeField] Color _color = new Color(1f, 1f, 1f, 1f);
    [SerializeField] int _maxChars = 16;
    [SerializeField] TextAnchor _anchor = TextAnchor.LowerLeft;

    public string text { get { return _text; } set { _text = value; } }
    public Color color { get { return _color; } set { _color = value; } }
    public int maxChars { get { return _maxChars; } set { _maxChars = value; } }
    public TextAnchor anchor { get { return _anchor; } set { _anchor = value; } }

    public Bounds GetEstimatedMeshBoundsForString(string str)
    {
        string[] lines = (str ?? "").Split('\n');
        int longest = 0;
        foreach (string line in lines)
        {
            longest = Math.Max(longest, line.Length);
        }
        return new Bounds(new Vector3(0f, 0f, 0f), new Vector3(longest * GlyphWidth, lines.Length * LineHeight, 0f));
    }
}
