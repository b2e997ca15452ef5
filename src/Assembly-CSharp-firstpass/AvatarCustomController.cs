/*
 * Dresses a Spine skeleton in the head and body costume for a dress id, hides the staff slot's
 * attachment and loops "idle" on track 0. Once Init has run, enabling the object restarts idle and
 * disabling clears track 0.
 */
using Spine.Unity;
using UnityEngine;

public class AvatarCustomController : MonoBehaviour
{
	public int m_dressId;

	public SkeletonAnimation m_spine;

	/// <summary>
	/// Set by either Init; until then OnEnable and OnDisable leave the animation untouched.
	/// </summary>
	private bool m_init;

	private void OnEnable()
	{
		if (m_init)
		{
			m_spine.AnimationState.SetAnimation(0, "idle", loop: true);
		}
	}

	private void OnDisable()
	{
		if (m_init)
		{
			m_spine.AnimationState.SetEmptyAnimation(0, 0f);
		}
	}

	public void Init()
	{
		m_init = true;
		Dress dress = ManagerBase<AvatarManager>.Instance.GetDress(m_dressId, DressData.DRESS_TYPE.Head);
		Dress dress2 = ManagerBase<AvatarManager>.Instance.GetDress(m_dressId, DressData.DRESS_TYPE.Body);
		ManagerBase<AvatarManager>.Instance.UpdateCustomSkin(m_spine, dress.m_dressData, dress2.m_dressData);
		m_spine.Skeleton.FindSlot("staff").Attachment = null;
		m_spine.AnimationState.SetAnimation(0, "idle", loop: true);
	}

	/// <summary>
	/// Uses the passed id without storing it, so m_dressId keeps its earlier value.
	/// </summary>
	public void Init(int id)
	{
		m_init = true;
		Dress dress = ManagerBase<AvatarManager>.Instance.GetDress(id, DressData.DRESS_TYPE.Head);
		Dress dress2 = ManagerBase<AvatarManager>.Instance.GetDress(id, DressData.DRESS_TYPE.Body);
		ManagerBase<AvatarManager>.Instance.UpdateCustomSkin(m_spine, dress.m_dressData, dress2.m_dressData);
		m_spine.Skeleton.FindSlot("staff").Attachment = null;
		m_spine.AnimationState.SetAnimation(0, "idle", loop: true);
	}
}
