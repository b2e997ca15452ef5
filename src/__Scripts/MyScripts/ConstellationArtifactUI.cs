/*
 * Draws one artifact in the constellation view as an icon with a glow. EditorUpdateUI creates or
 * repositions the glow child and names the object after the artifact. HighlightUI and
 * UnhighlightUI switch between a full-colour icon with its glow and a dimmed icon without it. A
 * tap opens the detail panel only for artifacts the player owns.
 */
using UnityEngine;

public class ConstellationArtifactUI : MonoBehaviour
{
    public ArtifactData myArtifact;
    public tk2dSprite m_iconSprite;
    public tk2dSprite m_glowSprite;

    public void EditorUpdateUI()
    {
        if (m_glowSprite == null)
        {
            GameObject tempGO = new GameObject();
            tempGO.transform.position = transform.position;
            tempGO.transform.SetParent(transform);
            // The glow sits 0.01 units further along +z, just behind the icon, with a sprite scale
            // of 1.5.
            tempGO.transform.position += (Vector3.forward * 0.01f);
            tempGO.transform.localScale = Vector3.one;
            tempGO.name = "Glow";
            m_glowSprite = tempGO.AddComponent<tk2dSprite>();
            m_glowSprite.scale = (Vector3.one * 1.5f);
        }
        else
        {
            m_glowSprite.transform.position = transform.position;
            m_glowSprite.transform.SetParent(transform);
            m_glowSprite.transform.position += (Vector3.forward * 0.01f);
            m_glowSprite.transform.localScale = Vector3.one;
            m_glowSprite.scale = (Vector3.one * 1.5f);
            m_glowSprite.name = "Glow";
        }

        name = myArtifact.Name;
        m_iconSprite.SetSprite(myArtifact.m_constellationIcon);
        m_glowSprite.SetSprite(myArtifact.m_constellationGlow);
    }

    public void HighlightUI()
    {
        m_iconSprite.color = Color.white;
        m_glowSprite.gameObject.SetActive(true);
    }

    public void UnhighlightUI()
    {
        // Dims the icon to 30% brightness while keeping it fully opaque.
        m_iconSprite.color = new Color(0.3f, 0.3f, 0.3f, 1.0f);
        m_glowSprite.gameObject.SetActive(false); 
    }

    public void OpenDetailInfo()
    {
		// The ownership check uses the manager's artifact resolved from this data, and the same
		// lookup is passed to the detail panel.
		if(!ArtifactManager.Instance.OwnedArtifact(ArtifactManager.Instance.GetArtifact(myArtifact)))
			return;
		
		AudioManager.Instance.PlaySFX(AudioDefination.RUNE_TAP);

        StageManagerUI.Instance.m_constellationUI.DisplayInfo(ArtifactManager.Instance.GetArtifact(myArtifact));
    }
}
