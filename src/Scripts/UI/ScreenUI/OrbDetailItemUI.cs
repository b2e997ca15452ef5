/*
 * One orb tile in a detail grid. Init stores the orb, keeps its current count as a baseline, and
 * uses the grayscale icon variant when the count is zero. UpdateInfo later switches to the colored
 * icon once the orb has a count and fires the reminder when the count rises past the last seen
 * value. A click forwards the tile to its OrbDetailUI.
 */
using UnityEngine;

public class OrbDetailItemUI : MonoBehaviour {

	public tk2dSprite m_icon;
	public tk2dTextMesh m_quantityTxt;

	public Orb          m_orbData;
	public Transform    m_popUpPoint;
    public ReminderUIScript m_reminder;

    private OrbDetailUI m_orbDetailUI;
    private int         m_stackCount;
    private bool        m_unfound = true;

    public void Init(OrbDetailUI detailUI,Orb orb)
	{
		m_orbData = orb;
        m_orbDetailUI = detailUI;

        // This is the baseline for the reminder: if the count later rises from 2 to 3, UpdateInfo
        // triggers it, but an unchanged count does not.
        m_stackCount = (int)m_orbData.m_orbCount;
        if((int)m_orbData.m_orbCount > 0)
        {
            m_unfound = false;
        }

        if(!m_unfound)
        {
            m_icon.SetSprite(m_orbData.m_data.m_icon.SpriteName);

        }
        else
        {
            m_icon.SetSprite(m_orbData.m_data.m_icon.SpriteName+"_grayscale");
        }

        // hide reminder
        m_reminder.gameObject.SetActive(false);

        // always update info in the end
        UpdateInfo();

	}

    public void UpdateInfo()
    {
        // Switches to the colored sprite once an orb that was unfound at Init gains a count.
        if (m_unfound && (int)m_orbData.m_orbCount > 0)
        {
            m_icon.SetSprite(m_orbData.m_data.m_icon.SpriteName);
        }

        if(m_stackCount < (int)m_orbData.m_orbCount)
        {
            // Updating the baseline means each increase fires the reminder only once.
            m_stackCount = (int)m_orbData.m_orbCount;
            m_reminder.ActivateReminder();
        }

        m_quantityTxt.text = m_orbData.m_orbCount.ToString();
    }

    public void OnClickItem()
    {
        m_orbDetailUI.OnClickItemUI(this);
    }
}
