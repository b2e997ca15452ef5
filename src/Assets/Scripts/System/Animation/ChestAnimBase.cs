/*
 * Template for chest animations: Awake runs InitInternal once, Play stores the completion callback
 * before PlayInternal runs, and Deactivate forwards to DeactivateInternal for subclasses to
 * override.
 */
using UnityEngine;

public class ChestAnimBase : MonoBehaviour
{
    protected Callback m_onCompleteAnimation;

    private void Awake()
    {
        InitInternal();
    }

    public void Play(Callback onCompleteAnimation)
    {
        m_onCompleteAnimation = onCompleteAnimation;
        PlayInternal();
    }

    public void Deactivate()
    {
        DeactivateInternal();
    }

    protected virtual void InitInternal()
    {

    }

    protected virtual void PlayInternal()
    {

    }

    protected virtual void DeactivateInternal()
    {

    }
}
