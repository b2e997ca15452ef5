/*
 * One join-request row. It shows the applicant's name and a pooled girl and turtie figure in their
 * skins, and its approve and deny buttons send the decision to GuildManager, then refresh the
 * parent popup's list.
 */
using UnityEngine;

public class GuildRequestItemUI : MonoBehaviour
{
	public GuildRequestPopUp m_guildRequestPopUp;
	public UnityEngine.UI.Text m_nameTxt;
	public Transform m_littleGirlContainer;
	public Transform m_turtieContainer;
	public ButtonBase m_approveBtn;
	public ButtonBase m_denyBtn;

	JoinRequest m_guildRequest;
	GuildLittleGirlPoolable m_littleGirl;
	GuildTurtiePoolable m_turtie;

	public void Init(JoinRequest guildRequest)
	{
		SetActive(true);

		m_guildRequest = guildRequest;

		m_approveBtn.Init();
		m_denyBtn.Init();

		// Pooled figures are fetched only when none is held, so re-initialising a shown row reuses
		// them.
		if (m_turtie == null)
		{
			m_turtie = ManagerBase<GuildManager>.Instance.GetTurtie(m_turtieContainer);
		}

		if (m_littleGirl == null)
		{
			m_littleGirl = ManagerBase<GuildManager>.Instance.GetLittleGirl(m_littleGirlContainer);
		}

		PopulateInfo();
	}

	void PopulateInfo()
	{
		ManagerBase<PetManager>.Instance.UpdateSpineSkinBasedOnId(m_guildRequest.m_petSkin, m_turtie.m_skeleton);

		m_nameTxt.text = m_guildRequest.m_memberName;
		m_littleGirl.SetSkin(m_guildRequest.HeadSkinId, m_guildRequest.BodySkinId);
		m_littleGirl.PlayAnimation("idle", true);
		m_turtie.SetSkin(m_guildRequest.m_petSkin);
		m_turtie.PlayAnimation("idle", true);
	}

	public void SetActive(bool flag)
	{
		gameObject.SetActive(flag);

		// Hiding returns both figures to the pool and drops the references, so the next Init
		// fetches new ones.
		if (flag == false)
		{
			if (m_turtie != null)
			{
				m_turtie.ReturnObj();
				m_turtie = null;
			}

			if (m_littleGirl != null)
			{
				m_littleGirl.ReturnObj();
				m_littleGirl = null;
			}
		}
	}

	public void OnClickApprove()
	{
		// The list is redrawn only once GuildManager runs the completion callback.
		ManagerBase<GuildManager>.Instance.AcceptRequest(m_guildRequest, () =>
		{
			m_guildRequestPopUp.PopulateRequestInfo();
		});
	}

	public void OnClickDeny()
	{
		ManagerBase<GuildManager>.Instance.DenyRequest(m_guildRequest.m_userId, () =>
		{
			m_guildRequestPopUp.PopulateRequestInfo();
		});
	}
}
