/*
 * Plays a chest prompt's opening as a coroutine: the dim background fades in, then a light and a
 * chest sprite pop in from zero size while the light keeps spinning. Callers can yield on
 * PlayChestShopOpeningAnimation to wait for the chest to finish scaling; ClosePrompt hides the
 * object, which also stops the spin coroutine.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

public class TreasureStoreOpeningPrompt : MonoBehaviour
{
    public tk2dBaseSprite m_dimBackground;

    public tk2dBaseSprite m_retroLight;
    public tk2dBaseSprite m_chestSprite;

    public tk2dUIItem m_clickUIItem;

    /******************
     * when init call Init on bases that attached on this window (may be different)
     ******************/
	public  void Init ()
	{
		this.gameObject.SetActive (false);
	}

    /******************
     * Play the chest shop opening animation
     ******************/
    public IEnumerator PlayChestShopOpeningAnimation()
    {
        gameObject.SetActive(true);

        
        var bgColor = m_dimBackground.color;
        bgColor.a = 0;
        m_dimBackground.color = bgColor;
        // A scale of (0,0,1) makes both sprites invisible until they grow to full size.
        m_retroLight.transform.localScale = Vector3.forward;
        m_chestSprite.transform.localScale = Vector3.forward;

        var dimDone = false;
        // The loop below polls this flag once per frame, so the pop-in starts only after the one
        // second fade to 0.75 alpha.
        DOTween.ToAlpha(() => m_dimBackground.color, x => m_dimBackground.color = x, 0.75f, 1f).OnComplete(() => {
            dimDone = true;
        });
        while (!dimDone) yield return null;

        var animationComplete = false;

        StartCoroutine(RotateRetroLight());
        m_retroLight.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
        // With a 0.25 s delay and 0.5 s duration, the coroutine ends about 0.75 s after the fade.
        m_chestSprite.transform.DOScale(Vector3.one, 0.5f).SetDelay(0.25f).SetEase(Ease.OutBack).OnComplete(()=> {
            animationComplete = true;
        });
        while (!animationComplete) yield return null;
    }

    public void ClosePrompt()
    {
        gameObject.SetActive(false);
    }

    IEnumerator RotateRetroLight()
    {
        while (true)
        {
            m_retroLight.transform.localEulerAngles += Vector3.forward * 30f * Time.deltaTime;
            yield return null;
        }
    }
}
