/*
 * Holds a user id input field; Awake and OnSubmit do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class SupportMainUI : MonoBehaviour
{
	public InputField m_userIdField;

    void Awake()
	{
	}

	public void OnSubmit()
	{

	}
}
