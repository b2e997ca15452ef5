/*
 * Shows the player's prestige bonuses as icons that appear and then fly into the player. Activate
 * turns the object on and shows one icon per bonus from PrestigeManager, hiding the rest. It then
 * sets each icon's sprite, places the icons around m_centerPoint and starts PlayObtainBlessing.
 * That coroutine fades and shrinks the icons in, can be held by
 * m_pauseBlessingAnimationForTutorial, and then moves them onto the player. At the end it hides
 * every icon, plays the player's blessing effect and deactivates this object.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class BlessingDiscoverUI : MonoBehaviour
{
    public tk2dSprite[] m_blessingIcons;
    public Transform m_centerPoint;
    public bool m_pauseBlessingAnimationForTutorial;

    public void Init()
    {
        gameObject.SetActive(false);
    }

    public void Activate()
    {
        gameObject.SetActive(true);

        PrestigeBonusData[] prestigeBonusArray = PrestigeManager.Instance.GetPrestigeBonusDataArray();
        for (int i = 0; i < m_blessingIcons.Length; ++i)
        {
            // Icon i is shown only when bonus i exists: with 2 bonuses and 4 icons, icons 2 and 3
            // are hidden, and the coroutine then skips them because it checks activeSelf.
            if (i + 1 > prestigeBonusArray.Length)
                m_blessingIcons[i].gameObject.SetActive(false);
            else
                m_blessingIcons[i].gameObject.SetActive(true);
        }


        for(int i = 0; i < prestigeBonusArray.Length; ++i)
        {
            PrestigeBonus prestigeBonus = PrestigeManager.Instance.prestigeSettings.GetPrestigeBonus(prestigeBonusArray[i]);

            m_blessingIcons[i].SetSprite(prestigeBonus.prestigeBonusIcon.SpriteName);
        }

        // Only counts of 1 to 4 are laid out; any other count matches no case and leaves the icons
        // where they were.
        ArrangeIcons(prestigeBonusArray.Length);

        StartCoroutine(PlayObtainBlessing());
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

    private void ArrangeIcons(int numBlessings)
    {
        switch(numBlessings)
        {
            case 1:
                m_blessingIcons[0].transform.position = m_centerPoint.position;
                break;

            case 2:
                m_blessingIcons[0].transform.position = m_centerPoint.position + Vector3.left * 0.5f;
                m_blessingIcons[1].transform.position = m_centerPoint.position + Vector3.right * 0.5f;
                break;

            // With three icons the first sits at the center and the other two sit one unit to
            // either side of it.
            case 3:
                m_blessingIcons[0].transform.position = m_centerPoint.position;
                m_blessingIcons[1].transform.position = m_centerPoint.position + Vector3.left * 1f;
                m_blessingIcons[2].transform.position = m_centerPoint.position + Vector3.right * 1f;
                break;

            // The inner pair sits 0.5 from the center and the outer pair 1.5 from it, so
            // neighbouring icons are one unit apart, the same spacing as the two-icon case.
            case 4:
                m_blessingIcons[0].transform.position = m_centerPoint.position + Vector3.left * 0.5f;
                m_blessingIcons[1].transform.position = m_centerPoint.position + Vector3.right * 0.5f;
                m_blessingIcons[2].transform.position = m_centerPoint.position + Vector3.left * 1.5f;
                m_blessingIcons[3].transform.position = m_centerPoint.position + Vector3.right * 1.5f;
                break;
        }
    }

    public IEnumerator PlayObtainBlessing()
    {
        float animationDuration = 0.5f;
        for (int i = 0; i < m_blessingIcons.Length; ++i)
        {
            if (m_blessingIcons[i].gameObject.activeSelf == false)
                continue;

            // Each icon starts at double size and fully transparent, then tweens to scale 1 and
            // alpha 1 over 0.5 s.
            m_blessingIcons[i].transform.SetLocalScale(2f, 2f);
            m_blessingIcons[i].SetAlpha(0f);

            m_blessingIcons[i].transform.DOScale(Vector3.one, animationDuration);

            // A per-iteration local, so each alpha lambda reads and writes its own sprite.
            var sprite = m_blessingIcons[i];
            DOTween.ToAlpha(() => sprite.color, x => sprite.color = x, 1f, animationDuration).SetEase(Ease.InSine);
        }

        yield return new WaitForSeconds(animationDuration);

        // Checked once per frame, so another component can keep the icons on screen by setting
        // this flag and release them by clearing it.
        while (m_pauseBlessingAnimationForTutorial)
        {
            yield return null;
        }

        Vector3 playerPosition = PlayerManager.Instance.m_player.transform.position + Vector3.up * 0.5f;
        // The target takes the first icon's z so the icons move only in their own plane.
        playerPosition.z = m_blessingIcons[0].transform.position.z;

        Vector3 targetScale = new Vector3(0.2f, 0.2f);

        bool finishAnimation = false;
        for (int i = 0; i < m_blessingIcons.Length; ++i)
        {
            if (m_blessingIcons[i].gameObject.activeSelf == false)
                continue;

            // All moves start together and last 1.5 s, so whichever finishes first sets the shared
            // flag and ends the wait below.
            m_blessingIcons[i].transform.DOMove(playerPosition, 1.5f).SetEase(Ease.InSine).OnComplete(() => finishAnimation = true);
            m_blessingIcons[i].transform.DOScale(targetScale, 1.5f).SetEase(Ease.InSine);
        }

        while (finishAnimation == false)
        {
            yield return null;
        }

        for (int i = 0; i < m_blessingIcons.Length; ++i)
        {
            m_blessingIcons[i].gameObject.SetActive(false);
        }

        PlayerManager.Instance.m_player.PlayObtainBlessingEffect();

        Deactivate();
    }
}
