using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Maps each constellation UI to its artifact data so that artifacts can be highlighted or
/// unhighlighted.
/// </summary>
public class ConstellationManager : ManagerBase<ConstellationManager>
{
    //List of UIs
    public List<ConstellationArtifactUI> constellationUIList = new List<ConstellationArtifactUI>();

    //Dict
    private Dictionary<ArtifactData, ConstellationArtifactUI> _linkTable = new Dictionary<ArtifactData, ConstellationArtifactUI>();

    protected override void InitManager()
    {
        for (var i = 0; i < constellationUIList.Count; i++)
        {
            // Dictionary.Add throws if two UIs share the same artifact data.
            _linkTable.Add(constellationUIList[i].myArtifact, constellationUIList[i]);
        }
    }

    protected override void StartManager()
    {
    }

    public void HighlightArtifact(Artifact artifact)
    {
        // Artifacts that have no linked UI are ignored.
        if (_linkTable.ContainsKey(artifact.m_data))
        {
            _linkTable[artifact.m_data].HighlightUI();
        }
    }

    public void UnhighlightArtifact(Artifact artifact)
    {
        if (_linkTable.ContainsKey(artifact.m_data))
        {
            _linkTable[artifact.m_data].UnhighlightUI();
        }
    }
}
