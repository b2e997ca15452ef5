/*
 * Floating text that moves along an arc and fades out, stepped each frame by Update, and returns
 * itself to the TextManager pool once the arc is done.
 */
using UnityEngine;

public class TextDamage : MonoBehaviour
{
	public TEXT_TYPE m_textType;
	public tk2dTextMesh m_displayTxt;

	public bool m_pooled;
	public bool m_isBelongToPool;
	
	public float m_time = 0.5f;
	public float m_verticalMag = 1;
	public float m_horizontalMag = 1;
	public float m_maxArcValue = 120;
	
	Vector3 m_goal;
	Vector3 m_startPos;
	Vector3 m_offset;
	float m_currAngle = 0;
	float m_alphaValue = 0;

	public float TextAlpha
	{
		get{ return m_displayTxt.color.a; }
		set
		{
			Color c = m_displayTxt.color;
			c.a = value;
			m_displayTxt.color = c;
		}
	}
	
	public void SetText(Vector3 pos, ref string text)
	{
		m_displayTxt.text = text;

		m_startPos = pos;
		m_goal = Vector3.zero;
		m_currAngle = 0;
		m_alphaValue = 1;
		
		float mag = 0;

		m_goal.x = -(Mathf.Cos(0) * m_horizontalMag);
		m_goal.y = Mathf.Sin(0) * m_verticalMag;

		// This offset cancels the arc's start point, so the text starts exactly at pos. With
		// horizontal magnitude 1, goal.x is -1 and the offset is +1.
		mag = m_startPos.x - (m_startPos.x + m_goal.x);
		m_offset = Vector3.right * mag;

		Animate();
	}

	public void SetText(Vector3 pos)
	{
		m_startPos = pos;
		m_goal = Vector3.zero;
		m_currAngle = 0;
		m_alphaValue = 1;

		float mag = 0;

		m_goal.x = -(Mathf.Cos(0) * m_horizontalMag);
		m_goal.y = Mathf.Sin(0) * m_verticalMag;

		mag = m_startPos.x - (m_startPos.x + m_goal.x);
		m_offset = Vector3.right * mag;

		Animate();
	}

	public void Animate()
	{
		// The angle grows at maxArc/time degrees per second and alpha falls by 1/time per second.
		// With 120 and 0.5 that is 240 degrees and 2 alpha per second, so both finish together
		// after 0.5 seconds.
		m_currAngle += Time.deltaTime * (m_maxArcValue / m_time);
		m_alphaValue -= Time.deltaTime / m_time;

		float convertToRadian = m_currAngle * Mathf.Deg2Rad;

		m_goal.x = -(Mathf.Cos(convertToRadian) * m_horizontalMag);
		m_goal.y = Mathf.Sin(convertToRadian) * m_verticalMag;

		TextAlpha = m_alphaValue;

		// At 90 degrees the text sits at pos plus (horizontal, vertical). At 120 degrees it sits
		// at (1.5h, 0.87v), so it rises and drifts right.
		transform.position = m_startPos + m_goal + m_offset;
	

		if(m_currAngle > m_maxArcValue)
		{
			TextManager.Instance.ReturnObject(this);
		}
	}

	void OnCompleteAnimation()
	{
		//take me back to pool
		TextManager.Instance.ReturnObject(this);
	}

	void Update()
	{
		Animate();
	}
}
