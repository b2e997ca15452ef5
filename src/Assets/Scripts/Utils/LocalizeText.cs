/*
 * Sets the text mesh on the same object once, in Awake, from m_key and m_sheet.
 */
using UnityEngine;

public class LocalizeText : MonoBehaviour {

	private tk2dTextMesh m_text;
	public string m_key;
	public string m_sheet;

	void Awake()
	{
		m_text = this.GetComponent<tk2dTextMesh>();
        m_text.text = Language.Get(m_key, m_sheet);      
    }
}
