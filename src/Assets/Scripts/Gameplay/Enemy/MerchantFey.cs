using System.Collections;
using DG.Tweening;
using UnityEngine;

public class MerchantFey : Enemy
{
    public ParticleSystem m_transformLightParticle;
    public tk2dSprite m_merchantFeySprite;

    protected override void InitCustomData()
    {
    }

    /// <summary>
    /// Stops the movement animation.
    /// </summary>
    public void Disable()
    {
        transform.DOKill();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Enables the object and starts the movement animation.
    /// </summary>
    public void Activate()
    {
        Vector3 position = transform.localPosition;
        position.y += 0.35f;

        gameObject.SetActive(true);
        transform.DOLocalMoveY(position.y, 1.5f, false).SetEase(Ease.OutSine).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// Handles the animation where the merchant fey travels through the other side of the screen.
    /// </summary>
    public IEnumerator DisplayAtOtherSide()
    {
        bool movementAnimationDone = false;
        Vector3 targetPos = ManagerBase<MonsterManager>.Instance.m_spawnInsidePoint.position;
        targetPos.y = transform.position.y;
        transform.DOMoveX(targetPos.x, 2.5f).OnComplete(() =>
        {
            movementAnimationDone = true;
        });

        // Wait for the above animation to finish first before starting next animation.
        while (!movementAnimationDone)
            yield return null;
    }

    /// <summary>
    /// Handles the animation for the merchant fey flying to the shop button and turning into currency.
    /// </summary>
    public IEnumerator FlyToShop()
    {
        m_transformLightParticle.Play();
        m_merchantFeySprite.gameObject.SetActive(false);
        yield return new WaitForSeconds(2.5f);

        // Set target position
        GameObject shopButtonGO = ManagerBase<StageManagerUI>.Instance.m_shopBtnUI.gameObject;
        Vector3 endPoint = ManagerBase<StageManagerUI>.Instance.m_leftPanel.GetNextEmergePosition(shopButtonGO);
        
        Vector3[] path =
        {
            //This is an anchor before the final target, so the fey won't instantly start going down
            new Vector3(-0.76f, 4f, transform.position.z),
            new Vector3(endPoint.x, endPoint.y, transform.position.z)
        };

        bool completeAnimation = false;
        LoopAudioSource dustDevilLoopAudio = ManagerBase<AudioManager>.Instance.PlayLoopSFX(AudioDefination.FAIRY_SPAWN, SFX_PRIORITY.MEDIUM, false);

        // Start animation
        transform.DOPath(path, 1.5f, PathType.CatmullRom).SetEase(Ease.OutCubic)
            .OnComplete(() => 
            {
                ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.FAIRY_PICKUP, SFX_PRIORITY.MEDIUM);
                ManagerBase<AudioManager>.Instance.ReturnAudioObject(dustDevilLoopAudio, false);
                completeAnimation = true;
            });
        
        // Wait for the above animation to finish first before starting next animation.
        while (!completeAnimation)
            yield return null;
    }
}
