/*
 * Initializes its button on Start and opens a fixed store page when GoToFeedBackPage is invoked.
 */
using UnityEngine;

public class TempFeedBackBtn : MonoBehaviour
{
	public ButtonBase m_button;

	private const string m_link = "https://play.google.com/store/apps/details?id=com.evmevan.lightaway";
	
	private void Start()
	{
		m_button.Init();
	}

	public void GoToFeedBackPage()
	{
		Application.OpenURL(m_link);
	}
}
