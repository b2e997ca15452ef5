/*
 * Plays a timed announcement of the current world level. The text starts at scale 4 and
 * transparent, then shrinks to normal size and fades in over one second. The background fades to
 * 0.2 alpha and particles play. After a 1.5 second hold both fade out over one second and the
 * object deactivates. A local flag set in each text fade's OnComplete lets the coroutine wait
 * frame by frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class NewWorldPrompt : MonoBehaviour
{
	public tk2dTextMesh m_prestigeTxt;
	public ParticleSystem m_sparklingParticle;
	public tk2dSprite m_bgSprite;

    public void Init()
    {
        gameObject.SetActive(false);
    }

    public void Display()
    {
        gameObject.SetActive(true);
        // Activation comes first because Unity cannot start a coroutine on an inactive object.
        StartCoroutine(AnimatePrompt());
    }

	IEnumerator AnimatePrompt()
	{
		bool completeTween = false;

		m_prestigeTxt.text = string.Format(Language.Get ("ui_textformat_world", "Game"), ManagerBase<PlayerManager>.Instance.WorldLevel);

		m_prestigeTxt.transform.SetLocalScale (4, 4);

		m_bgSprite.SetAlpha (0);
		m_prestigeTxt.SetAlpha (0);

		m_prestigeTxt.transform.DOScale (Vector3.one, 1.0f).SetEase (Ease.InSine);

		DOTween.ToAlpha (() => m_bgSprite.color, x => m_bgSprite.color = x, 0.2f, 1.0f).SetEase (Ease.InSine);
		DOTween.ToAlpha (() => m_prestigeTxt.color, x => m_prestigeTxt.color = x, 1.0f, 1.0f).SetEase (Ease.InSine).OnComplete(delegate() {
			completeTween = true;
		});

		m_sparklingParticle.Play ();

		while (!completeTween) {
			yield return null;
		}

		yield return new WaitForSeconds (1.5f);

		// Reset so the second loop waits for the fade-out rather than passing straight through.
		completeTween = false;

		DOTween.ToAlpha (() => m_bgSprite.color, x => m_bgSprite.color = x, 0.0f, 1.0f);
		DOTween.ToAlpha (() => m_prestigeTxt.color, x => m_prestigeTxt.color = x, 0.0f, 1.0f).OnComplete(delegate() {
			completeTween = true;
		});

		while (!completeTween) {
			yield return null;
		}

		gameObject.SetActive (false);
	}
}
