/*
 * Name entry panel. Init wires the field's end-edit event to refresh the confirm button and hides
 * the panel. Open prefills the player's current name. Confirm passes the text to
 * PlayerManager.RegisterName and closes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class NameInputUI : MonoBehaviour {
	public InputField m_inputField;
	public CommonButton m_confirmButton;
	public CommonButton m_cancelButton;

	public void Init()
	{
		m_inputField.onEndEdit.AddListener(delegate(string a) {
			UpdateButtonContent (m_inputField);
		});

        m_confirmButton.Init();

        // The cancel button is optional and may be unassigned.
        if(m_cancelButton != null)
        {
            m_cancelButton.Init();
        }
		gameObject.SetActive(false);
	}
	public void Open()
	{
		gameObject.SetActive (true);
		m_inputField.Select ();
		m_inputField.text = ManagerBase<PlayerManager>.Instance.m_name;
		// Needed because prefilling the text does not raise onEndEdit, so the button would keep a
		// stale state.
		UpdateButtonContent (m_inputField);
		OpenInternal ();
	}

	public void Close()
	{
		gameObject.SetActive (false);
	}

	protected virtual void OpenInternal()
	{
        
	}

	public bool CanRegisterName
	{
		get
		{
            
			// Whitespace-only input counts as empty: "  " trims to length 0. RegisterName still
			// receives the untrimmed text.
			int totalText = m_inputField.text.Trim ().Length;
			return totalText > 0;
		}
	}

	public void UpdateButtonContent(InputField input)
	{
		if (!CanRegisterName) {
			m_confirmButton.EnableButton (false);
		} else {
			m_confirmButton.EnableButton (true);
		}
	}


	public void OnClickConfirm()
	{
		// Rechecked on click because the button state is refreshed only on Open and end-edit.
		if (!CanRegisterName) {
			return;
		}

		ManagerBase<PlayerManager>.Instance.RegisterName (m_inputField.text);
		Close ();
	}

    public void OnClickCancel()
    {
        Close();
    }

}
