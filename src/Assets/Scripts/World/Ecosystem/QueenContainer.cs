using DG.Tweening;
using UnityEngine;

// Holds the two looks of the queen that sends the Lumis: the plain queen and the queen with the Lumi Crown Lantern (premium).
// The current one appears once the Lumi tutorial is done and sends the Lumis every frame.
public class QueenContainer : MonoBehaviour
{
    public QueenHive m_queenHive;
    public QueenHive m_lanternQueenHive;
    public float m_fadeDuration = 1f;

    [System.NonSerialized]
    public QueenHive currentQueenHive;

    public void Init()
    {
        QueenHive queenHive = ManagerBase<CreatureManager>.Instance.PurchasedLumiCrownLantern ? m_lanternQueenHive : m_queenHive;
        if (queenHive == currentQueenHive)
        {
            return;
        }

        if (currentQueenHive == null)
        {
            m_queenHive.SetUpQueen();
            m_lanternQueenHive.SetUpQueen();
        }
        else
        {
            currentQueenHive.Reset();
        }

        QueenHive otherQueenHive = queenHive == m_queenHive ? m_lanternQueenHive : m_queenHive;
        otherQueenHive.HideQueen();

        currentQueenHive = queenHive;
        currentQueenHive.m_queenUnlocked = ManagerBase<TutorialManager>.Instance.m_prefixLumiEnd;
        currentQueenHive.Init();
    }

    // after the Lumi Crown Lantern purchase; CreatureManager then gives the new queen the Lumis to send
    public void FadeBetweenQueens()
    {
        QueenHive oldQueenHive = currentQueenHive;
        QueenHive newQueenHive = ManagerBase<CreatureManager>.Instance.PurchasedLumiCrownLantern ? m_lanternQueenHive : m_queenHive;
        if (newQueenHive == oldQueenHive)
        {
            return;
        }

        oldQueenHive.Reset();
        currentQueenHive = newQueenHive;

        newQueenHive.m_queenUnlocked = oldQueenHive.m_queenUnlocked;
        newQueenHive.gameObject.SetActive(true);
        newQueenHive.transform.position = oldQueenHive.transform.position;
        newQueenHive.SpineSkinAlpha = 0f;
        newQueenHive.OnCompleteEnter();

        DOTween.To(() => newQueenHive.SpineSkinAlpha, x => newQueenHive.SpineSkinAlpha = x, 1f, m_fadeDuration);
        DOTween.To(() => oldQueenHive.SpineSkinAlpha, x => oldQueenHive.SpineSkinAlpha = x, 0f, m_fadeDuration).OnComplete(() =>
        {
            oldQueenHive.HideQueen();
            oldQueenHive.SpineSkinAlpha = 1f;
        });
    }

    private void Update()
    {
        if (currentQueenHive != null)
        {
            currentQueenHive.UpdateQueenHive();
        }
    }
}
