/*
 * Base component for staff abilities. Init binds the owning Staff, and subclasses override the
 * activation, upgrade and description hooks. The colored-description methods turn markers in those
 * texts into tk2d colour codes.
 */
using System.Text;
using UnityEngine;

public class StaffAbility : MonoBehaviour {
	public STAFF_ABILITY_TYPE m_type;

	protected Staff m_staff;

	private StringBuilder m_strBuilder = new StringBuilder();

	#region methods
	public void Init(Staff staff) {
		m_staff = staff;
	}

	public virtual void Activate() {

	}

	public virtual void Deactivate() {

	}

	public virtual void Upgrade() {

	}

	protected virtual string GetDescription() {
		return string.Empty;
	}

	protected virtual string GetNextDescription() {
		return string.Empty;
	}

	public string GetColoredDescription(Color statColor, Color descColor) {
		m_strBuilder.Length = 0;
		m_strBuilder.Append(GetDescription());
		// Each [@ becomes the statColor code and each @] the descColor code. So in "Deal [@10@]
		// damage", 10 takes statColor and the text after it takes descColor.
		m_strBuilder.Replace("[@", statColor.ToTk2dTextColorCode());
		m_strBuilder.Replace("@]", descColor.ToTk2dTextColorCode());
		return m_strBuilder.ToString();
	}

	public string GetNextColoredDescription(Color statColor, Color descColor) {
		m_strBuilder.Length = 0;
		m_strBuilder.Append(GetNextDescription());
		m_strBuilder.Replace("[@", statColor.ToTk2dTextColorCode());
		m_strBuilder.Replace("@]", descColor.ToTk2dTextColorCode());
		return m_strBuilder.ToString();
	}
	#endregion
}
