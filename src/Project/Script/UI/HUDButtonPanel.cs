/*
 * Arranges HUD buttons in a column or row, packing the active ones at fixed gaps from the first
 * button's starting local position, and works out where a button being shown should appear. Start
 * captures that starting position, which UpdateFormation needs before any button is moved.
 */
using UnityEngine;

public class HUDButtonPanel : MonoBehaviour
{
	public enum TYPE
	{
		Vertical,
		Horizontal
	}

	public tk2dCameraAnchor m_anchor = null;
	public GameObject[] m_buttonList;
	public TYPE m_arrangeType = TYPE.Vertical;
	public Transform m_maxPoint = null;

	public float m_pixelPerMeter = 100.0f;
	public float m_gap = 0.5f;
	
	private Vector3 m_topMostLocalPos;
	private Vector3 m_topMostWorldPos;

	private void Start()
	{
		Init();
	}

	private void Init()
	{
		// Example: with the panel 1.2 units above m_maxPoint and 100 pixels per meter, the anchor
		// offset becomes (0, -120).
		float diffY = transform.position.y - m_maxPoint.position.y;
		float pixel = diffY*m_pixelPerMeter;
		
		m_anchor.AnchorOffsetPixels = new Vector2(0, -pixel);

		if(m_buttonList.Length > 0)
		{
			m_topMostLocalPos = m_buttonList[0].transform.localPosition;
			m_topMostWorldPos = m_buttonList[0].transform.position;
		}
	}

	public void UpdateFormation()
	{
		int indexPos = 0;
		// Inactive buttons take no slot, so with gap 0.5 the third active button sits 1.0 from the
		// first.
		for(int i=0; i<m_buttonList.Length; i++)
		{
			if(m_buttonList[i].activeSelf)
			{
				if(m_arrangeType == TYPE.Vertical)
				{
					m_buttonList[i].transform.localPosition = m_topMostLocalPos + Vector3.down*m_gap*indexPos;
				}

				else if(m_arrangeType == TYPE.Horizontal)
				{
					m_buttonList[i].transform.localPosition = m_topMostLocalPos + Vector3.right*m_gap*indexPos;
				}

				indexPos++;
			}
		}
	}

	public Vector3 GetNextEmergePosition(GameObject buttonGO)
	{
		int buttonIndex = 0;
		bool foundPosition = false;
		Vector3 nextEmergePosition = Vector3.zero;

		// A button not in the list leaves buttonIndex at 0.
		for(int i=0; i<m_buttonList.Length; i++)
		{
			if(buttonGO == m_buttonList[i])
			{
				buttonIndex = i;
				break;
			}
		}

		for(int i=0; i<m_buttonList.Length; i++)
		{
			if(m_buttonList[i].activeSelf && buttonIndex < i)
			{
				nextEmergePosition = m_buttonList[i].transform.position;
				foundPosition = true;
				break;
			}
		}

		// With no later active button, the position is one gap past the last active one, or past
		// index 0 if none is active.
		if(!foundPosition) 
		{
			int lastButtonIndex = 0;
			for(int i=0; i<m_buttonList.Length; i++)
			{
				if(m_buttonList[i].activeSelf)
				{
					lastButtonIndex = i;
				}
			}

			nextEmergePosition = m_buttonList[lastButtonIndex].transform.position + (m_arrangeType == TYPE.Horizontal ? Vector3.right : Vector3.down)*m_gap;
		}

		return nextEmergePosition;
	}

}
