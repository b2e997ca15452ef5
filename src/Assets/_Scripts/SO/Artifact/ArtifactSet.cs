/*
 * Groups a set's data, its artifacts and whether the set is complete.
 */
using System.Collections.Generic;

public class ArtifactSet
{
    public ArtifactSetData m_data;
    public List<Artifact> m_artifacts = new List<Artifact>();
    public bool m_isSetComplete;
}
