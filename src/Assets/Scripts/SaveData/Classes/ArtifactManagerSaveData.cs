using System.Collections.Generic;

/// <summary>
/// Artifact manager save data.
/// </summary>
public class ArtifactManagerSaveData
{
	public List<ArtifactSaveData> m_artifactList = new List<ArtifactSaveData>();
}

/// <summary>
/// Artifact save data.
/// </summary>
public class ArtifactSaveData
{
	public int m_id;
	public int m_level;	
	public int m_relicUsed;
}
