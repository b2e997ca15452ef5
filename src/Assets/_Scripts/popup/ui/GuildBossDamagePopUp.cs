/*
 * Shows the end-of-fight result screen for the guild boss. Open copies the total taps, total
 * damage and displayed reward from GuildBossManager into the labels, then runs
 * ResultDisplayRoutine. On a victory, that routine animates the victory sprite and, when
 * TutorialManager.m_introGuildAffection is set, plays a trophy sequence that waits for
 * OnClickTrophyPanel. It then fades the result panel in. m_isAnimating is set by Open and cleared
 * only at the end of the routine; while it is set, Close refuses and OnClickClose does nothing.
 * SetVictoryState has to be called before Open, because the routine reads m_isVictory as soon as
 * it starts.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GuildBossDamagePopUp : PopUpBase
{
    public GameObject m_resultPanel;
    
    [Header("Result Panel")]
    public tk2dTextMesh[] m_label;
    public tk2dSprite[] m_sprites;
    public tk2dTextMesh m_totalTapCountTxt;
    public tk2dTextMesh m_totalDamageTxt;
    public tk2dTextMesh m_lightSeedGainTxt;
    public SpriteRenderer m_victorySprite;
    public ButtonBase m_okButton;

    [Header("Trophy Panel")]
    public GameObject m_trophyPanelGO;
    public tk2dSprite m_trophyIconSprite;
    public ParticleSystem m_trophyParticle;
    public tk2dTextMesh m_guildGainTrophyTxt;
    
    
    private float m_alpha = 1f;

    private bool m_isAnimating;
    private bool m_isVictory;
    private bool m_waitForClick;

    /// <summary>
    /// Pushes one alpha to every result label and sprite, so a single tween on this property fades
    /// the whole result panel. The victory sprite and the trophy elements are not in these arrays
    /// and are faded separately.
    /// </summary>
    public float Alpha
    {
        get { return m_alpha; }
        set
        {
            m_alpha = value;

            for (int i = 0; i < m_label.Length; i++)
            {
                m_label[i].SetAlpha(m_alpha);
            }

            for (int i = 0; i < m_sprites.Length; i++)
            {
                m_sprites[i].SetAlpha(m_alpha);
            }

            m_totalDamageTxt.SetAlpha(m_alpha);
            m_totalTapCountTxt.SetAlpha(m_alpha);
            m_lightSeedGainTxt.SetAlpha(m_alpha);
        }
    }

    /// <summary>
    /// The OK button is initialised once here, not on every Open, and the popup starts hidden.
    /// </summary>
    public override void Init()
    {
        m_okButton.Init();
        
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);

        m_isAnimating = true;
        m_totalTapCountTxt.text = ManagerBase<GuildBossManager>.Instance.m_totalTaps.ToString();
        m_totalDamageTxt.text = ManagerBase<GuildBossManager>.Instance.m_totalDamage.ToString();
        m_lightSeedGainTxt.text = ManagerBase<GuildBossManager>.Instance.m_displayReward.ToString();

        StartCoroutine(ResultDisplayRoutine());
    }

    public override void Focus()
    {
    }

    /// <summary>
    /// Returning false leaves the popup visible and tells the caller the close was refused while
    /// the result animation is still running.
    /// </summary>
    public override bool Close()
    {
        if (m_isAnimating)
        {
            return false;
        }

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        // Kills tweens that target this popup's transform, without completing them, before it is
        // hidden.
        transform.DOKill(false);
        gameObject.SetActive(false);

        return true;
    }

    public void SetVictoryState(bool isVictory)
    {
        m_isVictory = isVictory;
    }

    public void OnClickClose()
    {
        if (m_isAnimating)
        {
            return;
        }
        
        ManagerBase<StageManager>.Instance.SetupToMainMode();
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    /// <summary>
    /// Only clears the flag the coroutine polls, so clicks outside the trophy wait window have no
    /// effect.
    /// </summary>
    public void OnClickTrophyPanel()
    {
        if (m_waitForClick)
        {
            m_waitForClick = false;
        }
    }
    
    private IEnumerator ResultDisplayRoutine()
    {
        m_isAnimating = true;
        m_resultPanel.SetActive(false);

        m_victorySprite.gameObject.SetActive(m_isVictory);
        m_trophyPanelGO.gameObject.SetActive(m_isVictory);
        m_okButton.gameObject.SetActive(false);
        // The result texts start transparent so that the fade at the end of the routine goes from
        // 0 to 1.
        Alpha = 0f;
        
        if (m_isVictory)
        {
            m_victorySprite.transform.DOScale(0.2f, 0.2f);
            m_victorySprite.SetAlpha(0f);
            m_trophyIconSprite.SetAlpha(0f);
            m_guildGainTrophyTxt.SetAlpha(0f);

            DOTween.ToAlpha(() => m_victorySprite.color, x => m_victorySprite.color = x, 1f, 0.5f);
            m_victorySprite.transform.DOScale(Vector3.one, 1f).SetEase(Ease.OutSine);

            // Trophy timeline measured from here: the particle plays at 0.5s, the icon fades in
            // between 1.0s and 2.0s, the text fades in from 2.0s, and the click is awaited from
            // 3.0s.
            if (ManagerBase<TutorialManager>.Instance.m_introGuildAffection)
            {
                yield return new WaitForSeconds(0.5f);
                m_trophyParticle.Play();
                yield return new WaitForSeconds(0.5f);
                DOTween.ToAlpha(() => m_trophyIconSprite.color, x => m_trophyIconSprite.color = x, 1f, 1f);
                yield return new WaitForSeconds(1f);
                DOTween.ToAlpha(() => m_guildGainTrophyTxt.color, x => m_guildGainTrophyTxt.color = x, 1f, 0.5f);
                yield return new WaitForSeconds(1f);

                m_waitForClick = true;
                // Checked once per frame with no timeout, so the result panel never appears until
                // the trophy panel is clicked.
                while (m_waitForClick)
                {
                    yield return null;
                }
                DOTween.ToAlpha(() => m_guildGainTrophyTxt.color, x => m_guildGainTrophyTxt.color = x, 0f, 0.5f);
                DOTween.ToAlpha(() => m_trophyIconSprite.color, x => m_trophyIconSprite.color = x, 0f, 0.5f);
                yield return new WaitForSeconds(0.5f);
            }
        }
        
        m_resultPanel.SetActive(true);
        // Tweens the Alpha property from 0 to 1 over 1s. The 1s wait that follows matches it, so
        // the OK button and the end of m_isAnimating come only after the fade is done.
        DOTween.To(()=> Alpha, x => Alpha = x, 1f, 1f);
        yield return new WaitForSeconds(1f);
        
        m_okButton.gameObject.SetActive(true);
        m_isAnimating = false;
    }
}
