/*
 * Wraps a pooled turtle Spine actor. InitPool stores the container and parks the object in it.
 * GetObj marks it in use and shows it, and ReturnObj marks it pooled, reparents it under the
 * container and hides it.
 */
using Spine.Unity;
using UnityEngine;

public class GuildTurtiePoolable : MonoBehaviour
{
    public SkeletonAnimation m_skeleton;
    public bool m_isPool;

    private Transform m_poolContainer;

    /// <summary>
    /// Must run before ReturnObj is useful, since ReturnObj reparents to the stored container.
    /// </summary>
    public void InitPool(Transform poolContainer)
    {
        m_poolContainer = poolContainer;
        ReturnObj();
    }

    public void GetObj()
    {
        m_isPool = false;
        gameObject.SetActive(true);
    }

    public void ReturnObj()
    {
        m_isPool = true;
        transform.parent = m_poolContainer;
        gameObject.SetActive(false);
    }

    public void SetSkin(int petSkinId)
    {
        ManagerBase<PetManager>.Instance.UpdateSpineSkinBasedOnId(petSkinId, m_skeleton);
    }

    public void PlayAnimation(string animationName, bool loop)
    {
        m_skeleton.AnimationState.SetAnimation(0, animationName, loop);
    }
}
