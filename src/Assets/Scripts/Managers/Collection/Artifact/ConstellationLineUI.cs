/*
 * Lays a sliced sprite out as a line between two constellation nodes, then restyles it for a link
 * colour. EditorUpdateLine sets the line's position, angle and length. ActivateLine and
 * DeactivateLine change only its thickness, tint and sprite.
 */
using UnityEngine;

public class ConstellationLineUI : MonoBehaviour 
{	
    public tk2dSlicedSprite slicedSprite;
	
    public ConstellationArtifactUI primaryNode;
	
	public ConstellationArtifactUI secondaryNode;

	public void EditorUpdateLine(tk2dSpriteData sData)
	{
		// If any reference is unset, the method returns and the line keeps its old layout.
		if (primaryNode == null || secondaryNode == null || slicedSprite == null)
			return;

		Vector3 primaryPoint = primaryNode.transform.position;
        Vector3 secondaryPoint = secondaryNode.transform.position;
		Vector3 difference = secondaryPoint - primaryPoint;

		transform.position = primaryPoint;
		// The sprite's local x axis is turned onto the gap vector, so the line runs from the
		// primary node toward the secondary one.
		transform.rotation = Quaternion.FromToRotation(Vector3.right, difference);
		transform.position += Vector3.forward * 0.1f; 
        // Length is the world distance times 100, so a gap of 2.5 gives a width of 250.
        slicedSprite.SetDimensionX(difference.magnitude * 100);

        slicedSprite.SetSprite(sData);
	}
	
	public void ActivateLine(ArtifactLinkColor aColor)
	{
		slicedSprite.SetDimensionY(5);
		slicedSprite.color = Color.white;
        slicedSprite.SetSprite(ManagerBase<ArtifactManager>.Instance.m_linkData.GetArtifactLinkColorGroup(aColor));
	}

public void DeactivateLine(ArtifactLinkColor aColor)
	{
		slicedSprite.SetDimensionY(1);
		slicedSprite.color = Color.gray;
        slicedSprite.SetSprite(ManagerBase<ArtifactManager>.Instance.m_linkData.GetArtifactLinkColorGroup(aColor));
	}
}
